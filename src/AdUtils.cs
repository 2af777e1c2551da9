/*
 * Bridges the game to a Java class on Android. Each static method builds a new AndroidJavaClass
 * for the class named in className and calls the Java static method with the same name. Calls with
 * a string parameter pass that string on unchanged. No state is kept between calls. getIsRemoveAd
 * is the only method that reads a value back. AndroidJavaClass needs the Android player, so these
 * calls are meant to run on that platform.
 */
using UnityEngine;
using UnityEngine.UI;


public class AdUtils
{

	/// <summary>
	/// Every method below resolves this Java class name, so a mismatch with the Java side breaks
	/// each call.
	/// </summary>
	static string className = "com.garbenix.utils.AdUtils";
    
	public static void loadInterstitialAd()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("loadInterstitialAd");
	}

	public static void loadRewardVideoAd()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("loadRewardVideoAd");
	}

    public static void loadRewardVideoAdWelcome()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
        androidJavaClass.CallStatic("loadRewardVideoAdWelcome");
    }

    public static void loadRewardVideoAdFreeGold()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
        androidJavaClass.CallStatic("loadRewardVideoAdFreeGold");
    }

    public static void loadRewardVideoAdPayment()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
        androidJavaClass.CallStatic("loadRewardVideoAdPayment");
    }

    public static void loadRewardVideoAdDog()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
        androidJavaClass.CallStatic("loadRewardVideoAdDog");
    }

    public static void loadRewardVideoAdIvi()
    {
        AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
        androidJavaClass.CallStatic("loadRewardVideoAdIvi");
    }


    public static void quitGame()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("quitGame");
	}

	public static bool getIsRemoveAd()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		// CallStatic<bool> converts the Java boolean return value into a C# bool.
		return androidJavaClass.CallStatic<bool>("getIsRemoveAd");
	}

	public static void pauseGame()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("pauseGame");
	}

	/// <summary>
	/// Passes the string as the only argument of the Java method; loadInterstitialAdBetweenScreens
	/// below does the same with its screen name.
	/// </summary>
	public static void loadRewardVideoAdFinishSession( string gameObject )
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("loadRewardVideoAdFinishSession", gameObject);
	}
	public static void loadInterstitialAdBetweenScreens(string screenname)
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("loadInterstitialAdBetweenScreens", screenname);
	}

	public static void startSession()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("startSession");
	}

	public static void finishSession()
	{
		AndroidJavaClass androidJavaClass = new AndroidJavaClass(className);
		androidJavaClass.CallStatic("finishSession");
	}

}
