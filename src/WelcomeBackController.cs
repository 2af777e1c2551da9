/*
 * Credits offline earnings when the player returns and may open a popup that offers a rewarded
 * video to double them. Show always adds the earnings first, then opens the popup only if the
 * offline time, the amount, the tutorial state and the ad-boost flag all pass. Choosing to double
 * closes the popup; ShowVideo then runs on the exit animation, detaches OnExitAnimationStart and
 * loads the ad. VideoWatched credits the amount a second time, sets the cooldown, reopens the
 * popup and reattaches that handler. A coroutine waits for an ad video to become available, and
 * the popup's exit animation stops it.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

[RequireComponent(typeof(Popup))]
public class WelcomeBackController : MonoBehaviour
{
	/// <summary>
	/// The popup is skipped when the player was offline for under 180 seconds or earned under 10
	/// cash.
	/// </summary>
	private static int						WELCOME_BACK_TIMEOUT	= 180; // In seconds
	private static int						WELCOME_BACK_MIN_CASH	= 10;
	
	#region Unity Vars
	public Button							ContinueButton;
	public Text								offlineTimeLabel;
	public Text								earnedAmountLabel;
	public DCButton							DoubleUpButton;
	#endregion
	
	private double							AmountEarned;
	private double							TotalSeconds;
	private bool							DoingVideo				= false;
	
	private System.Action<bool>				VideoAvailable;

	private	bool							FromSkip;
	
	private IEnumerator						WaitForVideo() {
		// Waits until the advertising manager reports a video, then checks whether the
		// welcome-back cooldown has passed.
		yield return new WaitUntil(() => SingletonInstance<AdvertisingManager>.Instance.VideoAvailable);
		
		{
			ClickerGameController gameControl = ClickerGameController.Instance;
			
			if (DateTime.Now >= gameControl.WelcomeBackVideoNextAvailable) {
				ClickerAnalytics.Instance.ReportCTAEvent(true, "Double IVI", "IVI", "Premium");
			}
			
			if (VideoAvailable != null) {
				VideoAvailable(DateTime.Now >= gameControl.WelcomeBackVideoNextAvailable);
			}
			
			// Stop flag
			coroutineRunning = false;			
		}
	}

	/// <summary>
	/// Hooks the popup's animation events once; StopCoroutineIfRunning is attached to the exit
	/// start together with OnExitAnimationStart.
	/// </summary>
	void Awake()
	{
		Popup popup = GetComponent<Popup>();
		popup.OnEnterAnimationEnd += OnEnterAnimationEnd;
		popup.OnExitAnimationStart += OnExitAnimationStart;
		popup.OnExitAnimationStart += StopCoroutineIfRunning;
		popup.OnExitAnimationEnd += OnExitAnimationEnd;
	}
	
	private bool coroutineRunning = false;
	void StopCoroutineIfRunning()
	{
		if (coroutineRunning)
		{
			// Stopping by name works because Show starts this coroutine by the same string name.
			StopCoroutine("WaitForVideo");
			coroutineRunning = false;
		}
	}
	
	void OnEnterAnimationEnd()
	{
		ContinueButton.gameObject.SetActive(true);
	}
	
	void OnExitAnimationStart()
	{
		ContinueButton.gameObject.SetActive(false);
		DoingVideo = false;

		TutorialManager.Instance.WelcomeBack = false;

		// If they missed showing the video stuff then pass false
		if (VideoAvailable != null && FromSkip == false)
		{
			VideoAvailable -= SetVideoButtonActive;
		}
	}
	
	private bool videoSelected = false;
	void OnExitAnimationEnd()
	{
		// WelcomeBackShown is set only when the player closed the popup without picking the video.
		if (videoSelected == false)
		{
			TutorialManager.Instance.WelcomeBackShown = true;
		}
	}

	public void Show()
	{
		ClickerGameController gameControl = ClickerGameController.Instance;
	
		double timeSinceLastSave = gameControl.SecondsSinceLastSave();
		double amountEarnedSinceLastSave = gameControl.EarningsSinceLastSave(true);
		// Earnings are credited before any check, so they are added even when the popup is not
		// shown.
		gameControl.AddCash(amountEarnedSinceLastSave, true);
	
		if (DoingVideo)
		{
			return;
		}
		
		TutorialManager tutorialManager = TutorialManager.Instance;
		// Each condition here suppresses the popup, and the ad-boost flag is cleared whichever
		// condition caused the skip.
		if (timeSinceLastSave < WELCOME_BACK_TIMEOUT || amountEarnedSinceLastSave < WELCOME_BACK_MIN_CASH || AdBoostManager.Instance.ShowedAd || tutorialManager.CurrentTutorial != null || !tutorialManager.IsComplete(Tutorial.TutorialType.CauseDoomsday) || !tutorialManager.IsComplete(Tutorial.TutorialType.DoomsdayIntro))
		{
			// Only ignore it the first time
			AdBoostManager.Instance.ShowedAd = false;
			return;
		}
		
		TutorialManager.Instance.WelcomeBack = true;
		
		// The double-up offer needs both the cooldown to have passed and a video to be ready.
		bool videoAvailable = DateTime.Now >= gameControl.WelcomeBackVideoNextAvailable && SingletonInstance<AdvertisingManager>.Instance.VideoAvailable;

		Show(timeSinceLastSave, amountEarnedSinceLastSave, videoAvailable, false);
	}

	/// <summary>
	/// Stores the amount and duration so that VideoWatched can credit the same amount again;
	/// fromSkip controls whether the exit animation removes SetVideoButtonActive from
	/// VideoAvailable.
	/// </summary>
	public void Show(double totalSeconds, double amountEarned, bool allowDouble, bool fromSkip)
	{
		AmountEarned = amountEarned;
		TotalSeconds = totalSeconds;
		FromSkip = fromSkip;
		
		string experienceDescription = LocalizationManager.Instance.GetLocalizedText("Welcome_Back_Description", "You were offline for {0} and earned");
		offlineTimeLabel.SetText(string.Format(experienceDescription, ClickerHelpers.DoubleToTimeLongVersion((float)totalSeconds)));

		earnedAmountLabel.text = ClickerHelpers.PrettyPrintDouble(amountEarned, 2, false);
		
		// Animate popup in
		Popup popup = GetComponent<Popup>();
		popup.OpenPopup();
		

		OddballManager.Instance.StartCoroutine(OddballManager.Instance.UpdateUserState());
		
		SoundManager.Instance.PlaySoundType(ClickerSound.nufPopup, 0.35f, false, false);
	  
		// Enable video reward
		if (AdUtils.getIsRemoveAd() == false)
		{
			Debug.Log("VideoButton On");
			SetVideoButtonActive(allowDouble);
			if( allowDouble )
			{
				Debug.Log("allowDouble = false");
				ClickerAnalytics.Instance.ReportCTAEvent(true, "Double IVI", "IVI", "Premium");
			}
		}
		else
		{
			Debug.Log("VideoButton Off");
			SetVideoButtonActive(false);
		}

		// Started by string name so that StopCoroutineIfRunning can stop it.
		StartCoroutine("WaitForVideo");
		coroutineRunning = true;	
	}
	
	/// <summary>
	/// Runs from the exit-animation-end event and unsubscribes itself straight away, so it runs
	/// once per click.
	/// </summary>
	void ShowVideo()
	{
		ClickerAnalytics.Instance.ReportCTAEvent(false, "Double IVI", "IVI", "Premium");
		
		Popup popup = GetComponent<Popup>();
		popup.OnExitAnimationEnd -= ShowVideo;

		if (AdUtils.getIsRemoveAd() == false)
		{
			if (popup.OnExitAnimationStart != null)
			{
				// Detached so that closing for the video does not clear the tutorial flag;
				// VideoWatched attaches it again.
				popup.OnExitAnimationStart -= OnExitAnimationStart;
			}
			
			ContinueButton.gameObject.SetActive(false);
			popup.ClosePopup();
			
			DoingVideo = true;
			
			Debug.Log("ShowVideo loadRewardVideoAdWelcome");
			AdUtils.loadRewardVideoAdWelcome();
		}
		else
		{
			SetVideoButtonActive(false);
			if( ClickerHelpers.ShowErrorIfOffine() == false)
			{
				MessagePopup.ShowErrorMessage("AdBoost_VideoInterruptedText", "AdBoost_VideoInterruptedTitle");
			}
		}
	}

	void WatchVideoClicked()
	{
		// Marks the choice so that OnExitAnimationEnd does not set WelcomeBackShown, then defers
		// the video until the close animation finishes.
		videoSelected = true;
		Popup popup = GetComponent<Popup>();
		popup.OnExitAnimationEnd += ShowVideo;
        popup.ClosePopup();
	}

	/// <summary>
	/// Clears the video choice, and in both outcomes attaches OnExitAnimationStart again at the
	/// end.
	/// </summary>
	public void VideoWatched(bool reward)
	{
		videoSelected = false;
		SetVideoButtonActive(false);
		if(reward)
		{
			Debug.Log("VideoWatched true");
			ClickerGameController gameControl = ClickerGameController.Instance;
			// Credits the stored amount a second time: with 500 earned, Show added 500, this adds
			// another 500, and the label shows 1000.
			gameControl.AddCash(AmountEarned, true);
			// The next video is available WelcomeBackVideoCooldown seconds from now.
			gameControl.WelcomeBackVideoNextAvailable = DateTime.Now.AddSeconds(SettingsManager.Instance.WelcomeBackVideoCooldown);
			TutorialManager.Instance.WelcomeBack = true;
			
			string experienceDescription = LocalizationManager.Instance.GetLocalizedText("Double_Up_Monkey", "Oops! Looks like my math was wrong. You actually earned");
			offlineTimeLabel.SetText(experienceDescription);
			
			earnedAmountLabel.text = ClickerHelpers.PrettyPrintDouble(AmountEarned * 2, 2, false);
			
			// Animate popup in
			Popup popup = GetComponent<Popup>();
			popup.OpenPopup();

			OddballManager.Instance.StartCoroutine(OddballManager.Instance.UpdateUserState());
			
			SoundManager.Instance.PlaySoundType(ClickerSound.nufPopup, 0.35f, false, false);
			
			gameControl.SaveData(false);
		}
		else
		{
			Debug.Log("VideoWatched false");
			DoingVideo = false;
			TutorialManager.Instance.WelcomeBack = false;
			MessagePopup.ShowErrorMessage("AdBoost_VideoInterruptedText", "AdBoost_VideoInterruptedTitle");
		}

		GetComponent<Popup>().OnExitAnimationStart += OnExitAnimationStart;
	}

	void SetVideoButtonActive(bool active)
	{
		// Toggles the button's parent object and all of the button's interaction flags together.
		DoubleUpButton.gameObject.transform.parent.gameObject.SetActive(active);
		DoubleUpButton.CallToActionEnabled = active;
		DoubleUpButton.enabled = active;
		DoubleUpButton.interactable = active;
	}

	#region Event Handlers
	public void OnDoubleUpClicked()
	{
		Debug.Log("OnDoubleUpClicked " + gameObject.name);
		WatchVideoClicked();
	}
	#endregion
	
	/// <summary>
	/// Any callback to this method counts as a rewarded watch; the string argument is not read.
	/// </summary>
	public void WelcomeAdsSuccess(string succ)
	{
		VideoWatched(true);
	}
}
