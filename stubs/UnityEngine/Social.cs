// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms) and immediate-mode GUI. The
// default platform signs in a local user and keeps each achievement's reported progress; a
// platform (the Play Games stand-in) can take its place through Social.Active. GUILayout draws
// nothing: labels are kept, and a button answers true once for each press a caller queues.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
	public enum UserState { Online, OnlineAndAway, OnlineAndBusy, Offline, Playing }

	public struct Range
	{
		public int from, count;
		public Range(int fromValue, int valueCount) { from = fromValue; count = valueCount; }
	}

	public interface IUserProfile
	{
		string userName { get; }
		string id { get; }
		bool isFriend { get; }
		UserState state { get; }
		Texture2D image { get; }
	}

	public interface ILocalUser : IUserProfile
	{
		void Authenticate(Action<bool> callback);
		void Authenticate(Action<bool, string> callback);
		void LoadFriends(Action<bool> callback);
		IUserProfile[] friends { get; }
		bool authenticated { get; }
		bool underage { get; }
	}

	public interface IAchievement
	{
		void ReportProgress(Action<bool> callback);
		string id { get; set; }
		double percentCompleted { get; set; }
		bool completed { get; }
		bool hidden { get; }
		DateTime lastReportedDate { get; }
	}

	public interface IAchievementDescription
	{
		string id { get; set; }
		string title { get; }
	}

	public interface IScore
	{
		void ReportScore(Action<bool> callback);
		string leaderboardID { get; set; }
		long value { get; set; }
	}

	public interface ILeaderboard
	{
		void LoadScores(Action<bool> callback);
		string id { get; set; }
		IScore[] scores { get; }
	}

	public interface ISocialPlatform
	{
		ILocalUser localUser { get; }
		void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback);
		void ReportProgress(string achievementID, double progress, Action<bool> callback);
		void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback);
		void LoadAchievements(Action<IAchievement[]> callback);
		IAchievement CreateAchievement();
		void ReportScore(long score, string board, Action<bool> callback);
		void LoadScores(string leaderboardID, Action<IScore[]> callback);
		ILeaderboard CreateLeaderboard();
		void ShowAchievementsUI();
		void ShowLeaderboardUI();
		void Authenticate(ILocalUser user, Action<bool> callback);
		void Authenticate(ILocalUser user, Action<bool, string> callback);
		void LoadFriends(ILocalUser user, Action<bool> callback);
		void LoadScores(ILeaderboard board, Action<bool> callback);
		bool GetLoading(ILeaderboard board);
	}

	/// <summary>The local platform: a local user that signs in at once, achievements kept in memory.</summary>
	public class Local : ISocialPlatform
	{
		class User : ILocalUser
		{
			public string userName { get { return "Local User"; } }
			public string id { get { return "local"; } }
			public bool isFriend { get { return false; } }
			public UserState state { get { return UserState.Online; } }
			public Texture2D image { get { return null; } }
			public IUserProfile[] friends { get { return new IUserProfile[0]; } }
			public bool authenticated { get; internal set; }
			public bool underage { get { return false; } }
			public void Authenticate(Action<bool> callback) { authenticated = true; callback?.Invoke(true); }
			public void Authenticate(Action<bool, string> callback) { authenticated = true; callback?.Invoke(true, null); }
			public void LoadFriends(Action<bool> callback) { callback?.Invoke(true); }
		}

		class Achievement : IAchievement
		{
			public string id { get; set; }
			public double percentCompleted { get; set; }
			public bool completed { get { return percentCompleted >= 100.0; } }
			public bool hidden { get { return false; } }
			public DateTime lastReportedDate { get; internal set; }
			public void ReportProgress(Action<bool> callback) { Social.ReportProgress(id, percentCompleted, callback); }
		}

		readonly User m_user = new User();
		/// <summary>Each achievement's progress as last reported.</summary>
		public readonly Dictionary<string, double> Reported = new Dictionary<string, double>();

		public ILocalUser localUser { get { return m_user; } }
		public void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { callback?.Invoke(new IUserProfile[0]); }
		public void ReportProgress(string achievementID, double progress, Action<bool> callback)
		{
			Debug.Log("Social.ReportProgress " + achievementID + " " + progress);
			Reported[achievementID] = progress;
			callback?.Invoke(true);
		}
		public void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) { callback?.Invoke(new IAchievementDescription[0]); }
		public void LoadAchievements(Action<IAchievement[]> callback)
		{
			var list = new List<IAchievement>();
			foreach (var p in Reported) list.Add(new Achievement { id = p.Key, percentCompleted = p.Value });
			callback?.Invoke(list.ToArray());
		}
		public IAchievement CreateAchievement() { return new Achievement(); }
		public void ReportScore(long score, string board, Action<bool> callback) { callback?.Invoke(true); }
		public void LoadScores(string leaderboardID, Action<IScore[]> callback) { callback?.Invoke(new IScore[0]); }
		public ILeaderboard CreateLeaderboard() { return null; }
		public void ShowAchievementsUI() { Debug.Log("Social.ShowAchievementsUI"); }
		public void ShowLeaderboardUI() { Debug.Log("Social.ShowLeaderboardUI"); }
		public void Authenticate(ILocalUser user, Action<bool> callback) { user.Authenticate(callback); }
		public void Authenticate(ILocalUser user, Action<bool, string> callback) { user.Authenticate(callback); }
		public void LoadFriends(ILocalUser user, Action<bool> callback) { callback?.Invoke(true); }
		public void LoadScores(ILeaderboard board, Action<bool> callback) { callback?.Invoke(true); }
		public bool GetLoading(ILeaderboard board) { return false; }
	}
}

namespace UnityEngine
{
	public static class Social
	{
		static ISocialPlatform s_active;
		public static ISocialPlatform Active { get { return s_active ?? (s_active = new Local()); } set { s_active = value; } }
		public static ILocalUser localUser { get { return Active.localUser; } }
		public static void ReportProgress(string achievementID, double progress, Action<bool> callback) { Active.ReportProgress(achievementID, progress, callback); }
		public static void ReportScore(long score, string board, Action<bool> callback) { Active.ReportScore(score, board, callback); }
		public static void LoadAchievements(Action<IAchievement[]> callback) { Active.LoadAchievements(callback); }
		public static void LoadUsers(string[] userIDs, Action<IUserProfile[]> callback) { Active.LoadUsers(userIDs, callback); }
		public static IAchievement CreateAchievement() { return Active.CreateAchievement(); }
		public static void ShowAchievementsUI() { Active.ShowAchievementsUI(); }
		public static void ShowLeaderboardUI() { Active.ShowLeaderboardUI(); }
	}

	public class GUILayoutOption { }

	public static class GUILayout
	{
		static readonly List<string> s_pressed = new List<string>();
		/// <summary>The labels drawn, in order.</summary>
		public static readonly List<string> Labels = new List<string>();
		/// <summary>Makes the next GUILayout.Button with this text answer true, as a tap would.</summary>
		public static void Press(string text) { s_pressed.Add(text); }
		public static void BeginVertical(params GUILayoutOption[] options) { Labels.Clear(); }
		public static void EndVertical() { }
		public static void Label(string text, params GUILayoutOption[] options) { Labels.Add(text); }
		public static bool Button(string text, params GUILayoutOption[] options) { return s_pressed.Remove(text); }
		public static GUILayoutOption Width(float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height(float height) { return new GUILayoutOption(); }
	}
}
