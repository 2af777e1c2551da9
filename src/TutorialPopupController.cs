 /*
  * Drives the tutorial speech popup. ShowUI stores a completion callback, sets the text and the
  * single active expression, then opens the popup, or closes it when given no part. Awake hooks
  * the popup's animation events. The callback runs at the end of both the enter and exit
  * animations. The tap-to-continue button appears at once but becomes clickable, with its visual,
  * only after TapToContinueDelay. Clicks are forwarded to TutorialManager.
  */
 using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Popup))]
public class TutorialPopupController : MonoBehaviour
{
    public Text Text;
	public Image[] EvolutionStates;
	public GameObject[] ExpressionStates;
	public GameObject TapToContinueVisual;
    public GameObject TapToContinueButton;
    public float TapToContinueDelay;

	/// <summary>
	/// Replaced on every ShowUI call and invoked at both the enter end and the exit end.
	/// </summary>
	Action OnAnimationCompleteHandler { get; set; }

	private void Awake()
	{
		Popup popup = GetComponent<Popup>();
		popup.OnEnterAnimationEnd += OnEnterAnimationEnd;
        popup.OnReopenAnimationStart += OnReopenAnimationStart;
        popup.OnReopenAnimationEnd += OnReopenAnimationEnd;
        popup.OnExitAnimationEnd += OnExitAnimationEnd;
	}

	private void OnEnterAnimationEnd()
	{
		if(OnAnimationCompleteHandler != null)
			OnAnimationCompleteHandler();

		StartCoroutine( ShowTapToContinue() );
	}

	IEnumerator ShowTapToContinue()
	{
        TapToContinueButton.SetActive(true);
        TapToContinueButton.GetComponent<Button>().interactable = false;

        // Until the delay passes, the button is active but not interactable.
        yield return new WaitForSeconds(TapToContinueDelay);

		TapToContinueVisual.SetActive(true);
        TapToContinueButton.GetComponent<Button>().interactable = true;
	}

    /// <summary>
    /// A reopen hides the visual and disables the button again; OnReopenAnimationEnd restarts the
    /// delay.
    /// </summary>
    private void OnReopenAnimationStart()
    {
        TapToContinueVisual.SetActive(false);
        TapToContinueButton.SetActive(true);
        TapToContinueButton.GetComponent<Button>().interactable = false;
    }

    private void OnReopenAnimationEnd()
    {
        StartCoroutine(ShowTapToContinue());
    }

    private void OnExitAnimationEnd()
	{
		if(OnAnimationCompleteHandler != null)
			OnAnimationCompleteHandler();

		TapToContinueVisual.SetActive(false);
        TapToContinueButton.SetActive(false);
    }

	public void OnTutorialButtonClicked()
	{
		TutorialManager.Instance.OnTutorialButtonClicked();
	}

	public void ShowUI(Tutorial.TutorialPart tutorialPart, Action onComplete)
    {
        OnAnimationCompleteHandler = onComplete;

        if (tutorialPart == null)
        {
            GetComponent<Popup>().ClosePopup();
            return;
        }

        Text.SetText( tutorialPart.TextKey );

		// Exactly one expression object stays active: value 2 activates ExpressionStates[2]. A
		// value outside the array's range leaves all of them inactive.
		int tutorialPartExpressionState = ( int )tutorialPart.FacialExpression;
		for( int i = 0; i < ExpressionStates.Length; i++ )
		{
			bool facialExpressionChanged = i == tutorialPartExpressionState;
			ExpressionStates[ i ].SetActive( facialExpressionChanged );
		}

		GetComponent<Popup>().OpenPopup();
        SoundManager.Instance.PlaySoundType(ClickerSound.nufPopup, 0.35f);
    }

}
