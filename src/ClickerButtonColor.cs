/*
 * Switches a UI Image between OnSprite and OffSprite to show a toggle state that starts off.
 * ChangeButtonState flips it and ForceOff clears it; nothing changes while ButtonSprite is
 * unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class ClickerButtonColor : MonoBehaviour
{

    public Image ButtonSprite;
    public Sprite OnSprite;
    public Sprite OffSprite;

    bool IsOn { get; set; }

    // Use this for initialization
    void Start()
    {
        IsOn = false;
        Refresh();
    }

    public void ChangeButtonState()
    {
        if (ButtonSprite != null)
        {
            IsOn = !IsOn;
            Refresh();
        }
    }

    public void ForceOff()
    {
        if (ButtonSprite != null)
        {
            IsOn = false;
            Refresh();
        }
    }

    void Refresh()
    {
        if (ButtonSprite != null)
            ButtonSprite.sprite = IsOn ? OnSprite : OffSprite;
    }
}
