using UnityEngine;
using System;

/// <summary>
/// Wrapper around permission methods on the current Unity Android activity.
/// </summary>
public class PermissionsPlatform
{
	private AndroidJavaObject m_unityActivity = null;
	private static bool IsValid = Application.platform == RuntimePlatform.Android;
	// Using "if (IsValid)" means we do not need to worry about scripting define symbols Unity uses

	public PermissionsPlatform(String messageObject) 
	{
		// Off Android m_unityActivity stays null and no Java call is made in the constructor.
		if (IsValid)
		{
			AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
			m_unityActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
			
			SetListenerEventObject(messageObject);
		}



	}

	public void SetListenerEventObject(String name)
	{
		m_unityActivity.Call("SetPermissionsListener", name);
	}
	
	public bool IsPermissionAllowed(String permission)
	{
		return m_unityActivity.Call<bool>("IsPermissionAllowed", permission);
	}
	
	public bool ShouldShowRequestPermissionRationale (String permission) 
	{
		return m_unityActivity.Call<bool>("ShouldShowRequestPermissionRationale", permission);
	}
	
	public void RequestPermissions (String [] permissions)
	{
		// Wrapped in an object[] so the string array is passed as a single Java argument instead
		// of being spread into separate arguments.
		m_unityActivity.Call ("RequestPermissions", new object[]{permissions});
	}
}
