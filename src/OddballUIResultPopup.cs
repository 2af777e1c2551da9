/*
 * Extends the individual popup to show the result of getting an oddball. It sets titles and button
 * labels for a new or duplicate result, toggles the video retry button, particles and detail
 * fields, and stores a new oddball's ID for sharing. Callers can yield on coroutines that finish
 * when the popup closes or when a choice is made. After the enter animation, the rig plays a
 * random audio clip after a delay unless the popup has closed by then.
 */
using System.Collections;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This popup should be the visual element for introducing the user to each Roomie's data
/// </summary>
[RequireComponent( typeof( Popup ) )]
public class OddballUIResultPopup : OddballUIIndividualPopup
{
	/// <summary>
	/// NONE means no choice yet, which keeps OpenPopupWaitForChoice waiting.
	/// </summary>
	public enum ClickChoice
	{
		NONE = 0, RECYCLE, SHARE, VIDEO
	}

	#region Being Garbage Man
	public void OnShareClicked()
	{
		// Uses the ID stored by the most recent non-duplicate open; a duplicate open leaves it
		// unchanged.
		SocialShareManager.Instance.DoNewRoomieShare( oddballIndex );
	}

	public void OnVideoClicked()
    {
		this.Choice = ClickChoice.VIDEO;
    }
	#endregion

	#region Private Properties
	/// <summary>
	/// Set false on each open and true when the exit animation ends; read by the audio coroutine
	/// and both waiting coroutines.
	/// </summary>
	private bool Closed 
	{
		get;
		set;
	 }

	public OddballUIResultPopup.ClickChoice Choice
	{
		get;
		set;
	}

#endregion

	#region Protected Methods
	protected override void AddEvents()
	{
		base.AddEvents();
		// Subscribed once, through the base class's first-open path, next to the base exit
		// handler.
		this.Popup.OnEnterAnimationEnd += this.OnEnterAnimationEnd;
	}

	protected void OnEnterAnimationEnd()
	{
		this.StartCoroutine( this.PlayOddballAudio() );
	}

	private IEnumerator PlayOddballAudio()
	{
		// After the 1.5 second wait, a popup closed in the meantime plays no sound, and a
		// destroyed rig is skipped.
		yield return new WaitForSeconds( 1.5f );

		if ( this.Closed == false && this.OddballRig != null )
		{
			CharacterAudio audio = this.OddballRig.GetComponent<CharacterAudio>();
			audio.PlayRandomClip();
		}
	}

	protected override void OnExitAnimationEnd()
	{
		// Set before the base destroys the rig, so waiting coroutines see the close.
		this.Closed = true;

		base.OnExitAnimationEnd();
	}
#endregion

	#region Public Methods And Operators
	[Header( "Result Popup UI Widgets" )]
	public Text Title;
	public Text Button;
	public Text ButtonPressed;
	public Text ButtonDisabled;
	public Text TryAgainButton;
	public Text TryAgainButtonPressed;
	public Text TryAgainButtonDisabled;
	public Text Duplicate;
	public GameObject NewParticles;
	public GameObject ShareButton;
	public GameObject VideoButton;
	public DCButton ActualVideoButton;
	public DCButton ActualRecycleButton;

	[Header( "Text" )]
	public string SuccessTitle;
	public string SuccessButton;
	public string FailureTitle;
	public string FailureButton;
	public string DuplicateText;
	public string DuplicateUnlockMoreLocations;
	public string DuplicateCaughtThemAll;
	public string TryAgainString;
	public string ChargingString;
	public string VideoFailedString;

	int oddballIndex;

	public void OpenPopup( Oddball oddball, bool isDuplicate, bool canRetry, bool videoAsDisabled = false )
	{
		// Reset first so state left from a previous open cannot end a new wait at once.
		this.Closed = false;
		this.Choice = ClickChoice.NONE;

		this.Title.SetText( isDuplicate == false ? this.SuccessTitle : this.FailureTitle );
		this.Button.SetText( isDuplicate == false ? this.SuccessButton : this.FailureButton );
		this.ButtonPressed.SetText( isDuplicate == false ? this.SuccessButton : this.FailureButton );
		this.ButtonDisabled.SetText( isDuplicate == false ? this.SuccessButton : this.FailureButton );
		this.TryAgainButton.SetText( this.TryAgainString );
		this.TryAgainButtonPressed.SetText( this.TryAgainString );
		// The disabled try-again label shows the charging text normally, or the video-failed text
		// when videoAsDisabled is true.
		this.TryAgainButtonDisabled.SetText( videoAsDisabled == false ? this.ChargingString : this.VideoFailedString );
		this.ShareButton.SetActive( false );

		// && binds tighter than ||, so the button shows for a duplicate that can be retried or
		// whenever videoAsDisabled is true; isDuplicate=false, canRetry=true,
		// videoAsDisabled=false hides it.
		this.VideoButton.SetActive( isDuplicate && canRetry || videoAsDisabled);


		if(isDuplicate == false)
        {
			ClickerAnalytics.Instance.ReportCTAEvent( true, "Share Roomie", "Social", "Share" );
		}

		if(this.ActualVideoButton != null)
        {
			// The video button is clickable unless the video is marked disabled; the recycle
			// button is re-enabled on every open.
			this.ActualVideoButton.interactable = videoAsDisabled == false;
        }

		if(this.ActualRecycleButton != null)
        {
			this.ActualRecycleButton.interactable = true;
        }

		// Duplicates get a message in place of location and perk; new oddballs show particles and
		// store their ID for sharing.
		if ( isDuplicate )
		{
			this.Duplicate.SetText( this.GetDuplicateText() );
		}
		else
		{
			oddballIndex = oddball.OddballID;
		}

		this.NewParticles.SetActive( isDuplicate == false );
		this.Duplicate.gameObject.SetActive( isDuplicate );
		this.Location.gameObject.SetActive( isDuplicate == false );
		this.Perk.gameObject.SetActive( isDuplicate == false );

		// The base overload runs last: it fills the shared text fields, builds the rig and opens
		// the popup.
		this.OpenPopup( oddball );
	}

	public void SetVideoButtonInteractable( bool interactable)
	{
		if ( this.ActualVideoButton != null )
		{
			this.ActualVideoButton.interactable = interactable;
		}
	}

	public void SetRecycleButtonInteractable( bool interactable )
	{
		if ( this.ActualRecycleButton != null )
		{
			this.ActualRecycleButton.interactable = interactable;
		}
	}

	public IEnumerator OpenPopupWaitForChoice( Oddball oddball, bool isDuplicate, bool canRetry, bool videoAsDisabled = false )
	{
		this.OpenPopup( oddball, isDuplicate, canRetry, videoAsDisabled );

		// Resumes on whichever comes first: the exit animation ending or a choice being set.
		yield return new WaitUntil( () => this.Closed || this.Choice != ClickChoice.NONE );
	}

	public IEnumerator OpenModalPopup( Oddball oddball, bool isDuplicate, bool canRetry, bool videoAsDisabled = false )
	{
		this.OpenPopup( oddball, isDuplicate, canRetry, videoAsDisabled );

		// Ignores choices and resumes only once the exit animation ends.
		yield return new WaitUntil( () => this.Closed );
	}

	private string GetDuplicateText()
	{
		OddballManager manager = OddballManager.Instance;
		// Checks the broadest case first: all unlocked gives the caught-them-all text, failing
		// that IsAllUnlockedUpToEnvironment gives the more-locations text, otherwise the plain
		// duplicate text.
		if ( manager.IsAllUnlocked() )
		{
			return this.DuplicateCaughtThemAll;
		}
		else if ( manager.IsAllUnlockedUpToEnvironment() )
		{
			return this.DuplicateUnlockMoreLocations;
		}
		return this.DuplicateText;
	}

	private void Update()
	{
		// Hides the share button every frame, so enabling it from elsewhere has no lasting effect.
		this.ShareButton.SetActive( false );
	}
#endregion
}
