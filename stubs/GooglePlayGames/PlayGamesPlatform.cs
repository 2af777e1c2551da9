// Stand-in for Google Play Games for Unity: PlayGamesPlatform, the entry point the game calls and,
// once activated, Unity's Social platform. Sign-in succeeds at once for one local player, and a
// silent one for that player once signed in before; achievements reported while signed in are
// kept; saved games are files in a cloud folder shared by every data folder, as the Play Games
// servers are shared by a player's phones.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesPlatform : ISocialPlatform
	{
		private const string c_loginFile = "playgames_login.txt";
		private static PlayGamesPlatform s_instance;

		private readonly LocalUser m_localUser = new LocalUser();
		private readonly ISavedGameClient m_savedGameClient = new SavedGameClient();

		/// <summary>
		/// Where the saved games live, standing for the Play Games servers; a second data folder
		/// (a new phone) given the same folder sees the same saved games. Unset, it is the folder
		/// "cloud" beside the data folder.
		/// </summary>
		public static string CloudFolder;

		/// <summary>Each achievement's progress as last reported while signed in.</summary>
		public readonly Dictionary<string, double> Reported = new Dictionary<string, double>();

		private PlayGamesPlatform() { }

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = new PlayGamesPlatform();
				return s_instance;
			}
		}

		/// <summary>Makes Play Games the platform behind Unity's Social API.</summary>
		public static PlayGamesPlatform Activate()
		{
			Social.Active = Instance;
			return Instance;
		}

		internal static string SavedGamesFolder
		{
			get
			{
				string folder = CloudFolder ?? Path.Combine(Path.GetDirectoryName(Engine.DataPath ?? Path.GetFullPath("data")), "cloud");
				Directory.CreateDirectory(folder);
				return folder;
			}
		}

		public ISavedGameClient SavedGame { get { return m_savedGameClient; } }

		public bool IsAuthenticated()
		{
			return m_localUser.authenticated;
		}

		public LocalUser localUser { get { return m_localUser; } }

		public void Authenticate(LocalUser user, Action<bool> callback)
		{
			Authenticate(callback, false);
		}

		/// <summary>
		/// Signs the player in; a silent sign-in, which shows no UI, succeeds only for a player who
		/// signed in before on this phone (kept in the data folder).
		/// </summary>
		public void Authenticate(Action<bool> callback, bool silent)
		{
			string login = Path.Combine(Engine.DataPath ?? Path.GetFullPath("data"), c_loginFile);
			if (silent && !File.Exists(login))
			{
				callback?.Invoke(false);
				return;
			}
			File.WriteAllText(login, "signed in");
			m_localUser.authenticated = true;
			Debug.Log("PlayGamesPlatform: signed in");
			callback?.Invoke(true);
		}

		/// <summary>
		/// Kept only while signed in; progress 100 unlocks the achievement, and a report that
		/// changes nothing is not kept again.
		/// </summary>
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			if (!IsAuthenticated())
			{
				callback?.Invoke(false);
				return;
			}

			double old;
			if (!Reported.TryGetValue(achievementID, out old) || old < progress)
			{
				Reported[achievementID] = progress;
				Debug.Log("PlayGamesPlatform: achievement " + achievementID + (progress >= 100 ? " unlocked" : " at " + progress));
			}
			callback?.Invoke(true);
		}

		public void ShowAchievementsUI() { Debug.Log("PlayGamesPlatform: achievements shown, " + Reported.Count + " reported"); }
	}
}
