/*
 * Shows the settings panel's earnings and reset figures and handles its buttons. Start and every
 * Update rewrite the four text fields from ClickerGameController and InvestorManager, and Update
 * also hides a fixed set of button objects each frame. The achievement and cloud-save buttons
 * share one pattern. When the local user is signed in, the UI opens at once. Otherwise input is
 * blocked, ClickerGameController signs in, and the callback unblocks input before showing the UI
 * or an error.
 */
using UnityEngine;
using System;
using MelriLor.Core;
using UnityEngine.SocialPlatforms;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AboutController : MonoBehaviour
{
    public Text SessionEarnings;
    public Text LifetimeEarnings;
    public Text TotalInvestors;
    public Text TotalResets;

    private WebView m_WebView;

    void Start()
    {
        UpdateText();

        // The Find chain expects Graphics/Content/Title/Text under this object. Transform.Find
        // returns null for a missing child, so a changed hierarchy throws here instead of logging.
        Debug.Log("AboutController 1 " + gameObject.transform.Find("Graphics").Find("Content").Find("Title").Find("Text").transform.GetComponent<Text>().text);
    }

    void OnEnable()
    {
        MusicManager.Instance.PlayMainTheme(true);
    }

    void Update ()
    {
        UpdateText();

        // The buttons are deactivated every frame rather than once, so anything that turns them
        // back on is undone by the next Update. The Background line needs at least three children,
        // or GetChild(2) throws.
        gameObject.transform.Find("Graphics").Find("Content").Find("Buttons").Find("GameThing").gameObject.SetActive(false);
        gameObject.transform.Find("Graphics").Find("Content").Find("Buttons").Find("RateGame").gameObject.SetActive(false);
        gameObject.transform.Find("Graphics").Find("Content").Find("Buttons").Find("Credits").gameObject.SetActive(false);
        gameObject.transform.Find("Graphics").Find("Content").Find("Buttons").Find("MoreGames").gameObject.SetActive(false);
        gameObject.transform.Find("Graphics").Find("Content").Find("Buttons").Find("BottomRow").gameObject.SetActive(false);
        gameObject.transform.Find("Graphics").Find("Content").Find("Background").GetChild(2).gameObject.SetActive(false);
    }

    public void OnRateClicked()
    {
        SingletonInstance<RateGamePopup>.Instance.DoRateGame();
    }

    public void OnSupportClicked()
    {
        // Exit early if the user is offline
        if (ClickerHelpers.ShowErrorIfOffine()) return;

        // A FenbeLioID of zero counts as no ID, so the plain support link is opened. Any other value
        // is added to the link as a "currentid" query parameter.
        if (Singleton<TIRPCubedManager>.Instance.FenbeLioID != 0)
            UnityEngine.Application.OpenURL(string.Format("{0}&currentid={1}", Links.CustomerSupport(), Singleton<TIRPCubedManager>.Instance.FenbeLioID));
        else
            UnityEngine.Application.OpenURL(Links.CustomerSupport());
    }

    public void OnMoreGamesClicked()
    {
        // Exit early if the user is offline; we can't load the Webview
        if (ClickerHelpers.ShowErrorIfOffine()) return;

        string url = Links.MoreGames();
        m_WebView = new WebView("CrossClose");
        m_WebView.Load(new System.Uri(url));
        m_WebView.Show();
    }

    public void OnGameCenterClicked()
    {
        // The Game Center and Google Play buttons share one path, and the platform choice is made
        // inside ShowAcheivementsUI.
        ShowAcheivementsUI();
    }

    public void OnGooglePlayClicked()
    {
        ShowAcheivementsUI();
    }

    public void OnGooglePlaySavedGamesClicked()
    {
        // The manager is fetched before sign-in, so the callback below uses this same instance.
        CloudSaveManager cloudSaveManager = SingletonInstance<CloudSaveManager>.Instance;

        if (Social.localUser.authenticated)
        {
            cloudSaveManager.ShowUI();
        }
        else
        {
            // Input stays blocked until the sign-in callback runs, and both outcomes unblock it
            // before showing the save UI or the error.
            ClickerGameController.Instance._clickerUIController.BlockInput();
            ClickerGameController.Instance.DoSocialSignIn(false, success =>
                                                          {
                ClickerGameController.Instance._clickerUIController.UnblockInput();

                if(success)
                {
                    cloudSaveManager.ShowUI();
                }
                else
                {
                    MessagePopup.ShowErrorMessage("Dialog_SocialSignIn_GooglePlay_CloudSave", "Dialog_SocialSignIn_Title");
                }
            });
        }
    }

    void ShowAcheivementsUI()
    {
        if (Social.localUser.authenticated)
        {
            Social.ShowAchievementsUI();
        }
        else
        {
            // Sign-in is only attempted on Android. Every other platform falls through to the Game
            // Center error message without trying to sign in.
            if (UnityEngine.Application.platform == RuntimePlatform.Android)
            {
                //on Android
                ClickerGameController.Instance._clickerUIController.BlockInput();
                ClickerGameController.Instance.DoSocialSignIn(false, success =>
                {
                    ClickerGameController.Instance._clickerUIController.UnblockInput();

                    if(success)
                    {
                        Social.ShowAchievementsUI();
                    }
                    else
                    {
                        MessagePopup.ShowErrorMessage("Dialog_SocialSignIn_GooglePlay", "Dialog_SocialSignIn_Title");
                    }
                });
            }
            else
            {
                //on iOS
                MessagePopup.ShowErrorMessage("Dialog_SocialSignIn_GameCenter", "Dialog_SocialSignIn_Title");
            }
        }
    }

    public void OnResetClicked()
    {
        ClickerGameController.Instance.HardResetGame();
    }

    public void OnCloseClicked()
    {
        // The popup is looked up under the key "Settings". If none is registered, the click does
        // nothing.
        Popup aboutPopup = SingletonInstance<PopupManager>.Instance.Get("Settings");
        if (aboutPopup != null)
        {
            aboutPopup.ClosePopup();
        }
    }

    private void UpdateText()
    {
        // Session earnings strip trailing zeros and lifetime earnings do not, both at two
        // decimals, and investors use precision 0.
        ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(ClickerGameController.Instance.CurrentSessionCashTotal, SessionEarnings, precision: 2);
        ClickerHelpers.PrettyPrintDoubleWithLabel(ClickerGameController.Instance.LifeTimeEarnings, LifetimeEarnings, precision: 2);
        // The count shown is one above the stored resets. "N0" adds group separators and no
        // decimals, so 0 resets display "1" and 1233 display "1,234" under a comma-grouping
        // culture.
        TotalResets.text = (ClickerGameController.Instance.LifeTimeResets + 1).ToString("N0");
        ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(InvestorManager.Instance.LifeTimeInvestorsEarned, TotalInvestors, precision: 0);
    }
}
