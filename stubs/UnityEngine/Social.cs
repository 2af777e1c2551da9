// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms) and immediate-mode GUI. The
// default platform signs in a local user at once; a platform (the Play Games stand-in) can take
// its place through Social.Active. GUILayout draws nothing: a tap queued for a button's text makes
// the next Button with that text answer true once, and the labels of the last OnGUI pass are kept.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	/// <summary>The player on this phone; signs in through the active platform.</summary>
	public class LocalUser
	{
		public bool authenticated { get; internal set; }
		public void Authenticate(Action<bool> callback) { Social.Active.Authenticate(this, callback); }
	}

	public interface ISocialPlatform
	{
		LocalUser localUser { get; }
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void ShowAchievementsUI();
		void Authenticate(LocalUser user, Action<bool> callback);
	}

	/// <summary>The local platform: a local user that signs in at once.</summary>
	public class Local : ISocialPlatform
	{
		readonly LocalUser m_user = new LocalUser();

		public LocalUser localUser { get { return m_user; } }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			callback?.Invoke(true);
		}
		public void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
		public void Authenticate(LocalUser user, Action<bool> callback) { user.authenticated = true; callback?.Invoke(true); }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;
		public static ISocialPlatform Active { get { return s_active ?? (s_active = new Local()); } set { s_active = value; } }
		public static LocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
	}

	public static class GUILayout
	{
		static readonly List<string> s_taps = new List<string>();

		/// <summary>The labels of the last OnGUI pass (the frame loop clears them before each).</summary>
		public static readonly List<string> Labels = new List<string>();

		/// <summary>A user's tap on the button with that text, answered by its next Button call.</summary>
		public static void Tap(string text) { s_taps.Add(text); }

		public static void BeginVertical() { }
		public static void EndVertical() { }
		public static void Label(string text) { Labels.Add(text); }
		public static bool Button(string text) { return s_taps.Remove(text); }
	}
}
