using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shared yes/no confirmation dialog: a title, a text and an optional footer, with an action
/// run when the player agrees.
/// </summary>
public class PopupDialog : SingletonInstance<PopupDialog>
{
    public Popup Popup;
    public Text TitleText;
    public Text MessageText;
    public Text FooterText;
    /// <summary>
    /// Shown only for a warning dialog.
    /// </summary>
    public GameObject WarningNode;

    private Action m_onYesAction;

    /// <summary>
    /// footer may be null for none.
    /// </summary>
    public void ShowYesNoDialog(string title, string text, string footer, Action onYes, bool isWarning, ClickerSound sound = ClickerSound.selection)
    {
        TitleText.text = title;
        MessageText.text = text;
        FooterText.gameObject.SetActive(footer != null);
        FooterText.text = footer;
        WarningNode.SetActive(isWarning);

        // A new dialog replaces the action of one still showing.
        m_onYesAction = onYes;

        SoundManager.Instance.PlaySoundType(sound);
        Popup.OpenPopup();
    }

    public void OnYesPressed()
    {
        // Cleared before running, so the action may open the dialog again and a second press
        // does nothing.
        Action onYes = m_onYesAction;
        m_onYesAction = null;
        Popup.ClosePopup();

        if (onYes != null)
        {
            onYes();
        }
    }

    public void OnNoPressed()
    {
        m_onYesAction = null;
        Popup.ClosePopup();
    }
}
