using System;
using UnityEngine;

using MelriLor.Core;

// adding permissions on android api 23 and above
// https://developer.android.com/training/permissions/requesting
// https://developer.android.com/guide/topics/permissions/overview#normal-dangerous

public class RequestAndroidPermissions : MonoBehaviour
{
	private const int FLAG_ACTIVITY_NEW_TASK = 0x10000000;

	/// <summary>
	/// These permissions will do 'checkSelfPermission' and return 'false' if the user has denied
	/// Final disabling of permission occurs in the manifest or on android permission settings screen
	/// </summary>
	/// <param name="permissions">Permissions use permission type as described in the following list of android permissions</param>
	/// <example>RequestAndroidPermissions.CheckPermissions(new string[] { "android.permission.READ_CONTACTS" });</example>
	/// <returns>True if permissions are ready to go. False if some permissions are denied.</returns>
	public static bool CheckPermissions(string[] permissions)
	{
		// Returns true on any other platform without checking anything.
		if (UnityEngine.Application.platform != RuntimePlatform.Android) 
		{
			return true;
		}

		using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			Log.Debug ("Checking permissions");
			//Check sdk level
			int sdkLevel = GetSDKLevel();

			//If sdk level isnt v 23 or above we dont need to request permissions
			if(sdkLevel < 23){
				Log.Debug ("SDK level " + sdkLevel + ", skipping permission checks");
				return true;
			}

			var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			if (unityActivity == null)
			{
				Log.Debug("Failed to get the current activity");
				return false;
			}

			var context = unityActivity.Call<AndroidJavaObject>("getApplicationContext");
			if (context == null)
			{
				Log.Debug("Failed to get the current context");
				return false;
			}

			using (var contextCompatClass = new AndroidJavaClass("android.support.v4.app.ActivityCompat"))
			{
				if (contextCompatClass == null)
				{
					Log.Debug("Failed to get ContextCompat");
					return false;
				}

				// check permissions
				for (int i = 0; i < permissions.Length; i++)
				{
					// Some permissions can be denied by the user but still be requested.
					// "If the user previously denied the request, and checked the Never ask again check box, 
					// calls to shouldShowRequestPermissionRationale() will return false. This means that you should allow 
					// the system to prompt the user for permission only if your app has not previously requested this permission."
					// From https://developer.android.com/training/permissions/requesting.html#explain

					// these steps require the user to give permission if you need to access them
					if (contextCompatClass.CallStatic<bool>("shouldShowRequestPermissionRationale", unityActivity, permissions[i])
						|| contextCompatClass.CallStatic<int>("checkSelfPermission", context, permissions[i]) != 0)
					{
						return false;
					}
				}
			}
		}

		return true;
	}

	/// <summary>
	/// This will open the app permissions screen. The user may enable/disable permissions there, but will do nothing else.
	/// User can toggle permissions on/off, but the developer cannot control that.
	/// </summary>
	public static void SendUserToSettings()
	{
		//Check sdk level
		int sdkLevel = GetSDKLevel();
		
		//If sdk level isnt v 23 or above we dont need to request permissions
		if(sdkLevel < 23){
			Log.Debug ("SDK level " + sdkLevel + ", skipping permission checks");
			return;
		}

		using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			var unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			var context = unityActivity.Call<AndroidJavaObject>("getApplicationContext");
			// Uses the application context, so FLAG_ACTIVITY_NEW_TASK is needed to start the
			// activity.
			var intent = new AndroidJavaObject("android.content.Intent", new object[0]);

			if (unityActivity != null && intent != null && context != null) 
			{ 
				using (var uriStaticClass = new AndroidJavaClass( "android.net.Uri" ))
				{
					var packageName = context.Call<string> ("getPackageName");

					intent.Call<AndroidJavaObject>( "setAction" , "android.settings.APPLICATION_DETAILS_SETTINGS" );
					// The "package:" uri opens the details page for this app.
					intent.Call<AndroidJavaObject>( "setData", uriStaticClass.CallStatic <AndroidJavaObject>( "parse", "package:" + packageName));
					intent.Call<AndroidJavaObject>( "addFlags", FLAG_ACTIVITY_NEW_TASK );

					context.Call( "startActivity", intent );
				}
			}
		}
	}

	/// <summary>
	/// Retrieves the android SDK level from java class 'android.os.Build$VERSION'.
	/// </summary>
	/// <returns>Android SDK level.</returns>
	private static int GetSDKLevel()
	{
		using(var version = new AndroidJavaClass("android.os.Build$VERSION"))
		{
			int SDK_Int = version.GetStatic<int>("SDK_INT");
			return SDK_Int;
		}
	}
}
