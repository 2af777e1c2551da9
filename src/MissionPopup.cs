using UnityEngine;

/// <summary>
/// The missions popup; the back button closes it like the other popups.
/// </summary>
public class MissionPopup : MonoBehaviour
{
	public Popup Popup;

	public void OnCloseClicked()
	{
		Popup.ClosePopup();
	}
}
