/*
 * Singleton that turns permission enum values into Android permission strings and forwards checks
 * and requests to PermissionsPlatform; the platform is created in Start, so calls before Start
 * reach a null platform, and request results return as a string message that is raised as
 * PermissionsRequestReturned.
 */
using MelriLor.Core;
using MelriLor.Core.Platform;
using System;
using UnityEngine;

public class PermissionsManager : Singleton<PermissionsManager>
{
	public enum Permission
	{
		WRITE_EXTERNAL_STORAGE,
		READ_EXTERNAL_STORAGE
	};

	private PermissionsPlatform m_permissionsPlatform = null;
	public static event System.Action<bool> PermissionsRequestReturned;

	private void Start()
	{
		m_permissionsPlatform = new PermissionsPlatform(base.name);
	}

	public bool IsPermissionAllowed(params Permission[] permissions)
	{
		// Every permission must be allowed: the first denied one returns false, and an empty list
		// returns true.
		for (int i = 0; i < permissions.Length; i++)
		{
			if (!m_permissionsPlatform.IsPermissionAllowed(PermissionToString(permissions[i])))
			{
				return false;
			}
		}

		return true;
	}

	public bool ShouldShowRequestPermissionRationale(params Permission[] permissions)
	{
		for (int i = 0; i < permissions.Length; i++)
		{
			if (m_permissionsPlatform.ShouldShowRequestPermissionRationale(PermissionToString(permissions[i])))
			{
				return true;
			}
		}

		return false;
	}

	public void RequestPermissions(params Permission[] permissions)
	{
		m_permissionsPlatform.RequestPermissions(PermissionsToStrings(permissions));
	}
	
	public void OnPermissionsRequestReturned(string result)
	{
		// With no subscribers, the result is dropped before it is parsed.
		if (PermissionsRequestReturned == null) 
		{
			return;
		}
		
		bool isAllowed = false;
		// Text that doesn't parse as a boolean is reported as denied.
		if (bool.TryParse(result, out isAllowed))
		{
			PermissionsRequestReturned(isAllowed);
		}
		else 
		{
			PermissionsRequestReturned(false);
		}
	}

	private String PermissionToString(Permission permission)
	{
		// The enum name is used as written, so WRITE_EXTERNAL_STORAGE becomes
		// android.permission.WRITE_EXTERNAL_STORAGE.
		return "android.permission." + permission;
	}

	private String[] PermissionsToStrings(Permission[] permissions)
	{
		String[] strings = new String[permissions.Length];
		for (int i = 0; i < permissions.Length; i++)
		{
			 strings[i] = PermissionToString(permissions[i]);
		}

		return strings;
	}
}
