using UnityEngine;

/// <summary>
/// Class to handle the blinking lights animation for the top bar. Will either be used for new cloud saves or
/// for an update in the lights of some of the buttons.
/// </summary>
public class ClickerTopBarLights : MonoBehaviour
{
    public int totalBlinks = 3;      // The number of blinks to perform for the light animation
    public float blinkTimer = 0.5f; // How long between each blink

    public GameObject lightGroupObject;
    public GameObject firstGroup;   // The first group of lights
    public GameObject secondGroup;  // The second group of lights

    private bool _isShowing;        // Determines whether we have started the show or not
    private float _currentTimer;    // How long since the last blink
    private int _currentBlinks;     // How many blinks performed so far in the animation

    private static ClickerTopBarLights _instance;

    /// <summary>
    /// Use singleton pattern since we don't need multiple ClickerTopBarLights
    /// </summary>
    public static ClickerTopBarLights Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ClickerTopBarLights>();
            }

            return _instance;
        }
    }

    /// <summary>
    /// Unity step method called during the fixed frame rate
    /// </summary>
    private void FixedUpdate()
    {
        // Make sure we are enabled
        if (_isShowing)
        {
            // Time is counted in fixed steps, so blink timing follows the physics rate and not the
            // render rate.
            _currentTimer += Time.fixedDeltaTime;

            // If we should blink some more and the timer is up, blink again
            if (_currentBlinks < totalBlinks && _currentTimer >= blinkTimer)
            {
                BlinkLights();
                _currentTimer = 0f;
            }

            // End the light show if we have performed all of our blinks
            if (_currentBlinks >= totalBlinks && _currentTimer >= blinkTimer)
            {
                EndLightShow();
            }
        }
    }

    /// <summary>
    /// Method to start the light show. Will start the process and blink the lights
    /// several times
    /// </summary>
    public void DoLightShow()
    {
        // Check that everything is set up, and only allow one light show at a time
        if (lightGroupObject != null && firstGroup != null && secondGroup != null && !_isShowing)
        {
            // Get the first group of lights, and set up the counters for the show
            lightGroupObject.SetActive(true);
            firstGroup.SetActive(true);
            secondGroup.SetActive(false);
            _currentTimer = 0f;
            _currentBlinks = 0;
            // The initial setup counts as the first blink, so totalBlinks includes it.
            _currentBlinks++;
            _isShowing = true;  // Mark that the light show is going on
        }
    }

    /// <summary>
    /// Helper method to end the light show after the required amount of blinks
    /// </summary>
    private void EndLightShow()
    {
        // Make sure we are set up, and disable the lights
        if (lightGroupObject != null)
        {
            lightGroupObject.SetActive(false);
        }

        _isShowing = false; // The light show is over
    }

    /// <summary>
    /// Helper method to blink the lights
    /// </summary>
    private void BlinkLights()
    {
        // Make sure we are set up, and blink the lights
        if (secondGroup != null)
        {
            // Toggles the group instead of setting it, so an odd or even blink count decides the
            // final state before it is hidden.
            secondGroup.SetActive(!secondGroup.activeSelf);
        }

        // Counts even when secondGroup is missing, so the show still ends.
        _currentBlinks++;
    }
}
