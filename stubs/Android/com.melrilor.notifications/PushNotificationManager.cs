// Stand-in for the game's Java push plugin com.melrilor.notifications.PushNotificationManager:
// registering gets the device a token (made once, kept until unregistered) and reports it to the
// named game object's OnDeviceRegistered through UnitySendMessage.
using System;
using com.unity3d.player;

namespace com.melrilor.notifications
{
	public class PushNotificationManager
	{
		private static string s_token;

		/// <summary>The token the device was given, null until it registers.</summary>
		public static string Token { get { return s_token; } }

		public static void registerDevice(string gameObjectName)
		{
			if (s_token == null)
			{
				s_token = Guid.NewGuid().ToString("N");
			}
			UnityPlayer.UnitySendMessage(gameObjectName, "OnDeviceRegistered", s_token);
		}

		public static void unregisterDevice()
		{
			s_token = null;
		}
	}
}
