using MelriLor.Core;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Drives the doomsday popup: first press opens the red button cover, second press triggers the
/// apocalypse and the reset, then the share panel is shown.
/// </summary>
public class DoomsdayScreenController : MonoBehaviour
{

	/// <summary>
	/// Press flow is RedButtonClosed, then RedButtonOpen, then Apocalypse, and back to
	/// RedButtonClosed when the sequence completes or the server refreshes.
	/// </summary>
	public enum State
	{
		RedButtonClosed,
		RedButtonOpen,
		Apocalypse,
	}

	[Header("Tutorial Nodes")]
	[Tooltip("Nodes to toggle on when the tutorial is available")]
	public GameObject[] TutorialNodes;

	[Tooltip("Nodes to toggle off when the tutorial is available")]
	public GameObject[] NonTutorialNodes;

	[Tooltip("Nodes to toggle on when the tutorial is available")]
	public GameObject[] TutorialBackgroundNodes;

	[Tooltip("Nodes to toggle off when the tutorial is available")]
	public GameObject[] NonTutorialBackgroundNodes;


	public ApocalypseCharacters ApocalypseCharacterController;


	/// <summary>
	/// True while a doomsday tutorial is running; that run plays the tutorial apocalypse and skips
	/// the real reset, analytics and share panel.
	/// </summary>
	public bool NUFEvent { get; private set; }

	private State CurrentState { get; set; }

	private GameObject CurrentDoomsdayTemplate { get; set; }


	/// <summary>
	/// -1 means no debug doomsday is queued; any other value indexes ApocalypseTemplates.
	/// </summary>
	private int m_debugDoomsday = -1;
	private int DebugQueudDoomsday { get { return m_debugDoomsday; } set { m_debugDoomsday = value; } }

	[Header("Apocalypse Effect")]
	[Tooltip("Where the apocalypses will be parented to")]
	public Transform ApocalypseLocator;

	[Header("Text")]
	public Text MutationHeader;
	public Text MutationBonus;
	public Text ApocalypseWarning;
	public Text DetonationGain;
	public Text DetonationGainAttaboy;

	[Header("Other")]
	public Popup Popup;
	public CanvasGroup InputShield;

	public Animator Animator;

	public SocialSharePanel SharePanel;
	public bool ChineseNewYearDoomsDayAlwaysOn = false;
	private void Awake()
	{
		NUFEvent = false;

		// Doomsday Listeners
		Popup.OnEnterAnimationStart	+= OnEnterAnimationStart;
		Popup.OnEnterAnimationEnd += OnEnterAnimationEnd;
		Popup.OnReopenAnimationEnd += OnReopenAnimationEnd;
		Popup.OnExitAnimationStart += OnExitAnimationStart;
		Popup.OnExitAnimationEnd	+= OnExitAnimationEnd;
		ClickerGameController.RefreshGameStateFromServerEvent += OnRefreshGameStateFromServer;

		// Tutorial Listeners
		TutorialManager tutorialManager = TutorialManager.Instance;
		tutorialManager.OnTutorialStarted += OnTutorialStarted;
		tutorialManager.OnTutorialWaiting += OnTutorialWaiting;
		tutorialManager.OnTutorialEnded += OnTutorialEnded;

		// If the tutorial was already in-progress when we restarted
		if (tutorialManager.CurrentTutorial != null && tutorialManager.IsInProgress( Tutorial.TutorialType.CauseDoomsday ) )
		{
			NUFEvent = true;
		}
	}

	void Start()
	{
		// Listen for localised deleayed callbacks... we could just do this instantaneously if we're already loaded of course
		LocalizationManager.Instance.onLocalizationLoaded += RefreshData;
	}

	void OnDestroy()
	{
		LocalizationManager.Instance.onLocalizationLoaded -= RefreshData;
	}

	private void OnEnable()
	{
		// Reset state
		CurrentState = State.RedButtonClosed;

		// Once the intro is complete the tutorial characters are cleared, even if an earlier
		// tutorial run left NUFEvent set.
		if(TutorialManager.Instance.IsComplete(Tutorial.TutorialType.DoomsdayIntro))
		{
			NUFEvent = false;
			ApocalypseCharacterController.NukeAllCharacters();
		}
		
		if (!NUFEvent)
		{
			MusicManager.Instance.PlayMusic(MusicTrackType.Button, true, false);
		}
		else
		{
			ApocalypseCharacterController.SpawnCharacters();
		}

		SharePanel.gameObject.SetActive(false);
		// Animator parameters are stored in the animator--need to reset on new open
		if (Animator != null)
		{
			Animator.ResetTrigger("apocalypse_complete");
			Animator.ResetTrigger("press_02");
			Animator.SetBool("nuf_event", NUFEvent);
			Animator.SetBool("show_share", false);
		}

		// Paired with the unsubscribe in OnDisable so purchases only refresh the text while the
		// popup is open.
		InvestorManager.PurchaseMade += OnPurchaseMade;
	}

	private void OnDisable()
	{
		// Reset the alarm sound if the popup gets closed mid-apocalpyse
		if (SoundManager.Instance != null)
		{
			SoundManager.Instance.StopSound(ClickerSound.alarm);
		}

		// If we're exiting the popup and a doomsday happen...don't play the main theme 
		if (!NUFEvent && ClickerGameController.Instance.State != ClickerGameController.GameState.Wheel && 
			(ClickerGameController.Instance.State != ClickerGameController.GameState.Doomsday ) )
		{
			MusicManager.Instance.PlayMainTheme(true, false);
		}

		InvestorManager.PurchaseMade -= OnPurchaseMade;
	}

	void Update()
	{
		// Refresh the gain amount if we have to
		if (DetonationGain != null)
		{
			InvestorManager investorManager = InvestorManager.Instance;
			if (investorManager != null)
			{
				// Rewritten every frame because the gain changes as gold is earned while the popup
				// is open.
				DetonationGain.text = ClickerHelpers.PrettyPrintDoubleStripZeroes(investorManager.InvestorsGainedOnRestart);
			}
		}

		// **INTERNAL ONLY**
		DebugTestSocialShares();
	}

	void OnEnterAnimationStart()
	{
		TutorialManager tutorialManager = TutorialManager.Instance;
		// Either doomsday tutorial shows the tutorial nodes, but only CauseDoomsday swaps in the
		// tutorial background below.
		bool isTutorialInProgress = tutorialManager.IsInProgress(Tutorial.TutorialType.CauseDoomsday) || tutorialManager.IsInProgress(Tutorial.TutorialType.DoomsdayIntro);

		// Enable / Disable Nodes
		for (int i = 0; i < TutorialNodes.Length; ++i)
		{
			TutorialNodes[i].SetActive(isTutorialInProgress);
		}

		for (int i = 0; i < NonTutorialNodes.Length; ++i)
		{
			NonTutorialNodes[i].SetActive(!isTutorialInProgress);
		}

		// Swap background only the very very first time
		bool isCauseDoomsday = tutorialManager.IsInProgress(Tutorial.TutorialType.CauseDoomsday);
		for (int i = 0; i < TutorialBackgroundNodes.Length; ++i)
		{
			TutorialBackgroundNodes[i].SetActive(isCauseDoomsday);
		}

		for (int i = 0; i < NonTutorialBackgroundNodes.Length; ++i)
		{
			NonTutorialBackgroundNodes[i].SetActive(!isCauseDoomsday);
		}

		// Correct the screenmask if we've set the Nodes to active above
		if (isTutorialInProgress)
		{
			// The tutorial nodes need the screen mask off from the start of the enter animation,
			// not only at its end.
			ClickerGameController.Instance._clickerUIController.ScreenMask.SetActive(false);
		}

		RefreshData();
	}

	void OnEnterAnimationEnd()
	{
		// Move to the next tutorial if we've seen the last one
		var tutorialManager = TutorialManager.Instance;
		if (tutorialManager.IsComplete(Tutorial.TutorialType.UnlockDoomsday))
		{
			tutorialManager.StartTutorial(Tutorial.TutorialType.UseDoomsday);
		}

		ClickerGameController.Instance._clickerUIController.ScreenMask.SetActive(false);
	}

	void OnReopenAnimationEnd()
	{
		// Reopening with the cover still open closes it and stops the alarm that is still looping.
		if (CurrentState == State.RedButtonOpen)
		{
			CurrentState = State.RedButtonClosed;
			Animator.SetTrigger("reset_screen");
			SoundManager.Instance.StopSound(ClickerSound.alarm);
		}
	}

	void OnExitAnimationStart()
	{
		ClickerGameController.Instance._clickerUIController.ScreenMask.SetActive(true);

		// Select a new apocalypse on exit to prep for the next
		var apocalypseManager = ApocalypseDataManager.Instance;
		// The next apocalypse is picked here, and CloseSharePanel picks one as well, so a normal
		// run with the share panel can advance twice.
		apocalypseManager.OnApocalypseComplete();
	}

	void OnExitAnimationEnd()
	{
		SharePanel.Populate(null);
	}

	private void OnPurchaseMade()
	{
		RefreshData();
	}

	private void RefreshData()
	{
		LocalizationManager localization = LocalizationManager.Instance;
		InvestorManager investorManager = InvestorManager.Instance;

		string mutantHeader = localization.GetLocalizedText("Shares_Current_Shares", "Current Mutants: {0}");
		string currentMutants = ClickerHelpers.PrettyPrintDoubleStripZeroes(investorManager.CurrentInvestorTotal, 0, true);
		MutationHeader.text = string.Format(mutantHeader, currentMutants);

		string bonusPerFormatted = localization.GetLocalizedText("Shares_Bonus_Per_Share", "Bonus Per Mutant: <color=white>+{0}%</color>");
		MutationBonus.text = string.Format(bonusPerFormatted, investorManager.Bonus);

		DetonationGain.text = ClickerHelpers.PrettyPrintDoubleStripZeroes(investorManager.InvestorsGainedOnRestart);

		// The full warning shows only when the gain is at least a quarter of the current total,
		// e.g. 250 gained against 1000 held; 249 shows the wait advice.
		if ( investorManager.InvestorsGainedOnRestart >= investorManager.CurrentInvestorTotal / 4d )
		{
			string apocalypseWarningFormatted = LocalizationManager.Instance.GetLocalizedText("Dialog_Sell_Shares_Confirm_Description", "You're about up your mutant quotient by <color=#aeff00>{0}</color>, and profits by <color=#aeff00>{1}</color>. This will blow everything up, but it's worth it!");
			string mutantGain = ClickerHelpers.PrettyPrintDouble(investorManager.InvestorsGainedOnRestart);
			string investorRestartPercent = ClickerHelpers.PrettyPrintDouble(investorManager.InvestorRestartPercent) + " %";
			ApocalypseWarning.text = string.Format(apocalypseWarningFormatted, mutantGain, investorRestartPercent);
		}
		else
		{
			string zeroGainFormatted = LocalizationManager.Instance.GetLocalizedText("Dialog_25_Percent_Min_Shares_Description", "I suggest we wait until we have 25% of your current Mutants in Humans. Do it anyway?");
			ApocalypseWarning.text = zeroGainFormatted;
		}
	}

	// TUTORIALS
	void OnTutorialStarted( Tutorial tutorial ) 
	{
		if (tutorial.Type == Tutorial.TutorialType.CauseDoomsday ||
			tutorial.Type == Tutorial.TutorialType.DoomsdayIntro)
		{
			NUFEvent = true;
		}
	}

	void OnTutorialWaiting( Tutorial tutorial ) 
	{
		if (tutorial.Type == Tutorial.TutorialType.CauseDoomsday)
		{
			// Forcing the closed state means the call below always takes the first-press branch
			// and opens the cover for the tutorial.
			CurrentState = State.RedButtonClosed;
			OnRedButtonClicked();
		}
	}

	void OnTutorialEnded( Tutorial tutorial ) 
	{
		if (tutorial.Type == Tutorial.TutorialType.DoomsdayIntro)
		{
			// The popup maybe still be open if we're misfiring
			Popup.ClosePopup();
			NUFEvent = false;
		}
	}

	void OnRefreshGameStateFromServer()
	{
		// Ensure we stop the human sound if it's still playing
		if (CurrentDoomsdayTemplate != null)
		{
			AnimSoundEvent soundEvent = CurrentDoomsdayTemplate.GetComponentInChildren<AnimSoundEvent>(true);
			if( soundEvent != null )
			{
				SoundManager.Instance.StopSound(soundEvent.Sound);
			}
		}

		// Tidy up any apocalypses that are currently running
		if( ApocalypseLocator.childCount > 0 )
		{
			GameObject child = ApocalypseLocator.GetChild(0).gameObject;
			Destroy(child);
		}

		Animator.Play("investors_setup");
		CurrentState = State.RedButtonClosed;
		ClickerGameController.Instance._clickerUIController.ScreenMask.SetActive(false);
		ClickerGameController.Instance._clickerUIController.UnblockInput();

		// Undoes the BlockInput and interactable=false set by the second press, in case the
		// animation never reaches its unblock state.
		ClickerGameController.Instance.GetComponent<CanvasGroup>().interactable = true;

		// Tidy up if we got a refresh while we were doing an NUF event
		Popup.ClosePopup();
		NUFEvent = false;
	}

	//CALLED FROM ANIM BUTTON (red button, when is sleeps)
	public void OnRedButtonClicked()
	{
		// Presses are ignored while the share panel is up, so the button cannot start another run
		// from behind it.
		if (this.SharePanel.gameObject.activeInHierarchy)
		{
			return; //do ntohtin
		}
		if (CurrentState == State.RedButtonClosed)
		{
			Animator.SetTrigger("press_01");		
			CurrentState = State.RedButtonOpen;

			// Proximity alarm sounds
			SoundManager.Instance.PlaySoundType(ClickerSound.alarm, true, 0.3f);
			SoundManager.Instance.PlaySoundType(ClickerSound.redButtonCoverOpen, 0.35f);

			InvestorManager investorManager = InvestorManager.Instance;
			// The same 25% threshold as in RefreshData; below it the NotEnoughHumans tutorial
			// opens, but the press still goes ahead.
			if (investorManager.InvestorsGainedOnRestart < investorManager.CurrentInvestorTotal / 4d)
			{
				TutorialManager.Instance.StartTutorial(Tutorial.TutorialType.NotEnoughHumans);
			}
		}
		else if( CurrentState == State.RedButtonOpen )
		{
			Animator.SetTrigger("press_02");
			CurrentState = State.Apocalypse;

			ClickerGameController.Instance._clickerUIController.BlockInput();
			ClickerGameController.Instance.GetComponent<CanvasGroup>().interactable = false;

			// The real reset and analytics run only outside the tutorial; the gain text is copied
			// first because the reset changes the gain that Update shows.
			if (!NUFEvent)
			{
				DetonationGainAttaboy.text = DetonationGain.text;
				ClickerGameController.Instance.SharesSold();
				ClickerAnalytics.Instance.ReportShareClaim();
			}

			// Grab the template
			ApocalypseDataManager.ApocalypseData apocalypse;
			if (NUFEvent)
			{
				apocalypse = ApocalypseDataManager.Instance.GetNUFApocalypse();
				CurrentDoomsdayTemplate = apocalypse.LoadedTemplate;
			}
			else
			{
				apocalypse = ChooseDoomsdayTemplate();
				// A template that has not been preloaded is loaded synchronously here, because it
				// is instantiated later in the sequence.
				if( apocalypse.LoadedTemplate == null )
				{
					Log.Warning("Doomsday not Loaded... Loading Now");
					apocalypse.Load();
				}
				CurrentDoomsdayTemplate = apocalypse.LoadedTemplate;
				SharePanel.Populate(apocalypse);
			}

			AnimSoundEvent soundEvent = CurrentDoomsdayTemplate.GetComponentInChildren<AnimSoundEvent>(true);
			if (soundEvent != null)
			{
				AudioClip clip = SoundManager.Instance.GetSoundClip(soundEvent.Sound);
				if (clip != null)
				{
					SoundManager.Instance.PlaySound(clip, 0.3f);

					// NUF events trigger apocalypses out of order, this means that we want to manually create the post click music track OUTSIDE of the regular control flow
					if (!NUFEvent)
					{
						// since we can't schedule audio in unity 5.0, let's do a simple coroutine
						StartCoroutine(PlayWhyDidYouMusicAfterDoomsday( clip.length - 0.1f ));
					}
				}
			}

			MusicManager.Instance.StopMusic(true);
			SoundManager.Instance.StopSound(ClickerSound.alarm);
			SoundManager.Instance.PlaySoundType(ClickerSound.redButton, 0.35f);
			SoundManager.Instance.PlaySoundType(ClickerSound.siren, 0.28f);
		}

	}

	//CALLED FROM ANIM BUTTON (red button, when is awake and ready to be slept)
	public void OnRedButtonClosed()
	{
		if (this.SharePanel.gameObject.activeInHierarchy)
		{
			return; //do absolutely nothing
		}
		// During the tutorial the open cover cannot be closed, so the tutorial cannot be left half
		// done.
		if (!NUFEvent && CurrentState == State.RedButtonOpen)
		{
			CurrentState = State.RedButtonClosed;
			Animator.SetTrigger("reset_screen");
			SoundManager.Instance.StopSound(ClickerSound.alarm);
		}
	}

	ApocalypseDataManager.ApocalypseData ChooseDoomsdayTemplate()
	{
		ApocalypseDataManager.ApocalypseData apocalypse = ApocalypseDataManager.Instance.GetNextApocalypse();
		return apocalypse;
	}

	// Called by the Doomsday-anim Trigger
	public void OnDoomsdayApocalypseStart()
	{
		// CurrentDoomsdayTemplate must have been set by the second press before the animation
		// calls this.
		GameObject child = GameObject.Instantiate(CurrentDoomsdayTemplate);
		child.transform.SetParent(ApocalypseLocator, false);

		ApocalypseEffect doomsday = child.GetComponent<ApocalypseEffect>();
		doomsday.Controller = this;
	}

	/// <summary>
	/// CALLED FROM ANIM
	/// </summary>
	public void SwapEnvironments()
	{
		// Only the tutorial run swaps from the tutorial background to the normal one partway
		// through the animation.
		if (NUFEvent)
		{
			for (int i = 0; i < TutorialBackgroundNodes.Length; ++i)
			{
				TutorialBackgroundNodes[i].SetActive(false);
			}
			for (int i = 0; i < NonTutorialBackgroundNodes.Length; ++i)
			{
				NonTutorialBackgroundNodes[i].SetActive(true);
			}

			ApocalypseCharacterController.NukeAllCharacters();

			RefreshData();
		}
	}

	/// <summary>
	/// Called when doomsday animation completes
	/// </summary>
	public void OnDoomsdayAnimationComplete()
	{
		Animator.SetTrigger("apocalypse_complete");
	}

	/// <summary>
	/// CALLED FROM Doomsday Anim -- Need to rename this function as it does more than reset the screen
	/// </summary>
	public void OnButtonSequenceComplete()
	{
		if (NUFEvent)
		{
			// We now have to stop the doomsday event after completion otherwise the fake mutan stuff
			// continues in the scene. This feel hacky... but as the doomsday event is a special
			// case we'll support it here.
			TutorialManager.Instance.StopTutorial( Tutorial.TutorialType.CauseDoomsday );

			TutorialManager.Instance.StartTutorial(Tutorial.TutorialType.DoomsdayIntro);
		}else
		{
			// this is called by the animation 
			// here, I think it's supposed to reset our screen, so we can animate the mutant comeback (this is just the visual state though)
			Animator.SetTrigger("reset_screen");
			SoundManager.Instance.StopSound(ClickerSound.alarm);
		}

		CurrentState = State.RedButtonClosed;
	}

	// CALLED FROM DOOMSDAY ANIM
	public void OnMutantsApplied()
	{
		if (!NUFEvent)
		{
			RefreshData();
			// A reset_screen trigger left pending by OnButtonSequenceComplete is cleared, so the
			// screen does not reset while the share panel is coming up.
			Animator.ResetTrigger("reset_screen");
			SoundManager.Instance.StopSound(ClickerSound.alarm);

			StartCoroutine(OddballManager.Instance.UpdateUserState());
			// The share panel appears 1.5 s after the mutants are applied.
			StartCoroutine(ShowSharePanelAfterTime(1.5f));

		}
	}

	private IEnumerator ShowSharePanelAfterTime(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		
		this.SharePanel.gameObject.SetActive(true);
		Animator.SetBool("show_share", true);
		ClickerAnalytics.Instance.ReportCTAEvent(true, "Share Doomsday", "Social","Share");
	}

	IEnumerator PlayWhyDidYouMusicAfterDoomsday(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);

		MusicManager.Instance.PlayMusic(MusicTrackType.ButtonPost, false, true);
	}


	public void CloseSharePanel()
	{
		this.SharePanel.gameObject.SetActive(false);
		Animator.SetBool("show_share", false);

		ApocalypseDataManager.Instance.OnApocalypseComplete();
	}

	// **INTERNAL ONLY**
	void DebugTestSocialShares()
	{
	}

	// **INTERNAL ONLY**
	public void DebugIncrementDoomsday()
	{
	}

	// **INTERNAL ONLY**
	public void DebugDecrementDoomsday()
	{
	}

	// **INTERNAL ONLY**
	public string DebugGetDoomsdayName()
	{
		// -1 is the sentinel for an empty debug queue.
		if (DebugQueudDoomsday == -1)
		{
			return "No doomsday queued";
		}
		else
		{
			string doomsdayName = ApocalypseDataManager.Instance.ApocalypseTemplates[DebugQueudDoomsday].Name;
			return doomsdayName;
		}
	}
}
