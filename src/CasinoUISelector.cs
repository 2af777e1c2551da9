/*
 * Drives left and right navigation across a scrolling row of environments. Update sets arrow
 * interactability and readiness from the neighbouring generator lists, while tutorial endings,
 * incident changes and enabling refresh which buttons appear. A shift moves the scroll, clears
 * call-to-action flags, re-marks arrows toward environments with open incidents, and switches game
 * state and music between Earth and the space base. Rocket buttons appear at the default and last
 * index once the UnlockSpace tutorial is complete.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class CasinoUISelector : MonoBehaviour
{
	public ItemScrollAnimation ScrollingContent;
	public DCButton PreviousButton;
	public DCButton NextButton;
	public DCButton RocketButton;
	public DCButton RightRocketButton;
	public DCButton MonkeyMissionsButton;

	private void Start()
	{
		// These subscriptions are made in Start and are not removed in OnDisable, unlike
		// MissionsChanged.
		TutorialManager.Instance.OnTutorialEnded += OnTutorialEnded;

		SingletonInstance<IncidentsManager>.Instance.OnIncidentStateChanged += OnIncidentStateChanged;
	}

	private void OnTutorialEnded( Tutorial tut )
	{
		switch( tut.Type )
		{
		case Tutorial.TutorialType.UnlockEnvironment:
		case Tutorial.TutorialType.UnlockSpace:
		case Tutorial.TutorialType.GoToSpace:
        case Tutorial.TutorialType.Missions:
            RefreshButtonState();
			break;
		}
	}

	private void OnIncidentStateChanged( Incident incident )
	{
		RefreshButtonState();
	}

	private void OnEnable()
	{
        RefreshButtonState();

        CheckForSpaceBaseCTA();

        // Subscribed on each enable and removed on each disable, so only one handler is attached
        // at a time.
        MissionManager.Instance.MissionsChanged += RefreshMissionButton;
	}

	private void OnDisable()
    {
        // The check guards against MissionManager already being gone during teardown.
        if( MissionManager.Instance != null && MissionManager.Instance.MissionsChanged != null )
        {
            MissionManager.Instance.MissionsChanged -= RefreshMissionButton;
        }
    }

    private void Update()
    {
		var maxEnvironments = 5;

		this.PreviousButton.interactable = ScrollingContent.CanScrollPrevious;
		this.NextButton.interactable = ScrollingContent.CanScrollNext;

		// Neighbours are counted from the default index and clamped to 0..5. Example: with default
		// 1 and current 3, left is 1 and right is 3. With current equal to default, left is -1,
		// which clamps to 0.
		var leftIndex = Mathf.Clamp( ScrollingContent.CurrentIndex - ScrollingContent.DefaultIndex - 1, 0, maxEnvironments );
		var rightIndex = Mathf.Clamp( ScrollingContent.CurrentIndex - ScrollingContent.DefaultIndex + 1, 0, maxEnvironments );

		CurrencyGeneratorList leftGen = CurrencyGeneratorManager.Instance.GetGeneratorList( leftIndex );

		if( leftGen != null )
		{
			// An arrow shows as ready when the environment beside it can be bought but has not
			// been. Update reapplies this every frame after a shift clears it.
			this.PreviousButton.ReadyEnabled = leftGen.IsPurchaseable && !leftGen.IsPurchased;
		}

		CurrencyGeneratorList rightGen = CurrencyGeneratorManager.Instance.GetGeneratorList( rightIndex );

		if( rightGen != null )
		{
			this.NextButton.ReadyEnabled = rightGen.IsPurchaseable && !rightGen.IsPurchased;
		}
	}

	private void RefreshButtonState()
	{
		// The previous arrow is shown first and then hidden again in the cases below.
		this.PreviousButton.gameObject.SetActive( true );

        var tm = TutorialManager.Instance;

		var unlockSpaceComplete = tm.IsComplete( Tutorial.TutorialType.UnlockSpace );

        // Until UnlockSpace is complete, the previous arrow is hidden and disabled at the default
        // index, and its call to action is always turned off.
        if( !unlockSpaceComplete )
		{
			if( ScrollingContent.CurrentIndex == ScrollingContent.DefaultIndex )
			{
				this.PreviousButton.gameObject.SetActive( false );
				this.PreviousButton.interactable = false;
			}

			this.PreviousButton.CallToActionEnabled = false;

		}
		else if( ScrollingContent.CurrentIndex == ScrollingContent.DefaultIndex )
		{
			if( unlockSpaceComplete )
			{
				// At the default index with space unlocked, the arrow is hidden and the left
				// rocket shown by CheckForSpaceBaseCTA takes its place.
				this.PreviousButton.gameObject.SetActive( false );

				CheckForSpaceBaseCTA();
			}
		}

        RefreshMissionButton();

        this.CheckForIncidentCTA();
	}

    private void RefreshMissionButton()
    {
        var monkeyMissionComplete = TutorialManager.Instance.IsComplete( Tutorial.TutorialType.Missions );
        var monkeyMissionCTA = MissionManager.Instance.DoCTA;
        if( MonkeyMissionsButton != null )
        {
            this.MonkeyMissionsButton.gameObject.SetActive( monkeyMissionComplete );
            this.MonkeyMissionsButton.CallToActionEnabled = monkeyMissionCTA;
        }
    }

	private void CheckForIncidentCTA()
	{
		// For seven environments the loop runs with i from 1 to 3. Example: at index 2 with i = 1,
		// next gives (2+2)%7 = 4, so environment 3 is checked, and prev gives 2, so environment 1
		// is checked. Indices wrap, so at index 5 with i = 2 environment 0 is checked.
		var incidents = SingletonInstance<IncidentsManager>.Instance.Incidents;

		var numEnvironments = 7;

		//check for endings in adjacent environments
		for( int i = 1; i < Mathf.CeilToInt( numEnvironments / 2f ); i++ )
		{
			var nextIndex = ( ScrollingContent.CurrentIndex + 1 + i ) % numEnvironments;
			if( FindAndRemoveIncident( incidents, nextIndex - 1 ) )
			{
				this.NextButton.CallToActionEnabled = true;
			}

			var prevIndex = ( ScrollingContent.CurrentIndex + 1 - i + numEnvironments ) % numEnvironments;
			if( FindAndRemoveIncident( incidents, prevIndex - 1 ) )
			{
				this.PreviousButton.CallToActionEnabled = true;
			}
		}
	}

	/// <summary>
	/// Takes the first incident in the environment that has not ended, plays the main theme and
	/// removes that incident from the given list, so each incident marks an arrow only once per
	/// list. At most one is removed per call.
	/// </summary>
	private bool FindAndRemoveIncident( List<Incident> incidents, int environmentIndex )
	{
		for( var i = 0; i < incidents.Count; ++i )
		{
			if( incidents[ i ].Environment == environmentIndex && incidents[ i ].CurrentState != Incident.State.Ended )
			{				
				MusicManager.Instance.PlayMainTheme( true );

				incidents.RemoveAt( i );

				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Does nothing without a scroller or when it cannot move left. The call-to-action and ready
	/// flags are cleared before incidents are checked again.
	/// </summary>
	public void ShiftLeft()
	{
		if( ScrollingContent != null )
		{
			if( !ScrollingContent.CanScrollPrevious )
			{
				return;
			}

			ScrollingContent.Previous();

			this.PreviousButton.CallToActionEnabled = false;
			this.NextButton.CallToActionEnabled = false;
			this.PreviousButton.ReadyEnabled = false;
			this.NextButton.ReadyEnabled = false;

			CheckForIncidentCTA();

            // Arrow and rocket visibility is reapplied half a second after the move.
            StartCoroutine( CheckForSpaceBaseCTAWithDelay() );

            // Moving left of the default index enters the space base. This starts the GoToSpace
            // tutorial, switches state, plays the space theme and reports analytics, with the
            // Facebook call to action reported only while logged out.
            if ( ScrollingContent.CurrentIndex < ScrollingContent.DefaultIndex )
			{
				TutorialManager.Instance.StartTutorial( Tutorial.TutorialType.GoToSpace );

				ClickerGameController.Instance.MainState = ClickerGameController.GameMainState.SpaceBase;

				ClickerAnalytics.Instance.ReportSpaceBase( true );

				ClickerAnalytics.Instance.ReportCTAEvent( true, "Buy A Roomie", "Currency Consumption", "Premium" );

				if( !OddballSocialManager.Instance.FacebookLoggedIn )
				{
					ClickerAnalytics.Instance.ReportCTAEvent( true, "Facebook Connect", "Social", "Connect" );
				}

				MusicManager.Instance.PlaySpaceBaseTheme();
			}
			else if( ClickerGameController.Instance.MainState == ClickerGameController.GameMainState.SpaceBase )
			{
				ClickerGameController.Instance.MainState = ClickerGameController.GameMainState.Earth;
					
				MusicManager.Instance.PlayMainTheme();
			}

		}
	}

	public void ShiftRight()
	{
		if( ScrollingContent != null )
		{
			if( !ScrollingContent.CanScrollNext )
			{
				return;
			}

			ScrollingContent.Next();

			this.PreviousButton.CallToActionEnabled = false;
			this.NextButton.CallToActionEnabled = false;
			this.PreviousButton.ReadyEnabled = false;
			this.NextButton.ReadyEnabled = false;

			CheckForIncidentCTA();

            StartCoroutine( CheckForSpaceBaseCTAWithDelay() );

            // Leaving the space base returns to Earth. Otherwise, landing on index -1 also enters
            // the space base, with the same steps as ShiftLeft.
            if ( ClickerGameController.Instance.MainState == ClickerGameController.GameMainState.SpaceBase )
			{
				ClickerGameController.Instance.MainState = ClickerGameController.GameMainState.Earth;

				MusicManager.Instance.PlayMainTheme();

				ClickerAnalytics.Instance.ReportSpaceBase( false );
			}
			else if( ScrollingContent.CurrentIndex == -1 )
			{
				TutorialManager.Instance.StartTutorial( Tutorial.TutorialType.GoToSpace );

				ClickerGameController.Instance.MainState = ClickerGameController.GameMainState.SpaceBase;

				ClickerAnalytics.Instance.ReportSpaceBase( true );

				ClickerAnalytics.Instance.ReportCTAEvent( true, "Buy A Roomie", "Currency Consumption", "Premium" );

				if( !OddballSocialManager.Instance.FacebookLoggedIn )
				{
					ClickerAnalytics.Instance.ReportCTAEvent( true, "Facebook Connect", "Social", "Connect" );
				}

				MusicManager.Instance.PlaySpaceBaseTheme();
			}
		}
	}

	/// <summary>
	/// Incidents are checked again after the reset, but call-to-action flags already set are not
	/// cleared.
	/// </summary>
	public void ResetToStartingPosition()
	{
		ScrollingContent.ResetPosition();
		CheckForIncidentCTA();
	}

    private IEnumerator CheckForSpaceBaseCTAWithDelay()
    {
        yield return new WaitForSeconds(0.5f);

        PreviousButton.gameObject.SetActive(ScrollingContent.CurrentIndex != ScrollingContent.DefaultIndex);
        // The next arrow is hidden at index 5, the same last index that CheckForSpaceBaseCTA uses
        // for the right rocket.
        NextButton.gameObject.SetActive(ScrollingContent.CurrentIndex != 5);

        CheckForSpaceBaseCTA();
    }

    /// <summary>
    /// The left rocket shows at the default index and the right rocket at index 5, both only after
    /// UnlockSpace is complete. Each button is made active and interactable together.
    /// </summary>
    public void CheckForSpaceBaseCTA()
	{
		var tm = TutorialManager.Instance;

		var showCTA = tm.IsComplete( Tutorial.TutorialType.UnlockSpace );

		var showingFirst = ScrollingContent.CurrentIndex == ScrollingContent.DefaultIndex;

		var showRocket = showingFirst && showCTA;

		this.RocketButton.gameObject.SetActive( showRocket );
		this.RocketButton.interactable = showRocket;

		var showingLast = ScrollingContent.CurrentIndex == 5;

		var showRightRocket = showingLast && showCTA;

		this.RightRocketButton.gameObject.SetActive( showRightRocket );
		this.RightRocketButton.interactable = showRightRocket;
	}
}
