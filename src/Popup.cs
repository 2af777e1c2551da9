/*
 * Opens and closes a UI panel with optional Animator or legacy Animation transitions, blocking the
 * clicker UI's input for the length of each transition. OpenPopup activates the panel, hides the
 * main screen when HideMainScreen is set and plays the enter clip. ClosePopup plays the exit clip
 * and brings the main screen back. Each transition ends in one of the ITransitionAnimationHandler
 * methods, which unblocks input, fires the matching End action and, for exit, deactivates the
 * panel. A panel that is already open gets the reopen transition instead of a second enter.
 */
using UnityEngine;
using System.Collections;
using MelriLor.Core;
using System;

public interface ITransitionAnimationHandler
{
    void OnEnterAnimationComplete();

    void OnExitAnimationComplete();

    void OnReopenAnimationComplete();
}

public class Popup : MonoBehaviour, ITransitionAnimationHandler {

	public Animator Animator;
    public Animation Animation;

    public string OnEnterAnimation;
    public string OnExitAnimation;
    public string OnReopenAnimation;

    public System.Action OnEnterAnimationStart;
    public System.Action OnEnterAnimationEnd;

    public System.Action OnExitAnimationStart;
    public System.Action OnExitAnimationEnd;

    public System.Action OnReopenAnimationStart;
    public System.Action OnReopenAnimationEnd;


    public bool HideMainScreen = true;

    public PopupManager PopupManager { get; private set; }

    public bool Closing { get; private set; }


    void OnEnable()
    {
        // Unless ads are removed, an interstitial is requested on every enable, keyed by the
        // panel's GameObject name.
        if(!AdUtils.getIsRemoveAd())
                AdUtils.loadInterstitialAdBetweenScreens(gameObject.name);
            
        PopupManager = GetComponentInParent<PopupManager>();
        // Resetting here means a panel deactivated by other means during its exit can still be
        // closed after it is enabled again.
        Closing = false;
    }

    public void OpenPopup()
    { 
        //Already open - Just bring to front
		if(gameObject.activeSelf)
		{
			ClickerGameController.Instance._clickerUIController.BlockInput();
			
			if (OnReopenAnimationStart != null)
            {
                OnReopenAnimationStart();
            }
			
			// On the Animator path nothing here calls OnReopenAnimationComplete, so input stays
			// blocked until something outside calls it.
			if (Animator != null && !string.IsNullOrEmpty(OnReopenAnimation))
            { 
                Animator.Play(OnReopenAnimation);
            }
            else if (Animation != null && !string.IsNullOrEmpty(OnReopenAnimation))
            {
                Animation.Play(OnReopenAnimation);
				
                // Legacy clips report no end here, so a coroutine waits for the clip's length and
                // then runs the completion handler.
                AnimationClip onReopenClip = Animation.GetClip(OnReopenAnimation);
                StartCoroutine(LegacyAnimationEndEvent(OnReopenAnimationComplete, onReopenClip.length)); 
            }
            else
            {
				// With no clip, completion runs at once, so input is unblocked within the same
				// call.
				OnReopenAnimationComplete();
            }
			return;
        }
		
		//Open from scratch
        gameObject.SetActive(true);
		
        // Each BlockInput here is paired with an UnblockInput in a completion handler. The main
        // screen's exit call counts one hide for each panel opened.
        ClickerGameController.Instance._clickerUIController.BlockInput();

        //Hide Main Screen
        if (HideMainScreen) { ClickerGameController.Instance._clickerUIController.MainScreenAnimation.PlayExitAnimation(); }
		
        if (OnEnterAnimationStart != null)
        {
            OnEnterAnimationStart();
        }

        if (Animator != null && !string.IsNullOrEmpty(OnEnterAnimation))
        {
            Animator.Play(OnEnterAnimation);
        }
        else if (Animation != null && !string.IsNullOrEmpty(OnEnterAnimation))
        { 
            Animation.Play(OnEnterAnimation);

            AnimationClip onEnterEndClip = Animation.GetClip(OnEnterAnimation);
            StartCoroutine(LegacyAnimationEndEvent(OnEnterAnimationComplete, onEnterEndClip.length)); 
        }
        else
        {
			OnEnterAnimationComplete();
        }

        //Bring to the front
        transform.SetAsLastSibling();
	}

    /// <summary>
    /// WaitForSeconds follows Time.timeScale. If the panel is deactivated before the delay ends,
    /// Unity stops the coroutine and endEvent never runs.
    /// </summary>
    IEnumerator LegacyAnimationEndEvent(Action endEvent, float delay)
    {
        yield return new WaitForSeconds(delay);

        if(endEvent != null)
        {
            endEvent();
        }
    }

    public virtual void OnEnterAnimationComplete()
    {
		gameObject.SetActive(true);
       
        ClickerGameController.Instance._clickerUIController.UnblockInput();

        if (OnEnterAnimationEnd != null) 
        {
            OnEnterAnimationEnd();
        }
    }

    public virtual void OnReopenAnimationComplete()
    {
        ClickerGameController.Instance._clickerUIController.UnblockInput();

        if (OnReopenAnimationEnd != null) 
        {
            OnReopenAnimationEnd();
        }
    }
    

    public void ClosePopup()
    {
		if(gameObject.activeSelf == false)
		{
			return;
		}
       
        // Ignoring a second close while one is running keeps the main screen's hide count from
        // being decremented twice.
        if(Closing)
        {
            return;
        }
        
        Closing = true;
        
		ClickerGameController.Instance._clickerUIController.BlockInput();
		
        if (HideMainScreen) { ClickerGameController.Instance._clickerUIController.MainScreenAnimation.PlayEnterAnimation(); }

        if (OnExitAnimationStart != null)
        {
            OnExitAnimationStart();
        }

        if (Animator != null && !string.IsNullOrEmpty(OnExitAnimation))
        {
            Animator.Play(OnExitAnimation);
        }
        else if (Animation != null && !string.IsNullOrEmpty(OnExitAnimation))
        {
            Animation.Play(OnExitAnimation);

            AnimationClip onExitEndClip = Animation.GetClip(OnExitAnimation);
            StartCoroutine(LegacyAnimationEndEvent(OnExitAnimationComplete, onExitEndClip.length)); 
        }
        else
        {
            OnExitAnimationComplete();
        }
    }

    public virtual void OnExitAnimationComplete()
    {
        gameObject.SetActive(false);

        // Apart from OnEnable, this is the only place Closing is reset, which allows the next
        // ClosePopup to proceed.
        Closing = false;

        ClickerGameController.Instance._clickerUIController.UnblockInput();

        if (OnExitAnimationEnd != null)
        {
            OnExitAnimationEnd();
        }
    }

}
