// Stand-in for Google Play Games for Unity: PlayGamesLocalUser, the signed-in player as Unity's
// Social.localUser sees it once PlayGamesPlatform is active. One local player.
using System;
using UnityEngine;
using UnityEngine.SocialPlatforms;

namespace GooglePlayGames
{
	public class PlayGamesLocalUser : ILocalUser
	{
		private readonly PlayGamesPlatform m_platform;

		internal PlayGamesLocalUser(PlayGamesPlatform platform)
		{
			m_platform = platform;
		}

		public string userName { get { return "Local Player"; } }
		public string id { get { return "local"; } }
		public bool isFriend { get { return false; } }
		public UserState state { get { return UserState.Online; } }
		public Texture2D image { get { return null; } }
		public IUserProfile[] friends { get { return new IUserProfile[0]; } }
		public bool authenticated { get; internal set; }
		public bool underage { get { return false; } }

		public void Authenticate(Action<bool> callback) { m_platform.Authenticate(this, callback); }
		public void Authenticate(Action<bool, string> callback) { m_platform.Authenticate(this, callback); }
		public void LoadFriends(Action<bool> callback) { m_platform.LoadFriends(this, callback); }
	}
}
