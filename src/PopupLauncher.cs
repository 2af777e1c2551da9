/*
 * Opens, closes or toggles the popup named by PopupName through the PopupManager singleton. The
 * popup is looked up on each call, and nothing happens when no popup has that name. Closing
 * through this component also closes each popup listed in OtherPopsToClose; opening does not.
 */
using UnityEngine;
using MelriLor.Core;

public class PopupLauncher : MonoBehaviour {

	public string PopupName;
	public DCToggle Button;
	public string[] OtherPopsToClose;

	public Popup OpenPopup()
    {
		Popup popup = GetPopup();

		if(popup != null)
        {
            Open(popup);
        }
		
		return popup;
    }
	
	public void OpenPopupNoReturn()
    {
		Popup popup = GetPopup();

		if(popup != null)
        {
            Open(popup);
        }
    }

    public void TogglePopup()
    {
		Popup popup = GetPopup();
		
		if(popup != null)
		{
			// A popup that is still active during its exit animation counts as open, so a toggle
			// then goes to Close, where ClosePopup returns early.
			if(popup.isActiveAndEnabled)
			{
				Close(popup);
			}
			else
			{
				Open(popup);
			}
		}
    }

    public void ShowPopup(bool show)
    {
		Popup popup = GetPopup();
		
		if(popup != null)
		{
            if (show)
            {
				Open(popup);
            }
			else
			{
				Close(popup);
			}
		}
    }
	
	protected virtual void Open(Popup popup)
	{
		popup.OpenPopup();
	}

	protected virtual void Close(Popup popup)
	{
		popup.ClosePopup();

		CloseOtherPops ();
	}

	public Popup GetPopup()
	{
		return SingletonInstance<PopupManager>.Instance.Get(PopupName);
	}

	void CloseOtherPops()
	{
		if(OtherPopsToClose != null)
		{
			for (int i=0; i<OtherPopsToClose.Length; ++i)
			{
				Popup pop = SingletonInstance<PopupManager>.Instance.Get(OtherPopsToClose[i]);
				
				if(pop != null)
				{
					pop.ClosePopup();
				}
			}
		}
	}
}
