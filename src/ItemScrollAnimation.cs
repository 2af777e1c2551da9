/*
 * Tracks which sector index is shown and animates moves between indices. Next and Previous start a
 * screen-swap animation and block input. An animation event then calls SwapScreens to set up the
 * sector and switch between the SpaceBase and Environment objects. A second event calls
 * OnAnimationComplete, which unblocks input two frames later. Index -1 is the space base and all
 * other indices share the Environment object. Moving forward from index 5, or back from
 * DefaultIndex, is allowed only after the UnlockSpace tutorial is complete.
 */
using UnityEngine;
using System.Collections;
using MelriLor.Core;

public class ItemScrollAnimation : MonoBehaviour
{
    public Animation ScreenAnimation;
    public int DefaultIndex;
    public GameObject SpaceBase;
    public GameObject Environment;

    public bool CanScrollNext
    {
        // 5 is the last environment index before wrapping to the space base at -1.
        get { return CurrentIndex != 5 || TutorialManager.Instance.IsComplete(Tutorial.TutorialType.UnlockSpace); }
    }

    public bool CanScrollPrevious
    {
        get { return CurrentIndex != DefaultIndex || TutorialManager.Instance.IsComplete(Tutorial.TutorialType.UnlockSpace); }
    }

    public int CurrentIndex
    {
        get;
        private set;
    }

    public int PreviousIndex
    {
        get;
        private set;
    }

    private void Awake()
    {
        CurrentIndex = DefaultIndex;
        PreviousIndex = DefaultIndex;
        // Setup waits for two end-of-frame points before touching the sector objects.
        StartCoroutine(InitialiseSectorTemplates());
    }

    private IEnumerator InitialiseSectorTemplates()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        SpaceBase.SetActive(false);
        Environment.SetActive(true);
        SingletonInstance<Sector>.Instance.Initialise(CurrentIndex);
    }

    public void Next()
    {
        if (!ScreenAnimation.isPlaying && CanScrollNext)
        {
            StartAnimation(CurrentIndex, 1);
        }
    }

    public void Previous()
    {
        if (!ScreenAnimation.isPlaying && CanScrollPrevious)
        {
            StartAnimation(CurrentIndex, -1);
        }
    }

    /// <summary>
    /// Indices run from -1 to 5: 6 wraps to -1, and -2 wraps to 5.
    /// </summary>
    private int WrapIndex(int index)
    {
        if (index >= 6)
        {
            return -1;
        }
        else if (index < -1)
        {
            return 5;
        }

        return index;
    }

    public void ResetPosition()
    {
        SpaceBase.SetActive(false);
        // Both objects are turned off first, so only the default index's object ends up active.
        Environment.SetActive(false);
        PreviousIndex = DefaultIndex;
        CurrentIndex = DefaultIndex;
        SetActive(CurrentIndex, true);
        SingletonInstance<Sector>.Instance.Initialise(CurrentIndex);
    }

    private void StartAnimation(int current, int delta)
    {
        // Makes sure the current screen's object is active before the animation plays.
        SetActive(CurrentIndex, true);
        PreviousIndex = CurrentIndex;
        CurrentIndex = WrapIndex(current + delta);

        // Going back plays the left-to-right swipe and going forward plays the right-to-left one;
        // stopping first restarts the clip from its start.
        if (delta < 0)
        {
            ScreenAnimation.Stop("screen_left_to_right");
            ScreenAnimation.Play("screen_left_to_right");
        }
        else if (delta > 0)
        {
            ScreenAnimation.Stop("screen_right_to_left");
            ScreenAnimation.Play("screen_right_to_left");
        }

        // Input stays blocked until the coroutine started by OnAnimationComplete unblocks it.
        ClickerGameController.Instance._clickerUIController.BlockInput();
    }

    private GameObject GetChild(int index)
    {
        // Only -1 maps to the space base; every other index uses the shared Environment object.
        if (index == -1)
        {
            return SpaceBase;
        }
        else
        {
            return Environment;
        }
    }

    private void SetActive(int index, bool active)
    {
        GameObject child = GetChild(index);
        if (child.activeSelf != active)
        {
            child.SetActive(active);
        }
    }

    /// <summary>
    /// Animation Callback: this function is called by an animation event during the screen swap twirl
    /// </summary>
    public void SwapScreens()
    {
        SingletonInstance<Sector>.Instance.Initialise(CurrentIndex);

        // A move between two environment indices keeps the same object active and only sets the
        // sector up again.
        if (GetChild(PreviousIndex) != GetChild(CurrentIndex))
        {
            SetActive(PreviousIndex, false);
            SetActive(CurrentIndex, true);
        }
    }

    /// <summary>
    /// Animation Event Callback: this function is triggered by a animation event at the end of the twirl animation
    /// </summary>
    public void OnAnimationComplete()
    {
        StartCoroutine(ReenableInput());
    }

    private IEnumerator ReenableInput()
    {
        yield return new WaitForEndOfFrame();
        // Waits for two end-of-frame points before input is unblocked.
        yield return new WaitForEndOfFrame();
        ClickerGameController.Instance._clickerUIController.UnblockInput();
    }
}
