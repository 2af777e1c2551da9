/*
 * Runs the boost wheel popup. It picks between a spin button and a watch-ad button, keeps the ad
 * text and loading bar in step with network and ad state, and turns a finished spin into a
 * multiplier. Events from AdBoostManager, AdBoostVideoCacher and TutorialManager are hooked in
 * Awake, and they lead back to RefreshUI or RefreshVideoUI. A spin clears SpinAvailable, sets
 * IsSpinning, blocks input and starts the gauge. A timed coroutine then applies the chosen zone's
 * multiplier and later releases input.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;

public class AdBoostController : MonoBehaviour
{
    public Popup Popup;
    public PressureGauge PressureGauge;
    public Button WatchAdButton;
    public Text WatchAdText;
    public Text NoVideoText;
    public GameObject LoadingBar;
    public Button SpinButton;

    [Header("Upgrade Button")]
    public GameObject UpgradeButtonContainer;
    public DCButton UpgradeButton;

    public bool IsSpinning { get; private set; }
    public bool SpinAvailable { get; private set; }

    public static bool AdsType=false;
    public WelcomeBackController welcomeBack;

    void Awake()
    {
        SpinAvailable = false;
        IsSpinning = false;

        // Hooks added in Awake stay attached while the popup is hidden, and the two video handlers
        // below check activeInHierarchy before touching the UI.
        Popup.OnEnterAnimationEnd += OnEnterAnimationEnd;
        AdBoostManager.Instance.onMultiplierChanged += RefreshVideoUI;
        AdBoostManager.Instance.onExtraMultiplierChanged += OnExtraMultiplierChanged;
        AdBoostVideoCacher.OnVideoReadyEvent += OnVideoReady;
        AdBoostVideoCacher.OnVideoAttemptsMaxxedEvent += OnVideoCachingFailed;
        TutorialManager.Instance.OnTutorialEnded += OnTutorialEnded;
    }

    private void OnExtraMultiplierChanged()
    {
        // At an extra multiplier of 1 or less, the wheelSpinCrazy sound started in OnEnable is
        // stopped.
        if(AdBoostManager.Instance.ExtraMultiplier <= 1)
            SoundManager.Instance.StopSound(ClickerSound.wheelSpinCrazy);

        RefreshUI();
        CacheVideo(true);
    }

    private void OnTutorialEnded(Tutorial tutorial)
    {
        if(tutorial.Type == Tutorial.TutorialType.EnableNotifications)
        {
            OnCloseClicked();
            ClickerGameController.Instance._clickerUIController.Buttons[1].Button.isOn = false;
        }
    }

    private void OnEnterAnimationEnd()
    {
        TutorialManager.Instance.StartTutorial(Tutorial.TutorialType.UsePressureGauge);
    }

    void OnEnable()
    {
        // A spin earned earlier is kept, and otherwise one is offered only while the wheel has
        // never been spun. On a first open this gives false || !false, which is true.
        SpinAvailable = SpinAvailable || !AdBoostManager.Instance.HasSpunWheelOnce;
        RefreshUI();
        CacheVideo(true);

        MusicManager.Instance.PlayMusic(MusicTrackType.Wheel);
        if(AdBoostManager.Instance.ExtraMultiplier > 1)
            SoundManager.Instance.PlaySoundType(ClickerSound.wheelSpinCrazy, true, 0.3f);
    }

    private void CacheVideo(bool resetCacher = false)
    {
        Singleton<AdBoostVideoCacher>.Instance.CacheVideo(resetCacher);
    }

    void OnDisable()
    {
        // The main theme comes back only when the wheel track is the one playing, so music started
        // elsewhere is left alone. The null checks cover managers that no longer exist.
        if(MusicManager.Instance != null && MusicManager.Instance.IsCurrentlyPlaying(MusicTrackType.Wheel))
        {
            MusicManager.Instance.PlayMainTheme(true);
        }

        if(SoundManager.Instance != null)
            SoundManager.Instance.StopSound(ClickerSound.wheelSpinCrazy);
    }

    private void OnVideoReady(bool ready)
    {
        if(gameObject.activeInHierarchy)
        {
            RefreshVideoUI();
        }
    }

    private void OnVideoCachingFailed()
    {
        if(gameObject.activeInHierarchy)
        {
            RefreshVideoUI();
            // RefreshVideoUI runs first and its text and loading bar are then overridden. Once
            // caching gives up, the bar is hidden and the message reads offline or no videos.
            if(NetworkState.CurrentState == NetworkState.Status.Offline)
            {
                NoVideoText.SetText("AdBoost_Offline");
            }
            else
            {
                NoVideoText.SetText("AdBoost_NoVideos");
            }
            LoadingBar.SetActive(false);
        }
    }

    private void RefreshUI()
    {
        // Button visibility is set here only without an extra multiplier. With one, RefreshVideoUI
        // itself shows the disabled watch-ad button and hides spin.
        if(AdBoostManager.Instance.ExtraMultiplier <= 1)
        {
            var showSpin = SpinAvailable;
            SpinButton.gameObject.SetActive(showSpin);
            WatchAdButton.gameObject.SetActive(!showSpin);
        }
        RefreshVideoUI();

        PressureGauge.SetWheelType();

        if(UpgradeButtonContainer != null && UpgradeButton != null)
        {
            // The upgrade area shows once the shop screen is unlocked and while the 4x wheel is
            // not owned. When either reference is unassigned, this step is skipped.
            var showShop = TutorialManager.Instance.IsUnlocked(TutorialManager.Unlockable.ShopScreen) && !ClickerGameController.Instance.HasBought4xWheel;
            UpgradeButtonContainer.SetActive(showShop);
        }

    }

    private void RefreshVideoUI()
    {
        if(AdBoostManager.Instance.ExtraMultiplier > 1)
        {
            WatchAdButton.interactable = false;
            NoVideoText.SetText("AdBoost_Drone");
            LoadingBar.SetActive(false);
            SpinButton.gameObject.SetActive(false);
            WatchAdButton.gameObject.SetActive(true);
        }
        else
        {
            bool hasInternet = NetworkState.CurrentState != NetworkState.Status.Offline;
            bool adAvailable = SingletonInstance<AdvertisingManager>.Instance.VideoAvailable;

            // With the remove-ad flag no ad is offered, so the ad is treated as missing. The
            // network state read above is kept.
            if(AdUtils.getIsRemoveAd())
            {
                adAvailable = false;
            }

            WatchAdButton.interactable = adAvailable && hasInternet;

            if(adAvailable && hasInternet)
            {
                ClickerAnalytics.Instance.ReportCTAEvent(true, "Wheel IVI", "IVI", "Premium");

                (WatchAdButton as DCButton).CallToActionEnabled = AdBoostManager.Instance.CurrentMultiplier == 1;
            }
            else
            {
                // Offline hides the loading bar, while online without an ad shows it as a video is
                // awaited.
                if(!hasInternet)
                {
                    NoVideoText.SetText("AdBoost_Offline");
                    LoadingBar.SetActive(false);
                }
                else
                {
                    NoVideoText.SetText("AdBoost_Ads_Unavailable");
                    LoadingBar.SetActive(true);
                }
            }
        }
    }

    public void OnWatchAdClicked()
    {
        Debug.Log("OnWatchAdClicked " + gameObject.name);
        WatchAdText.SetText("Wheel_AwardingSpin");

        if(!AdUtils.getIsRemoveAd())
        {
            ClickerAnalytics.Instance.ReportCTAEvent(false, "Wheel IVI", "IVI", "Premium");

            // Both buttons stay hidden until a later RefreshUI, for example from WatchAdError,
            // shows one again. With the remove-ad flag set, the click only asks for a new video.
            SpinButton.gameObject.SetActive(false);
            WatchAdButton.gameObject.SetActive(false);
            AdUtils.loadRewardVideoAd();
        }
        else
        {
            CacheVideo();
        }
        SoundManager.Instance.StopSound(ClickerSound.wheelBigWin);
    }

    private void OnAdvertisementShown(bool awardUser)
    {
        if(awardUser)
        {
            SpinAvailable = true;
        }
        else
        {
            MessagePopup.ShowErrorMessage("AdBoost_VideoInterruptedText", "AdBoost_VideoInterruptedTitle");
            CacheVideo();
        }

        RefreshUI();
        AdBoostManager.Instance.ShowedAd = false;
    }

    public void OnSpinClicked()
    {
        WatchAdText.text = string.Empty;
        WatchAdText.SetText(string.Empty);

        ClickerGameController.Instance._clickerUIController.BlockInput();
        WatchAdText.canvas.GetComponent<CanvasGroup>().interactable = false;

        SpinButton.gameObject.SetActive(false);
        WatchAdButton.gameObject.SetActive(false);

        // Cleared before the animation, so any refresh during the spin finds no earned spin to
        // offer.
        SpinAvailable = false;

        IsSpinning = true;

        ClickerAnalytics.Instance.RecordWheelSpin();
        // Without a reset, CacheVideo starts preparing the next ad while the wheel turns.
        CacheVideo();

        PressureGauge.StartAnimation();

        StartCoroutine(HackOnAnimationComplete());
        SoundManager.Instance.StopSound(ClickerSound.wheelBigWin);
        SoundManager.Instance.PlaySoundType(ClickerSound.wheelSpin, 0.25f);
    }

    private IEnumerator HackOnAnimationComplete()
    {
        // Timing is fixed rather than taken from the gauge. The multiplier is applied 4.5 s after
        // the start, and 2 s later the canvas becomes interactable, IsSpinning is cleared and the
        // input blocked in OnSpinClicked is released, 6.5 s in all.
        yield return new WaitForSeconds(4.5f);

        OnAnimationComplete();

        yield return new WaitForSeconds(2);
        WatchAdText.canvas.GetComponent<CanvasGroup>().interactable = true;
        IsSpinning = false;

        ClickerGameController.Instance._clickerUIController.UnblockInput();
    }

    public void OnAnimationComplete()
    {
        // With no chosen zone, no multiplier is set, but the UI is still refreshed. WheelSpun
        // listeners get the value before SetMultiplier stores it.
        if(PressureGauge.ChosenZone != null)
        {
            var multiplier = PressureGauge.ChosenZone.Multiplier;

            if(AdBoostManager.Instance.WheelSpun != null)
                AdBoostManager.Instance.WheelSpun(multiplier);

            AdBoostManager.Instance.SetMultiplier(multiplier);
        }

        RefreshUI();
    }

    public void OnUpgradeClicked()
    {
        // With the remove-ad flag set, the button does nothing. ForceGoToBoost is set before the
        // store opens.
        if(!AdUtils.getIsRemoveAd())
        {
            AdBoostManager.Instance.ForceGoToBoost = true;
            ClickerGameController.Instance._clickerUIController.OpenBoostsStore();
        }
    }

    public void OnCloseClicked()
    {
        // The popup key is this GameObject's name, so the object must be named as its popup was
        // registered.
        Popup wheelPopup = SingletonInstance<PopupManager>.Instance.Get(gameObject.name);
        if(wheelPopup != null)
        {
            wheelPopup.ClosePopup();
        }
    }

    public void WatchAdSuccesss(string success)
    {
        // Starts the gauge and the same 6.5 s coroutine as OnSpinClicked, but without blocking
        // input, clearing SpinAvailable or hiding the buttons. The string argument is not read.
        IsSpinning = true;
        ClickerAnalytics.Instance.RecordWheelSpin();
        PressureGauge.StartAnimation();
        StartCoroutine(HackOnAnimationComplete());
    }
    public void WatchAdError(string error)
    {
        // RefreshUI shows the spin or watch-ad button again after OnWatchAdClicked hid both, and
        // CacheVideo asks for another video.
        RefreshUI();
        CacheVideo();
    }

    public void welcomeadsuccess(string success)
    {
        Debug.Log("Success Ads");
        // Needs welcomeBack assigned, and the string argument is not read.
        welcomeBack.VideoWatched(true);
    }
}
