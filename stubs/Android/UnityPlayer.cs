// Stand-in for Unity's Java player class (com.unity3d.player.UnityPlayer): the current activity and
// UnitySendMessage, which hands a message from Java to a GameObject by name.
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayer
	{
		public static android.app.Activity currentActivity = new android.app.Activity();

		public static void UnitySendMessage(string gameObject, string method, string message)
		{
			GameObject.Find(gameObject).SendMessage(method, message);
		}
	}
}
