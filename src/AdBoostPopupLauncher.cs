/*
 * A popup launcher whose Open defers to the base class and whose OpenPopupWithPermission just
 * calls OpenPopup.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Advertising;
using MelriLor.Core;

public class AdBoostPopupLauncher : PopupLauncher
{
	protected override void Open(Popup popup)
	{
		base.Open(popup);
	}

	public void OpenPopupWithPermission()
	{
		OpenPopup();
	}
}
