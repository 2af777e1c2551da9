/*
 * Returns the view to its home position. It turns off the ad-boost toggle and every open popup by
 * sending each toggle that is on a pointer click. It then shifts the space-base arrow selector
 * right, or outside the space base scrolls the sector list back to the top.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class HomeButton : MonoBehaviour
{
    public DCToggle AdBoostIviButton;

    private SproingyScrollRect scroll
    {
        get { return SingletonInstance<Sector>.Instance.ScrollRect; }
    }

    public void OnHomePressed()
    {
        if (AdBoostIviButton != null && AdBoostIviButton.isOn)
        {
            // The synthetic click goes through the toggle's own click handling, the same path as a
            // tap.
            AdBoostIviButton.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        foreach (PopupLauncher popup in ClickerGameController.Instance._clickerUIController.Buttons)
        {
            if (popup.Button.isOn)
            {
                popup.Button.OnPointerClick(new PointerEventData(EventSystem.current));
            }
        }

        if (ClickerGameController.Instance.MainState == ClickerGameController.GameMainState.SpaceBase)
        {
            ClickerGameController.Instance.arrowSelector.ShiftRight();
        }
        else
        {
            // 1 is the top of a vertical ScrollRect's normalized range.
            scroll.verticalNormalizedPosition = 1;
        }
    }
}
