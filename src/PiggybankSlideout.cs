/*
 * Keeps the on-screen piggybank slideout in step with PiggybankManager. While enabled it listens
 * to OnGoldChanged, adds each change to a running +N label and lets PiggybankSlideoutAnimation
 * slide the panel in or out; the gold label itself is refreshed from an animation event. The break
 * button opens PiggybankPopup, and if the bank is back at its empty level after the popup closes,
 * the panel slides away while input is briefly blocked.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

#region PiggybankSlideout
public class PiggybankSlideout : MonoBehaviour
{
    public PiggybankSlideoutAnimation SlideoutAnimation;
    public Text GoldLabel;
    public DCButton BreakButton;
    public Text PlusGoldTextLabel;

  
    int m_goldLabelValue;
    /// <summary>
    /// Running total of additions shown in PlusGoldTextLabel; it is reset only after the bank has
    /// been emptied.
    /// </summary>
    int m_plusgoldValue;


    #region Monobehaviours
    void OnEnable()
    {

        Debug.Log("PiggyBankSlideout OnEnable " + gameObject.name);

        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;
        Refresh(manager.Gold);

        // Added on every enable and removed in OnDisable, so the handler is registered once per
        // enabled period.
        manager.OnGoldChanged += OnPiggybankGoldChanged;
    }

    void OnDisable()
    {
        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;
        // The manager may already be gone when this object is disabled during teardown.
        if (manager != null)
        {
            manager.OnGoldChanged -= OnPiggybankGoldChanged;
        }
    }
    #endregion
    #region Events Popups, Piggybank
    void Refresh(int gold)
    {
        GoldLabel.text = gold.ToString("N0");
        m_goldLabelValue = gold;

        // Interactability reads the manager's live Gold, not the passed value, while the
        // call-to-action and the full animation use the passed value; the full animation plays
        // only when it equals MaxGold exactly.
        bool interactable = SingletonInstance<PiggybankManager>.Instance.IsEnabled && SingletonInstance<PiggybankManager>.Instance.Gold != PiggybankManager.DefaultGoldAmount;
        BreakButton.interactable = interactable;
        BreakButton.CallToActionEnabled = gold >= SingletonInstance<PiggybankManager>.Instance.CTAGoldLimit;

        if (gold == SingletonInstance<PiggybankManager>.Instance.MaxGold)
        {
            SlideoutAnimation.AnimateFull();
        }

    }

    /// <summary>
    /// The argument is the amount just added, not the balance. Example: two additions of 1 show +2.
    /// </summary>
    private void OnPiggybankGoldChanged(int gold)
    {
        //Gold label is done in the animation last gold is in there

        m_plusgoldValue += gold;
        PlusGoldTextLabel.text = "+"+m_plusgoldValue.ToString();

        SlideoutAnimation.AnimateGold();

        //Anim it
        //If there is gold in the bank, show the slideout if it isn't on
        bool hasGold = SingletonInstance<PiggybankManager>.Instance.Gold != PiggybankManager.DefaultGoldAmount;
        // Slides in only if the bank is above the empty level and hidden, and out only if it is
        // visible at the empty level.
        if (hasGold)
        {
            if (!SlideoutAnimation.IsVisible)
            {
                SlideoutAnimation.SlideIn();
            }
        }
        else
        {
            if (SlideoutAnimation.IsVisible)
            {
                SlideoutAnimation.SlideOut();
            }
        }
    }

    public void SlideInAnimFinished()
    {
    }


    public void OnBreakButtonClicked()
    {
        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;
        if (manager.Gold != PiggybankManager.DefaultGoldAmount)
        {
            StartCoroutine(ShowPiggybankPopup());
        }
    }

    IEnumerator ShowPiggybankPopup()
    {
        Debug.Log("PiggyBankSlideout ShowPiggybankPopup");
        yield return SingletonInstance<PiggybankPopup>.Instance.OpenModalPopup();

        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;
        Refresh(manager.Gold);

        // Gold back at DefaultGoldAmount means the bank was emptied while the popup was open;
        // input stays blocked for about 0.6 seconds while the running total resets and the panel
        // slides out.
        if (manager.Gold == PiggybankManager.DefaultGoldAmount)
        {
            Debug.Log("PiggyBankSlideout ShowPiggybankPopup 1");
            ClickerGameController.Instance._clickerUIController.BlockInput();

            yield return new WaitForSeconds(0.1f);
            
            //Don't slide the room around too much
            ResetPlusGold();
            SlideoutAnimation.SlideOut();


            //Let the animation play, Claim has been done, this is cosmetic only..
            yield return new WaitForSeconds(0.5f);

            ClickerGameController.Instance._clickerUIController.UnblockInput();
        }
    }

    public void OnGoldAddedAnimationEvent()
    {
        // Called from an animation event. The label catches up to the manager's current gold.
        int increase = SingletonInstance<PiggybankManager>.Instance.Gold;
        Refresh(increase);
    }
    public void ResetPlusGold()
    {
        m_plusgoldValue = 0;
    }
    #endregion
}
#endregion
