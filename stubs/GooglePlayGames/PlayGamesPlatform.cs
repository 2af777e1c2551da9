// Stand-in for Google Play Games for Unity: PlayGamesPlatform, the entry point the game calls. Sign-in
// and saved games (files in the data folder) belong to step 15.
using GooglePlayGames.BasicApi.SavedGame;

namespace GooglePlayGames
{
	public class PlayGamesPlatform
	{
		private static PlayGamesPlatform s_instance;

		private ISavedGameClient m_savedGameClient = new SavedGameClient();

		public static PlayGamesPlatform Instance
		{
			get
			{
				if (s_instance == null)
					s_instance = new PlayGamesPlatform();
				return s_instance;
			}
		}

		public ISavedGameClient SavedGame { get { return m_savedGameClient; } }

		/// <summary>
		/// Nothing signs in through this stand-in yet (sign-in comes with step 15), so no one is
		/// signed in.
		/// </summary>
		public bool IsAuthenticated()
		{
			return false;
		}
	}
}
