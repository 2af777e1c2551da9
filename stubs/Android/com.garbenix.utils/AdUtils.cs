// Stand-in for the game's Java ad bridge com.garbenix.utils.AdUtils, as AdUtils.cs calls it: ads
// have not been removed (that is a purchase, never made here); interstitials show and close with
// nothing sent back; a rewarded video is shown at once and watched to the end, and its reward is
// reported as Java's UnitySendMessage does: on the next frame, to the scene object that expects it.
// The quit dialog is confirmed at once.
using com.unity3d.player;
using UnityEngine;

namespace com.garbenix.utils
{
	public class AdUtils
	{
		/// <summary>The scene objects the rewards go to, and the methods they expect.</summary>
		const string c_clickerUI = "ClickerUI";
		const string c_adBoost = "AdBoost";
		const string c_iapStore = "IAPStore";
		const string c_iviPopup = "IviPopup";

		public static bool getIsRemoveAd()
		{
			return false;
		}

		public static void loadInterstitialAd()
		{
			Debug.Log("AdUtils: interstitial");
		}

		public static void loadInterstitialAdBetweenScreens(string screenname)
		{
			Debug.Log("AdUtils: interstitial between screens (" + screenname + ")");
		}

		public static void loadRewardVideoAd()
		{
			Watched(c_adBoost, "WatchAdSuccesss");
		}

		public static void loadRewardVideoAdWelcome()
		{
			Watched(c_clickerUI, "WelcomeAdsSuccess");
		}

		public static void loadRewardVideoAdFreeGold()
		{
			Watched(c_iapStore, "FreeGoldAdsSuccess");
		}

		public static void loadRewardVideoAdPayment()
		{
			Watched(c_clickerUI, "PiggySuccess");
		}

		public static void loadRewardVideoAdDog()
		{
			Watched(c_clickerUI, "DogSuccess");
		}

		public static void loadRewardVideoAdIvi()
		{
			Watched(c_iviPopup, "VideoAdsIviSuccess");
		}

		/// <summary>The game has no handler for this reward, so the video is shown and nothing is sent.</summary>
		public static void loadRewardVideoAdFinishSession(string gameObject)
		{
			Debug.Log("AdUtils: rewarded video (finish session, " + gameObject + ")");
		}

		public static void quitGame()
		{
			Send(c_clickerUI, "OutGame");
		}

		public static void pauseGame()
		{
			Debug.Log("AdUtils: pause");
		}

		public static void startSession()
		{
			Debug.Log("AdUtils: session started");
		}

		public static void finishSession()
		{
			Debug.Log("AdUtils: session finished");
		}

		static void Watched(string gameObject, string method)
		{
			Debug.Log("AdUtils: rewarded video watched (" + method + ")");
			Send(gameObject, method);
		}

		static void Send(string gameObject, string method)
		{
			new AsyncOperation(() => UnityPlayer.UnitySendMessage(gameObject, method, ""));
		}
	}
}
