/*
 * MonoBehaviour that drives the main clicker screen each frame: it animates the displayed cash
 * toward the game controller's target total, sets button availability from tutorial unlocks and
 * network state, and routes the Escape key to the topmost closable popup or a quit prompt.
 * Tutorial completion events turn on call-to-action highlights and then refresh the buttons. A
 * reference count guards the input shield, and the quit path saves, closes storage and waits for
 * the cloud save manager before exiting. The remaining public methods are callbacks for ads,
 * purchases and popups opening the store or doomsday screens.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MelriLor;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine.EventSystems;

public class ClickerUIController : MonoBehaviour
{
    /// <summary>
    /// Enum values index into Buttons, so the list order in the inspector must match.
    /// </summary>
    public enum ClickerButtonType
    {
        Settings,
        AdBoost,
        Upgrades,
        Shares,
        IAP
    }

    public WelcomeBackController WelcomeBackObject;
    public EventIntroController EventIntroObject;
    public Touchable InputShield;
    public GameObject ScreenMask;
    public MainScreenAnimation MainScreenAnimation;
    public GameObject QuitSpinner;
    public Text mainCashLabel;
    public Text suffixCashLabel;
    public BuyMultiplierButton buyMultiplierButton;
    public Animation cashAnimation;
    public CanvasGroup UICanvasGroup;
    public CanvasGroup ScreenCanvasGroup;
    public CanvasGroup TopFrameCanvasGroup;
    public DCButton ConnectButton;

    [Tooltip("Indices should match the ClickerButtonType enum order")]
    public List<PopupLauncher> Buttons;

    public bool HasSeenStats { get; set; }

    private List<BackButtonController> BackButtons { get; set; }
    /// <summary>
    /// Displayed cash from the previous frame, compared against the current value to detect drops.
    /// </summary>
    private double previousCashTotal = 0;

    /// <summary>
    /// Number of outstanding BlockInput calls; the shield stays enabled while this is above zero.
    /// </summary>
    private int m_inputShieldRefCount = 0;

    public IAPStoreController iAPStoreController;

    void Awake()
    {
        // Subscribed before the first RefreshButtons so any tutorial ending later refreshes the
        // buttons again.
        TutorialManager.Instance.OnTutorialEnded += OnTutorialEnded;
        BackButtons = new List<BackButtonController>();
        RefreshButtons();
    }

    void Update()
    {
        // This fixed child-index path is overwritten every frame, so changes to the prefab
        // hierarchy move which label is set.
        transform.GetChild(3).GetChild(0).GetChild(0).GetChild(7).GetChild(2).GetComponent<Text>().text = "批量购买";
        if (!AdUtils.getIsRemoveAd())
        {
            // The child at this path is shown only while ads have not been removed.
            transform.GetChild(4).GetChild(0).GetChild(4).gameObject.SetActive(true);
        }
        else
        {
            transform.GetChild(4).GetChild(0).GetChild(4).gameObject.SetActive(false);
        }
        if (mainCashLabel != null)
        {
            // Writes the current animated value (not the target) into the two labels every frame.
            ClickerHelpers.PrettyPrintDoubleWithTwoLabels(ClickerGameController.Instance.CurrentCashTotal, mainCashLabel, suffixCashLabel, 2);
            var rectTrans = mainCashLabel.transform as RectTransform;
            // With no suffix (values under a million) the number label drops to Y -43, otherwise
            // it sits at -31 to leave room for the suffix.
            if (suffixCashLabel.text.Length == 0)
            {
                rectTrans.anchoredPosition = rectTrans.anchoredPosition.SetY(-43);
            }
            else
            {
                rectTrans.anchoredPosition = rectTrans.anchoredPosition.SetY(-31);
            }
        }

        // LerpCash runs after the labels are drawn, so labels show the previous frame's value.
        LerpCash();

        // Escape is handled only while the input shield is off, so blocked input also blocks it.
        if (InputShield.enabled == false)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                OnBackButtonPressed();
            }
        }
    }


    /// <summary>
    /// Re-syncs previousCashTotal so the next LerpCash does not take a difference from before the
    /// reset as a drop.
    /// </summary>
    public void Reset()
    {
        if (buyMultiplierButton != null)
        {
            buyMultiplierButton.ResetState();
        }
        previousCashTotal = ClickerGameController.Instance.CurrentCashTotal;
    }

    public void RefreshButtons()
    {
        var manager = TutorialManager.Instance;

        //settings: enabled at launch
        //adboost - hidden until "does tutorial"
        bool unlocksNeonSignage = manager.IsComplete(Tutorial.TutorialType.DoomsdayIntro);
        // Buttons must hold at least five entries; indices 0 to 4 are read directly here.
        Buttons[0].Button.interactable = unlocksNeonSignage;

        //upgrades (new name for pressure gauge)
        bool unlocksPressureGauge = manager.IsUnlocked(TutorialManager.Unlockable.PressureGaugeScreen);
        Buttons[1].Button.interactable = unlocksPressureGauge;

        //boosts (new name for ship  parts)
        bool unlocksShipParts = manager.IsUnlocked(TutorialManager.Unlockable.UpgradesScreen);
        Buttons[2].Button.interactable = unlocksShipParts;

        //doomsday
        bool unlocksIAP = manager.IsUnlocked(TutorialManager.Unlockable.DoomsdayScreen);
        Buttons[3].Button.interactable = unlocksIAP;
        bool unlocksShopCtA = manager.IsUnlocked(TutorialManager.Unlockable.ShopScreen);
        Buttons[4].Button.interactable = unlocksShopCtA;

        bool unlocksZoomButtons = manager.IsUnlocked(TutorialManager.Unlockable.Enviroments);
        // Environment unlock controls both the arrow selector's visibility and swipe navigation.
        ClickerGameController.Instance.arrowSelector.gameObject.SetActive(unlocksZoomButtons);
        SwipeGesture.SwipeEnabled = unlocksZoomButtons;

        //multibuy
        bool unlockedMultiBuy = manager.IsUnlocked(TutorialManager.Unlockable.MultiBuyButton);
        buyMultiplierButton.SetMultiBuyButtonInteractable(unlockedMultiBuy);


        var uniqueOddballs = 0;
        var totalOddballs = 0;
        OddballManager.Instance.GetUniqueOddballCount(out uniqueOddballs, out totalOddballs);
        var haveADoge = uniqueOddballs > 0;
        var isOnline = NetworkState.CurrentState == NetworkState.Status.Online;
        // Connect works only with at least one unique oddball and an online network state.
        ConnectButton.interactable = haveADoge && isOnline;

        ClickerGameController.Instance.arrowSelector.CheckForSpaceBaseCTA();
    }

    /// <summary>
    /// This should be called every frame to smoothly update the cash 
    /// </summary>
    private void LerpCash()
    {
        var gcInstance = ClickerGameController.Instance;

        // CurrentCashTotal is the shown value and CurrentCashLerpTotal the target it chases.
        if (gcInstance.CurrentCashTotal != gcInstance.CurrentCashLerpTotal)
        {
            // Moves a deltaTime fraction of the gap each frame, capped at the full gap; example:
            // shown 1000, target 2000, deltaTime 0.016 gives a step of 16.
            var value = (gcInstance.CurrentCashLerpTotal - gcInstance.CurrentCashTotal) * Mathf.Min(1f, Time.deltaTime);

            // Snaps to the target once the step is under a thousandth of the shown total; in the
            // example the threshold is 1, so 16 is still added.
            if (Mathd.Abs(value) < gcInstance.CurrentCashTotal / 1000d)
            {
                gcInstance.CurrentCashTotal = gcInstance.CurrentCashLerpTotal;
            }
            else
            {
                gcInstance.CurrentCashTotal += value;
            }
        }

        // Any decrease from last frame, such as a purchase, restarts the cash animation from the
        // start.
        if (gcInstance.CurrentCashTotal < previousCashTotal)
        {
            cashAnimation.Stop();
            cashAnimation.Play();
        }

        if (gcInstance.CurrentCashTotal != previousCashTotal)
        {
            previousCashTotal = gcInstance.CurrentCashTotal;
        }
    }

    /// <summary>
    /// Plain linear interpolation: start + (end - start) * speed.
    /// </summary>
    private double DoubleLerp(double startvalue, double endValue, double speed)
    {
        return startvalue + ((endValue - startvalue) * speed);
    }

    private void OnTutorialEnded(Tutorial tutorial)
    {
        if (tutorial.Type == Tutorial.TutorialType.UnlockPressureGauge)
        {
            // Each finished unlock tutorial highlights its matching button before the refresh
            // below updates interactability.
            Buttons[(int)ClickerButtonType.AdBoost].Button.CallToActionEnabled = true;
        }

        if (tutorial.Type == Tutorial.TutorialType.UnlockUpgrades)
        {
            Buttons[(int)ClickerButtonType.Upgrades].Button.CallToActionEnabled = true;
        }

        if (tutorial.Type == Tutorial.TutorialType.UnlockShop)
        {
            Buttons[4].Button.CallToActionEnabled = true;
        }

        if (tutorial.Type == Tutorial.TutorialType.UnlockDoomsday)
        {
            Buttons[3].Button.CallToActionEnabled = true;
        }

        if (tutorial.Type == Tutorial.TutorialType.UnlockEnvironment)
        {
            ClickerGameController.Instance.arrowSelector.NextButton.CallToActionEnabled = true;
        }

        if (tutorial.Type == Tutorial.TutorialType.MultiBuyButton)
        {
            buyMultiplierButton.SetMultiBuyButtonHighlighted();
        }

        // Refreshing after every tutorial end picks up any unlocks it granted.
        RefreshButtons();
    }

    public void AddBackButton(BackButtonController button)
    {
        BackButtons.Add(button);
    }

    public void RemoveBackButton(BackButtonController button)
    {
        BackButtons.Remove(button);
    }

    private void OnBackButtonPressed()
    {
        if (BackButtons.Count > 0)
        {
            // Starts from the newest registered back button as the default candidate.
            var activePopup = BackButtons[BackButtons.Count - 1];

            // Example: priorities [2, 1, 2] end on index 2, since each tie moves the choice to the
            // later entry and lower priorities never win.
            for (var i = 0; i < BackButtons.Count; i++)
            {
                // Being equal means that we want the most recently pushed one to become the closing popup, so >= is used to avoid stale priorities on older popups.
                if (BackButtons[i].Priority >= activePopup.Priority)
                {
                    activePopup = BackButtons[i];
                }
            }

            activePopup.OnBackButtonPressed();
            return;
        }

        // With no back buttons, the first toggled-on launcher gets a synthetic click, which closes
        // its popup.
        foreach (PopupLauncher popup in Buttons)
        {
            if (popup.Button.isOn)
            {
                popup.Button.OnPointerClick(new PointerEventData(EventSystem.current));
                return;
            }
        }

        // Each of these popups is fetched from PopupManager and closed only if it is active; the
        // first active one handles the press.
        var OddballPopup = SingletonInstance<PopupManager>.Instance.Get("OddballIndividualPopup").GetComponent<OddballUIIndividualPopup>();
        if (OddballPopup.gameObject.activeSelf)
        {
            OddballPopup.OnCloseClicked();
            return;
        }

        var OddballResultPopup = SingletonInstance<PopupManager>.Instance.Get("OddballResultPopUp").GetComponent<OddballUIResultPopup>();
        if (OddballResultPopup.gameObject.activeSelf)
        {
            OddballResultPopup.OnCloseClicked();
            return;
        }

        var monkeyMissionsPopup = SingletonInstance<PopupManager>.Instance.Get("MonkeyMissionsPopup").GetComponent<MissionPopup>();
        if (monkeyMissionsPopup.gameObject.activeSelf)
        {
            monkeyMissionsPopup.OnCloseClicked();
            return;
        }

        // When nothing else is open, Escape asks to quit and continues in OnQuitConfirmed if
        // confirmed.
        MessagePopup.ShowMessage("Dialog_Quit_Game_Message", "Dialog_Quit_Game_Title", true,
        null, null, OnQuitConfirmed);
    }

    public void OnQuitConfirmed()
    {
        // Input stays blocked for the rest of the quit sequence and is never unblocked here.
        BlockInput();
        ClickerGameController.Instance.SaveableActions += 1;
        // The save is forced before the storage is closed on the next lines; closing first would
        // cut off the save.
        ClickerGameController.Instance.SaveData(true);
        ClickerGameController.Instance.Quitting = true;
        KeyValueStorage.Close();
        StartCoroutine(QuitApplication());
    }

    IEnumerator QuitApplication()
    {
        Debug.Log("QuiGameeeeeeeeeeeeeeeeeeee");
        if (QuitSpinner != null)
        {
            QuitSpinner.SetActive(true);
        }
        // The app quits only after CloudSaveManager reports Destroyed, and the spinner stays
        // visible during the wait.
        yield return new WaitUntil(() => SingletonInstance<CloudSaveManager>.Instance.Destroyed);
        UnityEngine.Application.Quit();
    }
    public void ShowWelcomeBack()
    {
        Debug.Log("ClickerUIController " + gameObject.name);
        WelcomeBackObject.Show();
    }

    public void ShowEventIntro()
    {
        EventIntroObject.Show();
    }

    /// <summary>
    /// Button callback for opening up the doomsday screen (countdoown) -- used by the tradeshare button (CTA)
    /// </summary>
    public void OpenDoomsdayPopup()
    {
        // Index 3 is the doomsday launcher, matching RefreshButtons.
        Buttons[3].OpenPopup();
    }

    /// <summary>
    /// Button callback for opening up the boosts store (CTA)
    /// </summary>
    public void OpenBoostsStore()
    {
        PopupLauncher cta = Buttons[4];
        // OpenPopup can return null, in which case neither the store tab nor the button toggle
        // changes.
        Popup p = cta.OpenPopup();
        if (p != null)
        {
            p.GetComponent<IAPStoreController>().SwitchToBoostsStore();
            cta.Button.isOn = true;
        }
    }

    /// <summary>
    /// Button callback for opening up the IAP store (CTA)
    /// </summary>
    public void OpenIAPStore()
    {
        PopupLauncher cta = Buttons[4];
        Popup p = cta.OpenPopup();
        if (p != null)
        {
            p.GetComponent<IAPStoreController>().SwitchToIAPStore();
            cta.Button.isOn = true;
        }
    }

    public void BlockInput()
    {
        ++m_inputShieldRefCount;
        // Example: two BlockInput calls need two UnblockInput calls before the shield turns off.
        InputShield.enabled = (m_inputShieldRefCount != 0);
    }

    public void UnblockInput()
    {
        --m_inputShieldRefCount;
        // Extra UnblockInput calls are clamped at zero, so they cannot make a later BlockInput
        // ineffective.
        if (m_inputShieldRefCount < 0)
        {
            m_inputShieldRefCount = 0;
        }
        InputShield.enabled = (m_inputShieldRefCount != 0);
    }

    /// <summary>
    /// String arguments of these callbacks are ignored; only success or failure is passed to the
    /// welcome-back screen.
    /// </summary>
    public void WelcomeAdsSuccess(string succ)
    {
        WelcomeBackObject.VideoWatched(true);
    }

    public void WelcomeAdsError(string err)
    {
        WelcomeBackObject.VideoWatched(false);
    }

    public void DogSuccess(string succ)
    {
        // A repeated success for an already purchased dog does nothing.
        if (!SingletonInstance<DogCompanionManager>.Instance.IsPuchased)
        {
            SingletonInstance<DogCompanionPopup>.Instance.Close();
            SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("dog", 0d);
            SingletonInstance<DogCompanionManager>.Instance.Claim();
            SingletonInstance<Sector>.Instance.DogIAPController.RefreshVisibility();
            iAPStoreController.Refresh();
        }
    }

    public void PiggySuccess(string succ)
    {
        SingletonInstance<PiggybankPopup>.Instance.Close();
        SingletonInstance<PurchasePopup>.Instance.OpenPurchasePopup("gold_stash", SingletonInstance<PiggybankManager>.Instance.Gold);
        // Gold is read before Claim is called, and that amount is the one reported to analytics.
        int goldToClaim = SingletonInstance<PiggybankManager>.Instance.Gold;
        SingletonInstance<PiggybankManager>.Instance.Claim();
        iAPStoreController.Refresh();
        ClickerAnalytics.Instance.ReportBreakPiggyBank(goldToClaim);
    }

    public void PiggyError(string error)
    {
        MessagePopup.ShowOfflineMessage();
    }

    public void DogError(string error)
    {
        MessagePopup.ShowOfflineMessage();
    }

    public void OutGame(string success)
    {
        Debug.Log("Outgame " + success);
        // Quits immediately, without the save and storage-close steps of OnQuitConfirmed.
        UnityEngine.Application.Quit();
    }

    public void CloseOutGame(string close)
    {
        Debug.Log(close);
        SingletonInstance<PopupManager>.Instance.Get("OddballIndividualPopup").GetComponent<OddballUIIndividualPopup>().OnCloseClicked();
    }
}
