/*
 * Runs a tappable drone that drifts across its locator and steers it through a small state
 * machine, using Unity's frame time for movement, audio fade and timeout. Each frame UpdatePresent
 * advances the timer, acts on m_state, fades the looping flight sound near the left edge, and
 * sends a Ready drone away once video ads stop being available. A tap, SetState and the video
 * callback are the only inputs from outside. PlayDroneFlyingSFX is the one place the looping sound
 * is started or stopped, so enable, disable, destroy and every exit state all go through it.
 */
using UnityEngine;
using System;

/// <summary>
/// Tappable drone that wanders left and right until its time runs out or video ads become
/// unavailable, then flies off the left edge. The state is driven from UpdatePresent: Ready, then
/// Leaving, then Left; a tap moves it to Idle, and Kill ends in Done.
/// </summary>
public class IVIPresent : FairiePresent
{
    /// <summary>
    /// Current phase. UpdatePresent reads and advances it each frame, OnTapPrize moves it to Idle,
    /// and SetState can overwrite it from outside.
    /// </summary>
    private IVIState m_state;
    public bool ShowSuperchargerText { get; set; }

    private static readonly float DroneFlyingVolume = 0.05f;

    private AudioSource DroneFlyingSFX { get; set; }

    public IVIPresent() { }

    /// <summary>
    /// Lets other code set the phase directly. Setting Kill, for example, makes the next
    /// UpdatePresent play the explosion and move on to Done.
    /// </summary>
    public void SetState(IVIState state)
    {
        m_state = state;
    }

    public override void Initialise(FairieManager manager, int sector, float aliveTime)
    {
        // The caller's aliveTime is not forwarded: the base receives float.MaxValue instead.
        base.Initialise(manager, sector, float.MaxValue);

        ClickerAnalytics.Instance.ReportCTAEvent(true, "Drone IVI", "IVI", "Premium");

        Animation.Play(WalkAnimation);
        PlayDroneFlyingSFX(true);
    }

    public override void UpdatePresent()
    {
        // While the prize is disabled nothing advances, not even the timer.
        if (!m_prizeEnabled)
        {
            return;
        }
        
        m_currentTimer += Time.deltaTime;

        // Only a Ready (flying) drone times out. Idle (popup open) and the terminal states are never
        // pushed back to Leaving by this timer.
        if ((m_currentTimer >= AliveTime) && (m_state == IVIState.Ready))
        {
            m_state = IVIState.Leaving;
            return;
        }

        if (m_state == IVIState.Ready)
        {
            RectTransform rt = transform as RectTransform;
            if (rt != null)
            {
                // The leg's direction comes from the current start and target anchors. Both anchor
                // edges move by the same step, so the rect's width is kept. For example, Speed 0.5
                // at 60 fps moves about 0.0083 per frame.
                float direction = Mathf.Sign(m_targetAnchor - m_startAnchor);
                float posIncr = direction * Speed * Time.deltaTime;

                rt.anchorMin = rt.anchorMin.SetX(rt.anchorMin.x + posIncr);
                rt.anchorMax = rt.anchorMax.SetX(rt.anchorMax.x + posIncr);

                // The leg ends once the distance from the start exceeds the leg's length. The next
                // target is drawn inside the range inset by InitialAnchor on both sides, and a
                // draw closer than 2 × Speed is retried. After 20 retries the last draw is kept
                // even if it is short.
                if (Mathf.Abs(rt.anchorMin.x - m_startAnchor) > Mathf.Abs(m_targetAnchor - m_startAnchor))
                {
                    m_startAnchor = rt.anchorMin.x;
                    m_targetAnchor = UnityEngine.Random.Range(MinAnchor + Mathf.Abs(InitialAnchor), MaxAnchor - Mathf.Abs(InitialAnchor));
                    int iCount = 0;
                    while (Mathf.Abs(m_targetAnchor - m_startAnchor) < (2.0f * Speed) && (iCount < 20))
                    {
                        iCount++;
                        m_targetAnchor = UnityEngine.Random.Range(MinAnchor + Mathf.Abs(InitialAnchor), MaxAnchor - Mathf.Abs(InitialAnchor));
                    }
                }

                // Flips the sprite to face its travel direction. The direction was computed before
                // any retarget, so a turn shows one frame later. A zero direction falls back to 1.
                float scale = (direction == 0) ? 1.0f : direction;
                rt.localScale = rt.localScale.SetX(scale);
            }
        }
        else if (m_state == IVIState.Leaving)
        {
            m_targetAnchor = MinAnchor * 2.0f;

            RectTransform rt = transform as RectTransform;
            if (rt != null)
            {
                // Leaving ignores the wander targets and always moves left, facing left, until the
                // left anchor passes -2 × MinAnchor.
                float posIncr = Speed * Time.deltaTime;

                rt.anchorMin = rt.anchorMin.SetX(rt.anchorMin.x - posIncr);
                rt.anchorMax = rt.anchorMax.SetX(rt.anchorMax.x - posIncr);
                rt.localScale = rt.localScale.SetX(-1.0f);

                if (rt.anchorMin.x < -MinAnchor * 2.0f)
                {
                    m_state = IVIState.Left;
                }
            }
        }
        else if (m_state == IVIState.Left)
        {
            KillNoAnimation();
            PlayDroneFlyingSFX(false);
        }
        else if (m_state == IVIState.Kill)
        {
            // Kill(true) runs once, because the state moves to Done straight away. Only then is
            // the flight loop stopped and the explosion played.
            Kill(true);
            m_state = IVIState.Done;

            PlayDroneFlyingSFX(false);
            SoundManager.Instance.PlaySoundType(ClickerSound.droneExplode, 0.2f);
        }

        // Audio update
        if (DroneFlyingSFX != null)
        {
            RectTransform rt = transform as RectTransform;

            if (rt != null && rt.anchorMin.x < MinAnchor)
            {
                // Fades the loop out as the drone crosses MinAnchor. With a positive MinAnchor of
                // 0.1 and x = 0.05 the volume is 0.5 × 0.05 = 0.025, and any x ≤ 0 gives silence.
                float vol = rt.anchorMin.x / MinAnchor;
                DroneFlyingSFX.volume = Mathf.Clamp(vol, 0.0f, 1.0f) * DroneFlyingVolume;
            }
        }

        // Video not available.
        if ((SingletonInstance<AdvertisingManager>.Instance.VideoAvailable == false) && (m_state == IVIState.Ready))
        {
            m_state = IVIState.Leaving;
        }
    }

    private void OnEnable()
    {
        Debug.Log("IVPresent OnEnable");

        PlayDroneFlyingSFX(true);
    }

    private void OnDisable()
    {
        Debug.Log("IVPresent OnDisable");

        PlayDroneFlyingSFX(false);
    }

    private void PlayDroneFlyingSFX(bool play)
    {
        // Starting requires an active object and no loop already held, so repeated calls never
        // stack a second loop.
        if (play && gameObject.activeInHierarchy)
        {
            Debug.Log("IVPresent play");

            if (DroneFlyingSFX == null)
            {
                DroneFlyingSFX = SoundManager.Instance.PlaySoundType(ClickerSound.droneFlying, true, DroneFlyingVolume);
            }
        }
        else if (!play)
        {
            Debug.Log("IVPresent !play");

            // Stopping goes by sound type through SoundManager, which is checked for null because
            // this also runs from OnDisable and OnDestroy. The held source is muted and its
            // reference dropped, so a later play starts a fresh loop.
            if (SoundManager.Instance != null)
            {
                SoundManager.Instance.StopSound(ClickerSound.droneFlying);
            }

            if (DroneFlyingSFX != null)
            {
                DroneFlyingSFX.volume = 0.0f;
            }
            DroneFlyingSFX = null;
        }
    }

    private void OnDestroy()
    {
        PlayDroneFlyingSFX(false);
    }

    public void EnableDeathParticles()
    {
        // The particle text stays empty unless ShowSuperchargerText was set.
        string powerupText = string.Empty;
        if (ShowSuperchargerText)
        {
            powerupText = LocalizationManager.Instance.GetLocalizedText("Video_Drone_UltraMegaSuperCharger", "UltraMega SuperCharger!");
        }

        Manager.CreateParticles(ClickerConstants.Prize.Video, Manager.HitParticleTemplates, ParticlesLocator, SectorIndex, powerupText);
    }

    public override void OnTapPrize()
    {
        // Only a Ready or Leaving drone responds. Idle halts both movement and the timeout, and
        // the popup is given this drone before it is shown.
        if ((m_state == IVIState.Ready) || (m_state == IVIState.Leaving))
        {
            m_state = IVIState.Idle;

            SingletonInstance<IviPopup>.Instance.SetIviPresent(this);
            SingletonInstance<IviPopup>.Instance.ShowIviPopup();
        }
    }

    override protected Transform GetLocator(int sector)
    {
        // The sector argument is ignored, so every sector shares one locator.
        return SingletonInstance<Sector>.Instance.IviLocator;
    }

    public void OnVideoWatchStart()
    {
        PlayDroneFlyingSFX(false);
    }
}
