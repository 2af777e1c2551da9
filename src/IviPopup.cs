/*
 * Runs the popup offered by the video-ad drone. ShowIviPopup fills in the multiplier and duration
 * text and opens the popup. WatchVideoClick blocks input and requests a rewarded video; the ad
 * callbacks send success to OnVideoWatched(true), and errors to an offline message followed by
 * OnLaterPressed. Each outcome closes the popup, sets the next drone time from the cooldown, and
 * tells the IVIPresent registered through SetIviPresent to die or leave before releasing it. A
 * watched video applies the boosted multiplier for the set number of seconds; a declined or
 * interrupted video saves game data instead.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using MelriLor.Core;

public class IviPopup : SingletonInstance<IviPopup>
{
    public Popup Popup;
    public GameObject DroneCharacter;
    public Text DroneText;
    public GameObject Buttons;
    public GameObject Activate;

    private IVIPresent m_present;

    /// <summary>
    /// Drone multiplier plus any perk bonus; e.g. a base of 3 with a bonus of 2 is shown and
    /// applied as 5.
    /// </summary>
    private int ExtraMultiplier
    {
        get
        {
            return FairieManager.Instance.IVIDroneMultiplierValue + OddballManager.Instance.PerksManager.GetDroneMultiplierBonus();
        }
    }

    private int Seconds
    {
        get { return FairieManager.Instance.IVIDroneMultiplierDuration; }
    }

    void Start()
    {
        Debug.Log("IviPopup Start");
        // Hides the drone character while the shared message popup is on screen and shows it again
        // once that popup has exited.
        SingletonInstance<MessagePopup>.Instance.Popup.OnEnterAnimationStart += OnEnterAnimationStart;
        SingletonInstance<MessagePopup>.Instance.Popup.OnExitAnimationEnd += OnExitAnimationEnd;
    }

    private void OnEnterAnimationStart()
    {
        Debug.Log("IviPopup OnEnterAnimationStart");
        DroneCharacter.SetActive(false);
    }

    private void OnExitAnimationEnd()
    {
        Debug.Log("IviPopup OnExitAnimationEnd");
        DroneCharacter.SetActive(true);
    }

    public void OnVideoWatched(bool awardUser)
    {
        Debug.Log("IviPopup OnVideoWatched");
        Log.Debug("watched" + awardUser.ToString());
        if (FairieManager.Instance.IviDroneDestroyed != null)
        {
            FairieManager.Instance.IviDroneDestroyed(); //stopping Ivi drone from coming back if we crash on it
        }
        Popup.ClosePopup();
        ClickerGameController.Instance._clickerUIController.UnblockInput();
        if (m_present != null)
        {
            // The flag tells the present whether to show the supercharger text, which happens only
            // when the user is rewarded.
            m_present.ShowSuperchargerText = awardUser;
            m_present.SetState(IVIState.Kill);
            m_present = null;
        }

        ClickerGameController ctrl = ClickerGameController.Instance;
        // The cooldown starts from now whether or not the video was completed.
        ctrl.IVIDroneNextSeen = System.DateTime.Now.AddSeconds(FairieManager.Instance.IVIDroneCooldownSeconds);
        if (awardUser)
        {
            AdBoostManager.Instance.SetExtraMultiplier(ExtraMultiplier, Seconds);
        }
        else
        {
            // The unrewarded path counts a saveable action and saves right away.
            ctrl.SaveableActions++;
            ctrl.SaveData(false);
            MessagePopup.ShowErrorMessage("AdBoost_VideoInterruptedText", "AdBoost_VideoInterruptedTitle");
        }
    }

    public void SetIviPresent(IVIPresent present)
    {
        Debug.Log("IviPopup SetIviPresent");
        m_present = present;
    }

    public void ShowIviPopup()
    {
        Debug.Log("IviPopup ShowIviPopup");

        if (DroneText != null)
        {
            string devMessage = string.Format(LocalizationManager.Instance.GetLocalizedText("Video_Drone_Text", "Human! I will boost your Supercharger to <color=#ffdd16>{0}x</color> for <color=#ffdd16>{1}s</color> by watching my video! "), ExtraMultiplier, Seconds);
            DroneText.SetText(devMessage);
        }

        if (Buttons != null)
        {
            Buttons.SetActive(true);
        }

        if (Activate != null)
        {
            Activate.SetActive(false);
        }

        Popup.OpenPopup();

        SoundManager.Instance.PlaySoundType(ClickerSound.dronePopup, 0.2f, false, false);
    }

    public void WatchVideoClick()
    {
        Debug.Log("IviPopup WatchVideoClick");
        if (AdUtils.getIsRemoveAd())
        {
            // With ads removed the click does nothing and the popup stays open.
            return; //block if ads removed
        }

        if (m_present != null)
        {
            Debug.Log("IviPopup OnVideoWatchStart");
            m_present.OnVideoWatchStart();
        }

        ClickerAnalytics.Instance.ReportCTAEvent(false, "Drone IVI", "IVI", "Premium");
        // Input stays blocked until OnVideoWatched or the error path runs.
        ClickerGameController.Instance._clickerUIController.BlockInput();
        if (Buttons != null)
        {
            Buttons.SetActive(false);
        }

        if (Activate != null)
        {
            Activate.SetActive(true);
        }

        // The result arrives later through VideoAdsIviSuccess or VideoAdsIviError.
        AdUtils.loadRewardVideoAdIvi();
    }

    public void OnLaterPressed()
    {
        Debug.Log("IviPopup OnLaterPressed");
        if (m_present != null)
        {
            // Leaving, rather than Kill, sends the drone away with no reward.
            m_present.SetState(IVIState.Leaving);
            m_present = null;
        }
        Popup.ClosePopup();
        m_present = null;

        // don't do the super charger effect, but do reset the timer.
        ClickerGameController ctrl = ClickerGameController.Instance;
        ctrl.IVIDroneNextSeen = System.DateTime.Now.AddSeconds(FairieManager.Instance.IVIDroneCooldownSeconds);
        ctrl.SaveableActions++;
        ctrl.SaveData(false);
    }

    public void VideoAdsIviSuccess(string succ)
    {
        OnVideoWatched(true);
    }

    public void VideoAdsIviError(string error)
    {
        MessagePopup.ShowOfflineMessage();
        Debug.LogError("Not Ads");
        // The error path acts like a decline: it closes the popup, restarts the cooldown and
        // saves, and then unblocks the input that WatchVideoClick blocked.
        OnLaterPressed();
        ClickerGameController.Instance._clickerUIController.UnblockInput();
    }
}
