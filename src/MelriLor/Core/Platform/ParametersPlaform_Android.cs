/*
 * Android parameter source that fills only AdvertisingIDType and BundleIdentifier, the latter from
 * the application context's package name; the other inherited values keep their defaults.
 */
using UnityEngine;

namespace MelriLor.Core.Platform
{
	public class ParametersPlaform_Android : ParametersPlatform
	{
		public ParametersPlaform_Android()
		{
			AdvertisingIDType = "AAID";

			using(var unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using(var currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using(var context = currentActivity.Call<AndroidJavaObject>("getApplicationContext"))
					{
						BundleIdentifier = context.Call<string>("getPackageName");
					}
				}
			}
		}
	}
}
