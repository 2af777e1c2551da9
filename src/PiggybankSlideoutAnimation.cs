/*
 * Tracks whether the piggybank panel is shown and plays its legacy Animation clips. On enable it
 * snaps the first child, without animating, to its stored position or to (0,0) to match the
 * manager's state; SlideIn and SlideOut then switch the state and play the slide clips.
 */
using UnityEngine;

public class PiggybankSlideoutAnimation : MonoBehaviour
{
    public Animation SlideAnimation;
    public Animation GoldAnimation;
    
    enum State
    {
        On,
        Off,
    }

    public bool IsVisible
    {
        get
        {
            return CurrentState == State.On;
        }
    }

    State CurrentState
    {
        get;
        set;
    }

    Vector2 DefaultPosition
    {
        get;
        set;
    }

    #region Monobehaviour
    void Awake()
    {
        // The first child's starting position is taken as the shown position that OnEnable
        // restores.
        DefaultPosition = transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition;
    }

    void OnEnable()
    {
        bool visible = SingletonInstance<PiggybankManager>.Instance.Gold != PiggybankManager.DefaultGoldAmount && SingletonInstance<PiggybankManager>.Instance.IsEnabled;
        if (visible)
        {
            CurrentState = State.On;
            transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = DefaultPosition;
        }
        else
        {
            CurrentState = State.Off;
            transform.GetChild(0).GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
        }
    }
    #endregion
    #region DoAction

    /// <summary>
    /// Plays even when already on; callers check IsVisible first.
    /// </summary>
    public bool SlideIn()
    {
        CurrentState = State.On;
        SlideAnimation.Play("piggybank_slidein");
        return true;
    }

    /// <summary>
    /// Returns false and plays nothing when already off, so repeated slide-outs don't replay the
    /// clip.
    /// </summary>
    public bool SlideOut()
    {
        if (CurrentState != State.Off)
        {
            CurrentState = State.Off;
            SlideAnimation.Play("piggybank_slideout");
            return true;
        }
        return false;
    }
    #endregion
    #region Anims

    public void AnimateFull()
    {
        GoldAnimation.Play("piggybank_full");
    }

    public void AnimateGold()
    {
        // Stopping first makes a repeated call restart the clip from its beginning rather than
        // letting it run on.
        GoldAnimation.Stop("piggybank_get_gold");
        GoldAnimation.Play("piggybank_get_gold");
    }

    #endregion
}
