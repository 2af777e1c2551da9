namespace MelriLor.Core
{
	/// <summary>
	/// The addresses the game opens: its store page for rating and sharing, the maker's page for
	/// more games, and customer support.
	/// </summary>
	public static class Links
	{
		const string c_storePage = "https://play.google.com/store/apps/details?id=";
		const string c_developerPage = "https://play.google.com/store/apps/developer?id=MelriLor";
		const string c_supportPage = "https://support.melrilor.com/?app=";

		static string BundleIdentifier
		{
			get
			{
				var config = ProjectConfig.Instance;
				return config != null && !string.IsNullOrEmpty(config.BuildBundleIdentifier) ? config.BuildBundleIdentifier : UnityEngine.Application.identifier;
			}
		}

		public static string RateGame()
		{
			return c_storePage + BundleIdentifier;
		}

		public static string Share()
		{
			return c_storePage + BundleIdentifier;
		}

		public static string MoreGames()
		{
			return c_developerPage;
		}

		public static string CustomerSupport()
		{
			return c_supportPage + BundleIdentifier;
		}
	}
}
