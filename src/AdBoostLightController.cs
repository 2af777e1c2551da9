/*
 * Animates the bulbs around the wheel in two modes that FixedUpdate advances by flag. The spin
 * chase keeps four bulbs of lights lit and steps each one index down every 0.1 s, wrapping below
 * zero. The reward show flips every bulb of the four corner groups, plus the globe, every 0.2 s.
 * ResetLights turns everything off, restores the start indexes and clears both flags, and both
 * StartSpinLights and StopSpinLights go through it. The two modes share lightMoveTimer.
 */
using System.Collections.Generic;
using UnityEngine;

public class AdBoostLightController : MonoBehaviour
{
    public GameObject glowGlobe;

    public GameObject glowArrow;

    public List<GameObject> lights;

    public List<GameObject> upperLeftLights;

    public List<GameObject> lowerLeftLights;

    public List<GameObject> upperRightLights;

    public List<GameObject> lowerRightLights;

    private bool spinLightShowStarted = false;

    private bool rewardLightShowStarted = false;

    float lightMoveTimer = 0;
    /// <summary>
    /// Start positions of the four chase bulbs, spaced 5, 4 and 5 apart. lights needs at least 18
    /// entries, or indexing throws.
    /// </summary>
    int firstLightIndex = 3;
    int secondLightIndex = 8;
    int thirdLightIndex = 12;
    int fourthLightIndex = 17;
    float lightMoveSpeed = 0.1f;

    private void Start()
    {
        SetLightsOff();
    }

    void FixedUpdate()
    {
        if(spinLightShowStarted)
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step, so with a 0.02 s step the
            // chase moves every 5 calls. If both flags are set, each block adds to the shared
            // timer and whichever fires first zeroes it.
            lightMoveTimer += Time.deltaTime;
            if(lightMoveTimer >= lightMoveSpeed)
            {
                MoveLights();
                lightMoveTimer = 0;
            }
        }

        if(rewardLightShowStarted)
        {
            lightMoveTimer += Time.deltaTime;
            if(lightMoveTimer >= 0.2f)
            {
                UpdateRewardLightShow();
                lightMoveTimer = 0;
            }
        }
    }

    void SetLightsOff()
    {
        if(glowGlobe != null)
            glowGlobe.SetActive(false);
        if(glowArrow != null)
            glowArrow.SetActive(false);

        if(lights != null)
        {
            // Unassigned lists are skipped, but their entries are used without null checks.
            for(int i = 0; i < lights.Count; ++i)
            {
                lights[i].SetActive(false);
            }
        }

        if(upperLeftLights != null)
        {
            for(int i = 0; i < upperLeftLights.Count; ++i)
            {
                upperLeftLights[i].SetActive(false);
            }
        }

        if(upperRightLights != null)
        {
            for(int i = 0; i < upperRightLights.Count; ++i)
            {
                upperRightLights[i].SetActive(false);
            }
        }

        if(lowerLeftLights != null)
        {
            for(int i = 0; i < lowerLeftLights.Count; ++i)
            {
                lowerLeftLights[i].SetActive(false);
            }
        }

        if(lowerRightLights != null)
        {
            for(int i = 0; i < lowerRightLights.Count; ++i)
            {
                lowerRightLights[i].SetActive(false);
            }
        }

    }

    public void ResetLights()
    {
        SetLightsOff();
        // Restoring the start indexes makes every spin begin with the same pattern.
        firstLightIndex = 3;
        secondLightIndex = 8;
        thirdLightIndex = 12;
        fourthLightIndex = 17;

        spinLightShowStarted = false;
        rewardLightShowStarted = false;
    }

    public void StartSpinLights()
    {
        ResetLights();

        spinLightShowStarted = true;

        var firstLight = lights[firstLightIndex];
        var secondLight = lights[secondLightIndex];
        var thirdLight = lights[thirdLightIndex];
        var fourthLight = lights[fourthLightIndex];

        if(firstLight != null && secondLight != null)
        {
            firstLight.SetActive(true);
            secondLight.SetActive(true);
            thirdLight.SetActive(true);
            fourthLight.SetActive(true);

            spinLightShowStarted = true;
        }
    }

    public void StopSpinLights()
    {
        ResetLights();
    }

    public void MoveLights()
    {
        if(lights != null)
        {
            var firstLight = lights[firstLightIndex];
            var secondLight = lights[secondLightIndex];
            var thirdLight = lights[thirdLightIndex];
            var fourthLight = lights[fourthLightIndex];

            if(firstLight != null && secondLight != null)
            {
                firstLight.SetActive(false);
                secondLight.SetActive(false);
                thirdLight.SetActive(false);
                fourthLight.SetActive(false);
            }

            // Bulbs step toward lower indexes. With 20 bulbs, an index at 0 becomes -1 and wraps
            // to 19.
            --firstLightIndex;
            --secondLightIndex;
            --thirdLightIndex;
            --fourthLightIndex;

            // Each index wraps on its own, and since all four step together, their spacing around
            // the ring stays the same.
            if(firstLightIndex < 0)
            {
                firstLightIndex = lights.Count - 1;
            }

            if(secondLightIndex < 0)
            {
                secondLightIndex = lights.Count - 1;
            }

            if(thirdLightIndex < 0)
            {
                thirdLightIndex = lights.Count - 1;
            }

            if(fourthLightIndex < 0)
            {
                fourthLightIndex = lights.Count - 1;
            }

            firstLight = lights[firstLightIndex];
            secondLight = lights[secondLightIndex];
            thirdLight = lights[thirdLightIndex];
            fourthLight = lights[fourthLightIndex];

            if(firstLight != null && secondLight != null)
            {
                firstLight.SetActive(true);
                secondLight.SetActive(true);
                thirdLight.SetActive(true);
                fourthLight.SetActive(true);
            }
        }
    }

    public void ShowRewardLights(bool show)
    {
        // The reward flag is set whatever show is, and show only controls the arrow. The spin flag
        // is left as it is.
        rewardLightShowStarted = true;

        if(glowArrow != null)
            glowArrow.SetActive(show);

        // Only upper-left and lower-right are lit here. If the other two groups start off, as
        // after ResetLights, each later toggle swaps which diagonal is lit.
        if(upperLeftLights != null)
        {
            for(int i = 0; i < upperLeftLights.Count; ++i)
            {
                upperLeftLights[i].SetActive(true);
            }
        }

        if(lowerRightLights != null)
        {
            for(int i = 0; i < lowerRightLights.Count; ++i)
            {
                lowerRightLights[i].SetActive(true);
            }
        }

        if(glowGlobe != null)
            glowGlobe.SetActive(true);
    }

    private void UpdateRewardLightShow()
    {
        if(upperLeftLights != null)
        {
            for(int i = 0; i < upperLeftLights.Count; ++i)
            {
                // Each bulb flips from its own current state rather than being set to a pattern,
                // so the alternation follows whatever ShowRewardLights left. The arrow is not
                // toggled.
                upperLeftLights[i].SetActive(!upperLeftLights[i].activeSelf);
            }
        }

        if(upperRightLights != null)
        {
            for(int i = 0; i < upperRightLights.Count; ++i)
            {
                upperRightLights[i].SetActive(!upperRightLights[i].activeSelf);
            }
        }

        if(lowerLeftLights != null)
        {
            for(int i = 0; i < lowerLeftLights.Count; ++i)
            {
                lowerLeftLights[i].SetActive(!lowerLeftLights[i].activeSelf);
            }
        }

        if(lowerRightLights != null)
        {
            for(int i = 0; i < lowerRightLights.Count; ++i)
            {
                lowerRightLights[i].SetActive(!lowerRightLights[i].activeSelf);
            }
        }

        if(glowGlobe != null)
            glowGlobe.SetActive(!glowGlobe.activeSelf);
    }
}
