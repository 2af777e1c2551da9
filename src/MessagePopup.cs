/*
 * Drives one shared message dialog through static calls that write to the singleton instance.
 * ShowMessage sets the title and message, localizes and applies the button labels, stores the yes
 * and no actions and opens the popup. The button handlers close it, clear both stored actions and
 * then run the chosen one. Each new show replaces the actions stored by the one before.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;
using System;

public class MessagePopup : SingletonInstance<MessagePopup> {

    public Popup Popup;
    public Text TitleText;
    public Text MessageText;
    public GameObject NoButton;
    public GameObject YesButton;
    public Text[] YesText;
    public Text[] NoText;

    static public void ShowOfflineMessage()
    {
        ShowMessage("Dialog_Offline_Message", "Dialog_Offline_Title", false, "Misc_Ok", null, null, null);
    }
    static public void ShowErrorMessage(string error, string title)
    {
        ShowMessage(error, title, false, "Misc_Ok", null, null, null);
    }

    static public void ShowMessage(string message, string title, bool show2Buttons, string yesText = null, string noText = null, Action onYes = null, Action onNo = null)
    {

        // Title and message are handed to SetText as given; only the button labels go through
        // GetLocalizedText here, with the key passed as both arguments.
        SingletonInstance<MessagePopup>.Instance.MessageText.SetText(message);
        SingletonInstance<MessagePopup>.Instance.TitleText.SetText(title);

        var loc = LocalizationManager.Instance;

        // A null or empty yes text becomes Misc_Yes before lookup, and every Text in YesText
        // receives the same label.
        if (string.IsNullOrEmpty(yesText))
        {
            yesText = "Misc_Yes";
        }

        yesText = loc.GetLocalizedText(yesText, yesText);

        foreach (var item in SingletonInstance<MessagePopup>.Instance.YesText)
        {
            item.text = yesText;
        }

        // YesButton is switched back on in case ShowMessageNoButtons hid it.
        SingletonInstance<MessagePopup>.Instance.NoButton.SetActive(show2Buttons);
        SingletonInstance<MessagePopup>.Instance.YesButton.SetActive(true);

        // In one-button mode the NoText labels are left as they were, since NoButton is hidden.
        if (show2Buttons)
        {
            if (string.IsNullOrEmpty(noText))
            {
                noText = "Misc_No";
            }

            noText = loc.GetLocalizedText(noText, noText);
            foreach (var item in SingletonInstance<MessagePopup>.Instance.NoText)
            {
                item.text = noText;
            }
        }

        SingletonInstance<MessagePopup>.Instance.m_onYesAction = onYes;
        SingletonInstance<MessagePopup>.Instance.m_onNoAction = onNo;

        SingletonInstance<MessagePopup>.Instance.Popup.OpenPopup();
    }

    static public void ShowMessageNoButtons(string message, string title)
    {

        SingletonInstance<MessagePopup>.Instance.MessageText.SetText(message);
        SingletonInstance<MessagePopup>.Instance.TitleText.SetText(title);

        // Both buttons are hidden, and the stored yes and no actions are not touched.
        SingletonInstance<MessagePopup>.Instance.NoButton.SetActive(false);
        SingletonInstance<MessagePopup>.Instance.YesButton.SetActive(false);

        SingletonInstance<MessagePopup>.Instance.Popup.OpenPopup();
    }

    System.Action m_onYesAction;
    System.Action m_onNoAction;

    public void OnYesPressed()
    {
        this.Popup.ClosePopup();

        var onYes = m_onYesAction;

        // Cleared before running so a second press cannot repeat the action.
        m_onYesAction = null;
        m_onNoAction = null;

        if(onYes != null)
        {
            onYes();
        }
        
    }

    public void OnNoPressed()
    {
        this.Popup.ClosePopup();

        var onNo = m_onNoAction;

        // Both actions are cleared before the chosen one runs, so a callback that calls
        // ShowMessage again keeps the new actions it stores.
        m_onYesAction = null;
        m_onNoAction = null;

        if (onNo != null)
        {
            onNo();
        }
        
    }
}
