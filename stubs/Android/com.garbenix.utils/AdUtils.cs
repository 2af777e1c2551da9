// Stand-in for the game's Java ad bridge com.garbenix.utils.AdUtils, as AdUtils.cs calls it: ads
// have not been removed, and an interstitial between screens shows and closes with nothing sent
// back to the game.
using UnityEngine;

namespace com.garbenix.utils
{
	public class AdUtils
	{
		public static bool getIsRemoveAd()
		{
			return false;
		}

		public static void loadInterstitialAdBetweenScreens(string screenname)
		{
			Debug.Log("AdUtils: interstitial between screens (" + screenname + ")");
		}
	}
}
