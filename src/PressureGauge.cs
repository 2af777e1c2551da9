/*
 * Drives a bonus-multiplier wheel. A spin picks a zone, turns the arrow several times to a random
 * angle inside that zone, then lights the zone and hands off to the AdBoostController on the same
 * object. State is shared with the AdBoostManager singleton: its CurrentMultiplier and
 * ExtraMultiplier decide which zone glows and which Animator states play, and its events call back
 * into this component. StartAnimation must run before Update moves the arrow, because an
 * ElapsedTime of -1 means idle and 0 starts the spin. The wheel type adds 1 to every zone's
 * multiplier and selects the matching ZoneStyle colours and segment numbers, which SetWheelType
 * broadcasts to listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AdBoostController))]
public class PressureGauge : MonoBehaviour
{
    public enum WheelType
    {
        Regular,
        Augmented
    }
    
    [Serializable]
    public class Zone
    {
        public int BaseMultiplier = 1;
        /// <summary>
        /// SetWheelType sets this to 1 on an Augmented wheel and 0 on a Regular one.
        /// </summary>
        public int BonusMultiplier
        {
            get; set;
        }
        /// <summary>
        /// This sum is what gets compared with AdBoostManager values and ZoneStyle entries, e.g. a
        /// BaseMultiplier of 3 on an Augmented wheel gives 4.
        /// </summary>
        public int Multiplier
        {
            get{ return BaseMultiplier + BonusMultiplier; }
        }
        
        public Text MultiplierText;
        public Image[] Colourables;
        public GameObject Glow;
        
        /// <summary>
        /// FromAngle and ToAngle bound the arrow's local Z rotation for this zone, and a spin lands
        /// inside them after AnglePadding is taken off each side.
        /// </summary>
        [Tooltip("In degrees")]
        public float FromAngle;

        [Tooltip("In degrees")]
        public float ToAngle;
        
    }

    /// <summary>
    /// Found by Multiplier plus WheelType in GetZoneStyle, and by Segment plus WheelType in the
    /// segment colourables. Segment builds the two-digit Animator names, e.g. 2 gives "segment02".
    /// </summary>
    [Serializable]
    public class ZoneStyle
    {
        public WheelType WheelType;
        public int Multiplier;
        public int Segment;
        public Color Colour;
    }

    /// <summary>
    /// A negative value means no spin is running, and Update only moves the arrow while this is 0
    /// or more.
    /// </summary>
    private float ElapsedTime { get; set; }

    [Header("Zone Styles")]
    public ZoneStyle[] ZoneStyles;
    
    public Color ActiveMultiplierColour;
    public Color InactiveMultiplierColour;

    [Header("Zone Data")]
    public Zone[] ZoneData;

    public Zone ChosenZone { get; private set; }
    /// <summary>
    /// Includes whole extra turns, so it is usually far above 360.
    /// </summary>
    private float ChosenEndAngle { get; set; }

    // Animation params
    [Header("Animation Parameters")]
    public Transform Arrow;
    public Animator Animator;
    public AnimationCurve AnimationCurve;
    public float AnimationTime;
    public int AnimationNumSpins;
    /// <summary>
    /// This is both the arrow's resting angle and the start of each spin's lerp, and after every
    /// spin it becomes the normalised end angle, so the next spin begins where the arrow stopped.
    /// </summary>
    public float StartAngle;
    public float AnglePadding;

    /// <summary>
    /// Raised once per finished spin with the chosen zone's segment number.
    /// </summary>
    public Action<int> OnSegmentActivated;
    public Action<ZoneStyle[], WheelType> OnWheelTypeChanged;

    /// <summary>
    /// On the very first spin, the zone whose BaseMultiplier equals this value is chosen instead of
    /// a random one.
    /// </summary>
    public int NUFTargetMultiplier = 4;

    private WheelType CurrentWheelType { get; set; }
    /// <summary>
    /// Latched true by SetSegmentState once the zone matching the current multiplier has been lit,
    /// and this class never clears it, so later OnEnable calls only replay that segment's idle
    /// state.
    /// </summary>
    private bool MultiplierSet { get; set; }

    /// <summary>
    /// Runs on enable and again at the start of every spin. The extra-multiplier handler is removed
    /// before being added, so repeated calls keep a single subscription.
    /// </summary>
    void OnEnable()
    {
        // Setting -1 halts any spin in Update; StartAnimation sets 0 after this call returns.
        ElapsedTime = -1.0f;
        ChosenZone = null;

        AdBoostManager adBoost = AdBoostManager.Instance;
        adBoost.onExtraMultiplierChanged -= OnExtraMultiplierChanged;
        adBoost.onExtraMultiplierChanged += OnExtraMultiplierChanged;

        if (!MultiplierSet)
        {
            Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, StartAngle);
            
            //resets segments to make sure they are set to the correct completed or idle states
            ResetWheelState(true);
            
            // Must come before SetSegmentState, because it sets CurrentWheelType and every zone's
            // BonusMultiplier, which the matching there relies on.
            SetWheelType();
            SetSegmentState(true);
            // OnMultiplierChanged removes itself after its first call, so this reacts to one
            // change only.
            adBoost.onMultiplierChanged += OnMultiplierChanged;

            // Update arrow position to be pointing at the current best bonus
            if (adBoost.CurrentMultiplier > 1)
            {
                foreach (Zone zone in ZoneData)
                {
                    if (zone.Multiplier == adBoost.CurrentMultiplier)
                    {
                        // Points the arrow just inside the lower edge of the zone already won,
                        // e.g. FromAngle 90 with padding 10 gives 100 degrees.
                        Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, zone.FromAngle + AnglePadding);
                        break;
                    }
                }
            }
        }
        else
        {
            // When the multiplier was already set, the idle animation is replayed for the first
            // style matching the current multiplier and wheel type.
            for (int i = 0; i < ZoneStyles.Length; ++i)
            {
                ZoneStyle style = ZoneStyles[i];
                if (adBoost.CurrentMultiplier == style.Multiplier && style.WheelType == CurrentWheelType)
                {
                    string segmentString = string.Format("gauge_segment_{0:D2}_idle", style.Segment);
                    Animator.Play(segmentString);
                    break;
                }
            }
        }

        // The extra multiplier takes priority: above 1, the boost state plays whatever the base
        // multiplier is.
        if (AdBoostManager.Instance.ExtraMultiplier > 1)
        {
            Animator.Play("gauge_IVI_boost");
            Animator.SetBool("IVIdrone_active", true);
        }
        else if (AdBoostManager.Instance.CurrentMultiplier > 1)
        {
            Animator.Play("gauge_active_complete_idle");
            Animator.SetBool("IVIdrone_active", false);
        }
    }

    void OnDestroy()
    {
        AdBoostManager.Instance.onExtraMultiplierChanged -= OnExtraMultiplierChanged;
    }

    void OnExtraMultiplierChanged()
    {
        // ExtraMultiplier returning to 1 means the boost ended; the base segment is kept if one
        // was won, otherwise the whole wheel is reset with a trigger.
        if (AdBoostManager.Instance.ExtraMultiplier == 1)
        {
            // So that we don't get weird blink on current base segment
            if (AdBoostManager.Instance.CurrentMultiplier > 1)
            {
                Animator.SetBool("IVIdrone_active", false);
            }
            // Reset segments back to base once boost is shut down
            else
            {
                ResetWheelState(false);
            }
        }
        else
        {
            Animator.SetBool("IVIdrone_active", true);
        }
    }

    void OnMultiplierChanged()
    {
        AdBoostManager.Instance.onMultiplierChanged -= OnMultiplierChanged;
        // Passing false fires a "segmentNN" trigger instead of jumping straight to the idle state.
        SetSegmentState(false);
    }

    void SetSegmentState(bool instant)
    {
        AdBoostManager adBoost = AdBoostManager.Instance;

        for (int i = 0; i < ZoneData.Length; ++i)
        {
            Zone zone = ZoneData[i];
            // Only the first zone whose multiplier equals CurrentMultiplier is lit, and only while
            // MultiplierSet is false. If none match, nothing changes and the latch stays false.
            if (adBoost.CurrentMultiplier == zone.Multiplier && !MultiplierSet)
            {
                MultiplierSet = true;

                zone.Glow.SetActive(true);
                zone.MultiplierText.color = ActiveMultiplierColour;

                ZoneStyle style = GetZoneStyle(zone, CurrentWheelType);
                if (style != null)
                {
                    if (instant)
                    {
                        string segment = string.Format("gauge_segment_{0:D2}_idle", style.Segment);
                        Animator.Play(segment);
                    }
                    else
                    {
                        string trigger = string.Format("segment{0:D2}", style.Segment);
                        Animator.SetTrigger(trigger);
                    }
                }

                break;
            }
        }
    }

    void ResetWheelState (bool instant = true)
    {
        for (int i = 0; i < ZoneData.Length; ++i)
        {
            Zone zone = ZoneData[i];
            // Dims every zone before playing the setup state (or firing the reset trigger);
            // "gauge_segments_empty" is played in both cases.
            zone.Glow.SetActive(false);
            zone.MultiplierText.color = InactiveMultiplierColour;
        }
        
        if (instant)
        {
            Animator.Play("gauge_setup");
        }
        else
        {
            Animator.SetTrigger ("reset_segments");
        }

        Animator.Play ("gauge_segments_empty");
        Animator.SetBool("IVIdrone_active", false);
    }

    void SetGlowState(bool enabled)
    {
        for (int i = 0; i < ZoneData.Length; ++i)
        {
            Zone zone = ZoneData[i];
            zone.Glow.SetActive(enabled);
        }
    }

    public void StartAnimation()
    {
        // Clears the previous chosen zone and elapsed time, and reapplies wheel type and segment
        // state, before a new zone is picked.
        OnEnable();

        // Before HasSpunWheelOnce is set, the spin is forced onto the zone whose BaseMultiplier
        // equals NUFTargetMultiplier; after that GetRandom picks from ZoneData.
        if (!AdBoostManager.Instance.HasSpunWheelOnce)
        {
            for (int i = 0; i < ZoneData.Length; ++i)
            {
                Zone zone = ZoneData[i];
                if (zone.BaseMultiplier == NUFTargetMultiplier)
                {
                    ChosenZone = zone;
                    break;
                }
            }
        }
        else
        {
            ChosenZone = ZoneData.GetRandom();
        }
		
        // The manager learns the winning multiplier now, before the arrow animation starts.
        AdBoostManager.Instance.ChoseZoneFunction(ChosenZone.Multiplier);

        ElapsedTime = 0.0f;
        // Example: 3 spins and a zone from 90 to 180 with padding 10 gives 1080 plus a value in
        // 100..170, such as 1215.
        ChosenEndAngle = AnimationNumSpins * 360.0f + UnityEngine.Random.Range(ChosenZone.FromAngle + AnglePadding, ChosenZone.ToAngle - AnglePadding);
        
        Animator.Play("gauge_setup");

        Animator.Play("gauge_segments_empty");
        Animator.SetTrigger("gauge_activate");
        // Clears segment triggers left over from an earlier spin so none fires while this spin
        // plays.
        Animator.ResetTrigger ("segment01");
        Animator.ResetTrigger ("segment02");
        Animator.ResetTrigger ("segment03");

        ResetWheelState (true);

        // All zones glow during the spin; Update turns them off and relights only the chosen one
        // when it ends.
        SetGlowState (true);
    }

    void Update()
    {
        if (ElapsedTime >= 0.0f)
        {
            ElapsedTime += Time.deltaTime;

            // Normalised time runs 0..1 and the curve turns it into progress, e.g. 2 s into a 4 s
            // spin evaluates the curve at 0.5.
            float param = Mathf.Clamp(ElapsedTime / AnimationTime, 0.0f, 1.0f);
            float curveParam = AnimationCurve.Evaluate(param);

            // The lerp uses the unwrapped end angle, so the extra whole turns show as visible
            // spins.
            float angle = Mathf.Lerp(StartAngle, ChosenEndAngle, curveParam);
            Arrow.localRotation = Quaternion.Euler(0.0f, 0.0f, angle);

            if (ElapsedTime >= AnimationTime)
            {
                AdBoostManager.Instance.HasSpunWheelOnce = true;

                ElapsedTime = -1.0f;
                // Example: an end angle of 1215 becomes a StartAngle of 135.
                StartAngle = NormaliseAngle(ChosenEndAngle);

                Animator.SetTrigger("gauge_activate_complete");

                ZoneStyle style = GetZoneStyle(ChosenZone, CurrentWheelType);
                string trigger = string.Format("segment{0:D2}", style.Segment);
                Animator.SetTrigger(trigger);

                SetGlowState(false);
                // After every glow is switched off, only the chosen zone is relit with the active
                // text colour.
                ChosenZone.MultiplierText.color = ActiveMultiplierColour;

                ChosenZone.Glow.SetActive(true);

                if (OnSegmentActivated != null)
                {
                    OnSegmentActivated(style.Segment);
                }

                AdBoostController abc = GetComponent<AdBoostController>();
                if (abc != null)
                {
                    // The completion callback and the win sound only happen when an
                    // AdBoostController is found on this object.
                    abc.OnAnimationComplete();

                    SoundManager.Instance.PlaySoundType(ClickerSound.wheelBigWin, 0.225f, true, true);
                }     
            } 
        }
    }

    /// <summary>
    /// A negative angle gets 360 added once before the modulo, e.g. -30 returns 330 and 1215
    /// returns 135.
    /// </summary>
    private float NormaliseAngle(float angle)
    {
        if (angle < 0)
        {
            angle += 360.0f;
        }

        angle %= 360.0f;
        return angle;
    }

	public void SetWheelType()
	{
		// Augmented is chosen when the game controller reports HasBought4xWheel, otherwise
		// Regular.
		SetWheelType (ClickerGameController.Instance.HasBought4xWheel ? WheelType.Augmented : WheelType.Regular );
	}

    public void SetWheelType(WheelType type)
    {
        CurrentWheelType = type;
        for (int i = 0; i < ZoneData.Length; ++i)
        {
            Zone zone = ZoneData[i];

            zone.BonusMultiplier = CurrentWheelType == WheelType.Augmented ? 1 : 0;
            // While ExtraMultiplier is above 1, every zone shows that value instead of its own,
            // e.g. 5 shows "5x" on all zones. The size tag is Unity rich text.
            zone.MultiplierText.text = string.Format("{0}<size=30>x</size>", AdBoostManager.Instance.ExtraMultiplier <= 1 ? zone.Multiplier : AdBoostManager.Instance.ExtraMultiplier);

            ZoneStyle style = GetZoneStyle(zone, CurrentWheelType);
            // A zone with no style for this wheel type keeps its current colours.
            if (style != null)
            {
                for (int e = 0; e < zone.Colourables.Length; ++e)
                {
                    zone.Colourables[e].color = style.Colour;
                }
            }
        }

        if (OnWheelTypeChanged != null)
        {
            OnWheelTypeChanged(ZoneStyles, CurrentWheelType);
        }
    }

    /// <summary>
    /// Returns the first style whose Multiplier and wheel type both match, or null if none does.
    /// The result depends on BonusMultiplier having been set for the current wheel.
    /// </summary>
    public ZoneStyle GetZoneStyle(Zone zone, WheelType wheel)
    {
        for (int i = 0; i < ZoneStyles.Length; ++i)
        {
            if (ZoneStyles[i].Multiplier == zone.Multiplier && ZoneStyles[i].WheelType == wheel)
            {
                return ZoneStyles[i];
            }
        }

        return null;
    }
}
