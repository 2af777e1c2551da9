// Stand-in for Android's android.content.Context: the package name, the cache folder (the engine's
// temporaryCachePath), the permissions the user granted or denied, and the activities started (kept
// in a list and logged).
using System.Collections.Generic;
using UnityEngine;

namespace android.content
{
	public class Context
	{
		public const int PERMISSION_GRANTED = 0;
		public const int PERMISSION_DENIED = -1;

		public readonly HashSet<string> Granted = new HashSet<string>();
		public readonly HashSet<string> Denied = new HashSet<string>();
		public readonly List<Intent> StartedActivities = new List<Intent>();

		public string getPackageName()
		{
			return Application.identifier;
		}

		public java.io.File getCacheDir()
		{
			return new java.io.File(Application.temporaryCachePath);
		}

		public int checkSelfPermission(string permission)
		{
			return Granted.Contains(permission) ? PERMISSION_GRANTED : PERMISSION_DENIED;
		}

		public void startActivity(Intent intent)
		{
			StartedActivities.Add(intent);
			Debug.Log("Android: starts " + intent.Action + " " + intent.Data);
		}
	}
}
