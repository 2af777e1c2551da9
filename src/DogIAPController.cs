/*
 * Drives a purchasable companion dog that hunts fairies in the current sector through a
 * three-state machine run from Update. Idle counts down a cooldown, then looks for the earliest
 * spawned fairy inside the chase bounds. Chasing walks the dog horizontally toward it until it is
 * within attack distance. Attacking leaps forward until the animator reaches an idle clip.
 * SetState is where entering a state resets the target, speed and sounds, so state changes should
 * go through it. The room culler's visibility callback hides the sprites, and m_isVisible gates
 * the walking and attack sounds.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DogIAPController : MonoBehaviour
{
    // Inspector Variables
    [SerializeField] public float DogMoveSpeed = 0.35f;
    [SerializeField] public float DogLeapSpeed = 0.45f;
    /// <summary>
    /// Cooldown in seconds, loaded into m_nextAttackIn whenever the dog enters Idle; at the default
    /// 1.2 the dog waits about 72 frames at 60 fps before searching again.
    /// </summary>
    [SerializeField] public float DogAttackAttackDelaySpeed = 1.2f;
    /// <summary>
    /// Compared with the full 3D world distance between dog and fairy, vertical offset included,
    /// not just the horizontal gap.
    /// </summary>
    [SerializeField] public float DogAttackDistance = 5.0f;

    /// <summary>
    /// Only the x positions of these two bounds are used: a fairy is chased only when its x lies
    /// between them, inclusive.
    /// </summary>
    [SerializeField] public RectTransform MinChasePosition;
    [SerializeField] public RectTransform MaxChasePosition;
    [SerializeField] public PopupLauncher PopupLauncher;

    [SerializeField] public GameObject DogContainer;
    [SerializeField] public GameObject KennelContainer;
    [SerializeField] public RoomCullIfOffscreen RoomCuller;
    [SerializeField] public Animator DogAnimator;
    [SerializeField] public Animator DogHouseAnimator;

    [Header("Audio")]
    [SerializeField] public AudioClip[] attackAudio;
    [SerializeField] public AudioClip[] barkAudio;
    [SerializeField] public AudioClip walkingAudio;

    [SerializeField] public float attackVolume = 0.075f;
    [SerializeField] public float barkVolume = 0.075f;
    [SerializeField] public float walkingVolume = 0.075f;

    // States
    private AudioSource m_walkingAudioSource;
    private AudioSource m_tapAudioSource;
    private enum DogState { Idle, Chasing, Attacking };

    float m_nextAttackIn = 0;
    /// <summary>
    /// Sector the chase started in, or -1 when no chase is running; ChaseFairy gives up once the
    /// active sector stops matching it.
    /// </summary>
    int m_fairySectorIndex = -1;
    FairiePresent m_fairyToChase;
    String m_cachedAnimation;
    float m_dogMoveSpeed;

    DogState m_dogState = DogState.Idle;

    /// <summary>
    /// False until the culler first reports visibility, so no walking or attack sound plays before
    /// then.
    /// </summary>
    [NonSerialized] bool m_isVisible;
    [NonSerialized] SpriteRenderer[] m_renderers;

    void OnEnable()
    {
    }

    void Awake()
    {
        // Set the inital state
        SetState(DogState.Idle);
    }

    void Start()
    {
        // RoomCuller must be assigned in the inspector, since it is dereferenced here without a
        // check.
        RoomCuller.OnActiveStateChanged += RoomCullingChanged;
    }

    void RoomCullingChanged(bool visible)
    {
        if (m_renderers == null)
        {
            // Collected on the first callback, inactive children included, and reused for every
            // later toggle.
            m_renderers = GetComponentsInChildren<SpriteRenderer>(true);
        }

        // Toggle the renderer(s)
        for (int i = 0; i < m_renderers.Length; i++)
        {
            m_renderers[i].enabled = visible;
        }

        // Toggle the sounds - since OnEnable isn't called...
        if (!visible)
        {
            // Going off screen silences the walking loop; coming back asks for it again only while
            // the dog is chasing.
            StopWalkingSound();
        }
        else
        {
            if (visible && m_dogState == DogState.Chasing)
            {
                StartWalkingSound();
            }
        }

        // Store this off for future use
        m_isVisible = visible;
    }

    void Update()
    {
        // Runs every frame before the purchase check: the house child is shown unless ads were
        // removed. The path DogHouse/char_present_dog_house must exist under this object, since
        // Find returns null otherwise.
        if (!AdUtils.getIsRemoveAd())
        {
            gameObject.transform.Find("DogHouse").Find("char_present_dog_house").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("DogHouse").Find("char_present_dog_house").gameObject.SetActive(false);
        }
        // Nothing below runs, the cooldown included, until the dog is both purchased and enabled.
        if (!DogCompanionManager.Instance.IsPuchased || !DogCompanionManager.Instance.IsEnabled)
        {
            return;
        }
        switch (m_dogState)
        {
            case DogState.Idle:
                {
                    Idle();
                }
                break;

            case DogState.Chasing:
                {
                    ChaseFairy();
                }
                break;

            case DogState.Attacking:
                {
                    Attacking();
                }
                break;
        }
    }

    private void Idle()
    {
        // Counts down the cooldown set by SetState(Idle). Once it reaches zero, FindFairy is
        // polled every frame while no target is held, because a rejected fairy leaves
        // m_fairyToChase null.
        if (m_nextAttackIn > 0)
        {
            m_nextAttackIn -= Time.deltaTime;
        }
        else if (m_fairyToChase == null)
        {
            FindFairy();
        }
    }

    private void ChaseFairy()
    {
        // A destroyed fairy compares equal to null under Unity's object rules, so a despawned
        // target and a sector switch both abandon the chase and restart the cooldown.
        if (m_fairyToChase == null || Sector.Instance.SectorIndex != m_fairySectorIndex)
        {
            SetState(DogState.Idle);
            DogAnimator.SetTrigger("Idle");
            return;
        }

		//// Make the dog face the correct way regardless of where the fairy is
        bool isFairyFacingRight = m_fairyToChase.transform.position.x > DogContainer.transform.position.x;
        // The sprite faces right when its x scale is negative, so the wanted direction is stored
        // flipped into the scale below.
        Vector3 requiredFacingDir = isFairyFacingRight ? Vector3.right : Vector3.left;

		// Flip it's facing direction
		Vector3 scale = DogContainer.transform.localScale;
		// Flips only when scale.x exactly equals the wanted direction, which assumes a unit x
		// scale; e.g. a fairy to the right with scale.x 1 sets scale.x to -1.
		if (scale.x == requiredFacingDir.x)
		{
			scale.x = -requiredFacingDir.x;
			DogContainer.transform.localScale = scale;
		}
			
        // Chase the fairy
		DogContainer.transform.position += requiredFacingDir * m_dogMoveSpeed * Time.deltaTime;

		// Check if close in enough to start attacking yet
		Vector3 distanceVector = m_fairyToChase.transform.position - DogContainer.transform.position;
		// Example: a fairy at (8, 3) and the dog at (4, 0) are 5 apart, which starts the attack at
		// the default DogAttackDistance of 5.
		float distance = distanceVector.magnitude;
		if (distance <= DogAttackDistance)
		{
			SetState(DogState.Attacking);
        }
    }

    /// <summary>
    /// Public entry that applies the tap prize to the current target; it does nothing once the
    /// target has been cleared or destroyed.
    /// </summary>
    public void AttackFairy()
    {
        if(m_fairyToChase != null)
        {
            m_fairyToChase.OnTapPrize();
        }
    }

    private bool AnimationIsIdle()
    {
        // Only layer 0 is checked; the attack ends when that layer is in either idle clip.
        return (DogAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle1") || DogAnimator.GetCurrentAnimatorStateInfo(0).IsName("Idle2"));
    }

	public void Attacking()
	{
        if (AnimationIsIdle())
        {
            SetState(DogState.Idle);
            return;
        }
		// Work out which direction we need to be facing
		bool isFacingLeft = DogContainer.transform.localScale.x < 0;
		// Reads the direction back from the scale set while facing the fairy (negative x means
		// right), so the leap keeps going that way at DogLeapSpeed without re-aiming.
		Vector3 requiredFacingDir = isFacingLeft ? Vector3.right : Vector3.left;

		DogContainer.transform.position += requiredFacingDir * m_dogMoveSpeed * Time.deltaTime;
	}

    private void FindFairy()
    {
        int currentSector = Sector.Instance.SectorIndex;
        // Keeps an existing same-sector target; FairieManager is queried only when there is none.
        if (m_fairyToChase != null && m_fairyToChase.SectorIndex == currentSector)
        {
            return;
        }
        var bestFairy = FairieManager.Instance.GetEarliestSpawnedFairy(currentSector);
        if (bestFairy != null && bestFairy.SectorIndex == currentSector && bestFairy.IsAlive)
        {
            // Fairies outside the chase bounds are skipped for now and reconsidered on the next
            // frame.
            if (bestFairy.transform.position.x >= MinChasePosition.position.x && bestFairy.transform.position.x <= MaxChasePosition.position.x)
            {
                m_fairyToChase = bestFairy;
				// Check if close enough to start attacking immediately
				Vector3 distanceVector = m_fairyToChase.transform.position - DogContainer.transform.position;
				float distance = distanceVector.magnitude;
				// Already in range: the dog turns to face the fairy and attacks at once, without
				// the StartRunning trigger and without recording m_fairySectorIndex.
				if (distance <= DogAttackDistance)
                {
                    // Work out which direction we need to be facing
                    bool isFairyFacingRight = m_fairyToChase.transform.position.x > DogContainer.transform.position.x;
                    Vector3 requiredFacingDir = isFairyFacingRight ? Vector3.right : Vector3.left;

                    // Flip it's facing direction
                    Vector3 scale = DogContainer.transform.localScale;
                    if (scale.x == requiredFacingDir.x)
                    {
                        scale.x = -requiredFacingDir.x;
                        DogContainer.transform.localScale = scale;
                    }
                    SetState(DogState.Attacking);
                    return;
                }

                // Recorded so ChaseFairy can abandon the chase when the player moves to another
                // sector.
                m_fairySectorIndex = currentSector;
                SetState(DogState.Chasing);
                DogAnimator.SetTrigger("StartRunning");
            }
        }
    }

    public void RefreshVisibility()
    {
        DogContainer.SetActive(DogCompanionManager.Instance.IsPuchased && DogCompanionManager.Instance.IsEnabled);
        // The kennel shows only in sector 0 and regardless of purchase, while the dog itself needs
        // the purchase.
        KennelContainer.SetActive(Sector.Instance.SectorIndex == 0 && DogCompanionManager.Instance.IsEnabled);

        DogHouseAnimator.SetBool("Purchased", DogCompanionManager.Instance.IsPuchased);
    }

    public void OnDogHouseClicked()
    {
        if (!DogCompanionManager.Instance.IsPuchased && DogCompanionManager.Instance.IsEnabled)
        {
            // Clicks are ignored while the click clip still plays on layer 0, so barks and
            // triggers do not stack.
            if (!DogHouseAnimator.GetCurrentAnimatorStateInfo(0).IsName("char_dog_house_click"))
            {
                SoundManager.Instance.PlaySound(barkAudio.GetRandom(), barkVolume, false);
                DogHouseAnimator.SetTrigger("Clicked");
            }
        }
    }

    public void OpenDoghousePopup()
    {
        StartCoroutine(DogCompanionPopup.Instance.OpenModalPopup());
    }

    void SetState(DogState state)
    {
        switch (state)
        {
            case DogState.Idle:
                {
                    // Entering Idle restarts the cooldown and forgets both the target and its
                    // sector.
                    m_nextAttackIn = DogAttackAttackDelaySpeed;
                    m_fairyToChase = null;
                    m_fairySectorIndex = -1;

                    StopWalkingSound();
                }
                break;
            case DogState.Chasing:
                {
                    // m_dogMoveSpeed is shared by ChaseFairy and Attacking: walking speed here,
                    // leap speed on entering Attacking.
                    m_dogMoveSpeed = DogMoveSpeed;
                    StartWalkingSound();
                }
                break;
            case DogState.Attacking:
                {
                    DogAnimator.SetTrigger("Attack");

                    // Run faster for 'Leap'
                    m_dogMoveSpeed = DogLeapSpeed;

                    // Play sound
                    if(m_isVisible)
                    {
                        SoundManager.Instance.PlaySound(attackAudio.GetRandom(), attackVolume, false);
                    }
                }
                break;
        }
        // Assigned after the entry work, so Update only sees the new state once its speed, target
        // and sounds are set.
        m_dogState = state;
    }

    void StopWalkingSound()
    {
        if(m_walkingAudioSource != null)
        {
            m_walkingAudioSource.Stop();
        }
    }

    void StartWalkingSound()
    {
        if (m_isVisible)
        {
            // The first call keeps the AudioSource returned by SoundManager; later calls replay
            // that same source instead of requesting a new one.
            if (m_walkingAudioSource == null)
            {
                m_walkingAudioSource = SoundManager.Instance.PlaySound(walkingAudio, walkingVolume, false);
            }
            else
            {
                m_walkingAudioSource.Play();
            }
        }
    }

    public void DogClicked()
    {
        // A new bark starts only when no earlier tap bark is still playing, so rapid taps do not
        // overlap.
        if(m_tapAudioSource == null || !m_tapAudioSource.isPlaying)
        {
            m_tapAudioSource = SoundManager.Instance.PlaySound(barkAudio.GetRandom(), barkVolume, false);
        }
    }
}
