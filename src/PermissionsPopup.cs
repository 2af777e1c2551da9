/*
 * Asks for external-storage read and write permission before an ad-boost popup launcher may open.
 * ShowPopup stores the launcher and must run first, because AllowPermissions requests nothing
 * while it is null. AllowPermissions hooks a one-shot callback on PermissionsManager's static
 * event, requests both permissions and blocks game input. The callback unblocks input, then either
 * opens the launcher's popup or takes the denial path. Both outcomes set the UI controller's
 * second button on or off to match.
 */
using UnityEngine;

using MelriLor.Core;

public class PermissionsPopup : SingletonInstance<PermissionsPopup>
{
	public Popup Popup;

	AdBoostPopupLauncher PopupLauncher
	{
		get;
		set;
	}

	public void ShowPopup(AdBoostPopupLauncher launcher)
	{
		PopupLauncher = launcher;
		Popup.OpenPopup();
	}

	public void AllowPermissions()
	{
		if(PopupLauncher != null)
		{
			// Subscribe before requesting, so an answer that arrives immediately is not missed.
			PermissionsManager.PermissionsRequestReturned += AllowPermissionsCallback;
			
			Singleton<PermissionsManager>.Instance.RequestPermissions(PermissionsManager.Permission.READ_EXTERNAL_STORAGE, PermissionsManager.Permission.WRITE_EXTERNAL_STORAGE);

			// Input stays blocked until AllowPermissionsCallback runs.
			ClickerGameController.Instance._clickerUIController.BlockInput();
		}
	}
	
	void AllowPermissionsCallback(bool allowed)
	{
		ClickerGameController.Instance._clickerUIController.UnblockInput();

		// Removes itself so a later permission request made elsewhere does not re-run this popup's
		// logic.
		PermissionsManager.PermissionsRequestReturned -= AllowPermissionsCallback;
		
		if (allowed)
		{
			ClickerAnalytics.Instance.ReportPermissions(true, true);

			Popup.ClosePopup ();
			PopupLauncher.OpenPopupWithPermission();

			// This is the same Buttons[1] toggle that OnPermissionsDenied switches off.
			PopupLauncher launcher = ClickerGameController.Instance._clickerUIController.Buttons[1];
			launcher.Button.isOn = true;

		}
		else
		{
			ClickerAnalytics.Instance.ReportPermissions(true, false);

			OnPermissionsDenied();
		}
	}

	public void DenyPermissions()
	{
		ClickerAnalytics.Instance.ReportPermissions(false, false);

		OnPermissionsDenied();
	}

	void OnPermissionsDenied()
	{
		Popup.ClosePopup();
		
		PopupLauncher launcher = ClickerGameController.Instance._clickerUIController.Buttons[1];

		launcher.Button.isOn = false;
	}
}
