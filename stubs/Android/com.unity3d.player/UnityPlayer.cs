// Stand-in for Unity's Java class com.unity3d.player.UnityPlayer: the current activity, and
// UnitySendMessage, the Java side's call back into the game (GameObject.Find(name).SendMessage).
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static UnityPlayerActivity currentActivity = new UnityPlayerActivity();

		public static void UnitySendMessage(string gameObject, string methodName, string message)
		{
			var target = GameObject.Find(gameObject);
			if (target == null)
			{
				Debug.LogWarning("UnitySendMessage: object " + gameObject + " not found");
				return;
			}
			target.SendMessage(methodName, message);
		}
	}
}
