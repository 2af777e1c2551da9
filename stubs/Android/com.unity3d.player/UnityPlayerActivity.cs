// Stand-in for the game's Android activity (com.unity3d.player.UnityPlayerActivity with the
// permission methods the game's own activity adds): the application context, and the system
// permission dialog. A request waits until the user answers it (AnswerPermissionRequest, the tap
// on Allow or Deny); the answer goes back to the listener object as "true" or "false".
using System.Linq;
using UnityEngine;

namespace com.unity3d.player
{
	public class UnityPlayerActivity : android.content.Context
	{
		private string m_permissionsListener;

		/// <summary>The permissions the open system dialog asks for; null when none is open.</summary>
		public string[] PendingPermissions { get; private set; }

		/// <summary>The activity is its own application context here.</summary>
		public android.content.Context getApplicationContext()
		{
			return this;
		}

		public void SetPermissionsListener(string gameObjectName)
		{
			m_permissionsListener = gameObjectName;
		}

		public bool IsPermissionAllowed(string permission)
		{
			return checkSelfPermission(permission) == PERMISSION_GRANTED;
		}

		public bool ShouldShowRequestPermissionRationale(string permission)
		{
			return Denied.Contains(permission);
		}

		public void RequestPermissions(string[] permissions)
		{
			PendingPermissions = permissions;
			Debug.Log("Android: asks the user for " + string.Join(", ", permissions));
		}

		/// <summary>
		/// The user's answer to the open dialog: every permission asked is granted or denied.
		/// </summary>
		public void AnswerPermissionRequest(bool allow)
		{
			foreach (var permission in PendingPermissions)
			{
				if (allow) { Granted.Add(permission); Denied.Remove(permission); }
				else { Denied.Add(permission); }
			}
			PendingPermissions = null;
			UnityPlayer.UnitySendMessage(m_permissionsListener, "OnPermissionsRequestReturned", allow ? "true" : "false");
		}
	}
}
