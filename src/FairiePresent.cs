/*
 * A tappable creature that wanders left and right under a sector's locator until it is tapped
 * enough times or its alive time runs out. Initialise must run first: it stores the manager,
 * sector and lifetime, parents and places the object, turns on matching environment visuals and
 * arms the prize. UpdatePresent then advances the timer and the horizontal anchors each frame it
 * is called. OnTapPrize counts taps: earlier taps go through PlayHitAnimation, and the final one
 * awards a prize and calls Kill. Both endings pass through Stop, which unregisters from
 * FairieManager and marks the present killed.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FairiePresent : MonoBehaviour
{
	/// <summary>
	/// Groups objects that are switched on when their SectorIndex matches the chosen sector.
	/// </summary>
	[Serializable]
	public class EnvironmentVisual
	{
		public int SectorIndex;

		public GameObject[] Visuals;
	}

	public Transform ParticlesLocator;

	/// <summary>
	/// When true, a random sector from 0 to 4 picks the visuals instead of the present's own
	/// sector.
	/// </summary>
	public bool SpawnEnvironmentVisualsAnywhere;

	public EnvironmentVisual[] EnvironmentVisuals;

	[Header("Animation")]
	public Animation Animation;

	public string WalkAnimation;

	public string DeathAnimation;

	public string HitAnimation;

	protected float m_currentTimer;

	protected bool m_prizeEnabled;

	protected bool m_killed;

	/// <summary>
	/// Horizontal anchor where the current walking leg began; it is reset to the current position
	/// whenever a leg finishes.
	/// </summary>
	protected float m_startAnchor;

	protected float m_targetAnchor;

	public ClickerConstants.Prize prizeType;

	[Tooltip("Leave at 0 for generated prize")]
	public float prizeAmount;

	/// <summary>
	/// Only its absolute value is used, as an inset that narrows the range for targets after the
	/// first.
	/// </summary>
	public float InitialAnchor = -0.2f;

	public float MinAnchor = 0.2f;

	public float MaxAnchor = 1f;

	public float Speed = 0.1f;

	[Header("Multitap Parameters")]
	public int m_numTaps = 1;

	public int finalTapMultiplier = 3;

	protected int m_currentTaps;

	/// <summary>
	/// Saved in Initialise so the facing flip can always reuse the unflipped magnitude.
	/// </summary>
	private float m_initialXScale;

	public bool IsAlive => !m_killed;

	public FairieManager Manager
	{
		get;
		private set;
	}

	public int SectorIndex
	{
		get;
		private set;
	}

	protected float AliveTime
	{
		get;
		private set;
	}

	/// <summary>
	/// True only when the count exactly equals m_numTaps.
	/// </summary>
	public bool IsFinalTap()
	{
		return m_numTaps == m_currentTaps;
	}

	public virtual void Initialise(FairieManager manager, int sector, float aliveTime)
	{
		Manager = manager;
		SectorIndex = sector;
		AliveTime = aliveTime;
		PlaySetupAnimation();
		RectTransform rectTransform = base.transform as RectTransform;
		rectTransform.SetParent(GetLocator(sector), false);
		// The integer Range excludes its upper bound, so this is 0 or 1, and the present starts at
		// either the MaxAnchor or the MinAnchor edge.
		int coinFlip = UnityEngine.Random.Range(0, 2);
		m_startAnchor = ((coinFlip != 0) ? MaxAnchor : MinAnchor);
		m_targetAnchor = UnityEngine.Random.Range(MinAnchor, MaxAnchor);
		rectTransform.anchorMin = rectTransform.anchorMin.SetX(m_startAnchor);
		rectTransform.anchorMax = rectTransform.anchorMax.SetX(m_startAnchor);
		rectTransform.pivot = new Vector2(0.5f, 0.5f);
		m_initialXScale = rectTransform.localScale.x;
		if (!SpawnEnvironmentVisualsAnywhere)
		{
			for (int i = 0; i < EnvironmentVisuals.Length; i++)
			{
				EnvironmentVisual environmentVisual = EnvironmentVisuals[i];
				if (environmentVisual.SectorIndex == SectorIndex)
				{
					for (int j = 0; j < environmentVisual.Visuals.Length; j++)
					{
						environmentVisual.Visuals[j].SetActive(true);
					}
				}
			}
		}
		else
		{
			int sectorIndex = UnityEngine.Random.Range(0, 5);
			for (int k = 0; k < EnvironmentVisuals.Length; k++)
			{
				EnvironmentVisual environmentVisual = EnvironmentVisuals[k];
				if (environmentVisual.SectorIndex == sectorIndex)
				{
					for (int l = 0; l < environmentVisual.Visuals.Length; l++)
					{
						environmentVisual.Visuals[l].SetActive(true);
					}
				}
			}
		}
		m_prizeEnabled = true;
		m_killed = false;
		m_currentTimer = 0f;
	}

	protected virtual Transform GetLocator(int sector)
	{
		return SingletonInstance<Sector>.Instance.PresentLocators[sector];
	}

	/// <summary>
	/// A killed present that is re-enabled is destroyed rather than resuming its walk.
	/// </summary>
	private void OnEnable()
	{
		if (m_killed)
		{
			StopAllCoroutines();
			UnityEngine.Object.Destroy(base.gameObject);
		}
		else
		{
			PlayWalkAnimation();
		}
	}

	public virtual void UpdatePresent()
	{
		// Once the prize is disabled or enough taps have landed, movement and the lifetime timer
		// stop.
		if (m_prizeEnabled && m_currentTaps < m_numTaps)
		{
			m_currentTimer += Time.deltaTime;
			if (m_currentTimer >= AliveTime)
			{
				// Running out of time removes the present without a prize.
				Kill(createPrize: false);
			}
			else
			{
				RectTransform rectTransform = base.transform as RectTransform;
				if (rectTransform != null)
				{
					float direction = Mathf.Sign(m_targetAnchor - m_startAnchor);
					// With Speed 0.1 and a 0.02 s frame, both anchors move 0.002 toward the
					// target.
					float step = direction * Speed * Time.deltaTime;
					rectTransform.anchorMin = rectTransform.anchorMin.SetX(rectTransform.anchorMin.x + step);
					rectTransform.anchorMax = rectTransform.anchorMax.SetX(rectTransform.anchorMax.x + step);
					// The leg ends once the distance travelled from the start exceeds the leg's
					// length, so a small overshoot is accepted.
					if (Mathf.Abs(rectTransform.anchorMin.x - m_startAnchor) > Mathf.Abs(m_targetAnchor - m_startAnchor))
					{
						m_startAnchor = rectTransform.anchorMin.x;
						// With the defaults (0.2, 1, -0.2), later targets fall between 0.4 and
						// 0.8.
						m_targetAnchor = UnityEngine.Random.Range(MinAnchor + Mathf.Abs(InitialAnchor), MaxAnchor - Mathf.Abs(InitialAnchor));
						int rerolls = 0;
						// Rerolls a leg shorter than twice Speed, which is 0.2 by default, at most
						// 20 times, then keeps whatever was drawn.
						while (Mathf.Abs(m_targetAnchor - m_startAnchor) < 2f * Speed && rerolls < 20)
						{
							rerolls++;
							m_targetAnchor = UnityEngine.Random.Range(MinAnchor + Mathf.Abs(InitialAnchor), MaxAnchor - Mathf.Abs(InitialAnchor));
						}
					}
					// A negative X scale mirrors the present so it faces the way it is moving.
					float x = (direction == 0f) ? m_initialXScale : (direction * m_initialXScale);
					rectTransform.localScale = rectTransform.localScale.SetX(x);
				}
			}
		}
	}

	public virtual void OnTapPrize()
	{
		if (m_prizeEnabled)
		{
			m_currentTaps++;
			if (base.gameObject.activeInHierarchy)
			{
				// The sound is only requested while the object is active in the hierarchy.
				Manager.PlayFairieSound();
			}
			if (m_currentTaps >= m_numTaps)
			{
				Achievements.AchievementManager.Instance.OnCreatureSquashed();
				Kill(createPrize: true);
			}
			else
			{
				PlayHitAnimation();
			}
			// Every accepted tap counts as a saveable action and saves locally without uploading.
			ClickerGameController.Instance.SaveableActions++;
			ClickerGameController.Instance.SaveData(thenUpload: false);
		}
	}

	/// <summary>
	/// Disables both input components so no further taps register, and sets m_killed so that a
	/// later OnEnable destroys the object.
	/// </summary>
	protected void Stop()
	{
		Button button = GetComponent<Button>();
		if (button != null)
		{
			button.interactable = false;
		}
		Touchable touchable = GetComponent<Touchable>();
		if (touchable != null)
		{
			touchable.enabled = false;
		}
		FairieManager.Instance.RemovePresent(this);
		m_prizeEnabled = false;
		m_killed = true;
	}

	protected void KillNoAnimation()
	{
		Stop();
		UnityEngine.Object.Destroy(base.gameObject);
	}

	protected virtual void Kill(bool createPrize)
	{
		if (createPrize)
		{
			// The prize is created before Stop so the present is still registered with the
			// manager.
			Manager.CreatePrize(this, Manager.HitParticleTemplates, ParticlesLocator, SectorIndex);
		}
		Stop();
		PlayDeathAnimation();
	}

	protected virtual void PlaySetupAnimation()
	{
		PlayWalkAnimation();
	}

	protected virtual void PlayWalkAnimation()
	{
		Animation.Play(WalkAnimation);
	}

	protected virtual void PlayDeathAnimation()
	{
		Animation.Play(DeathAnimation);
		AnimationClip clip = Animation.GetClip(DeathAnimation);
		// An inactive object cannot play the clip, so it is destroyed at once; otherwise
		// destruction waits the clip's length.
		if (base.gameObject.activeInHierarchy)
		{
			Manager.TimedDestroy(clip.length, base.gameObject);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	protected virtual void PlayHitAnimation()
	{
		// By default each non-final tap also creates a prize from the hit particle templates.
		Manager.CreatePrize(this, Manager.HitParticleTemplates, ParticlesLocator, SectorIndex);
	}
}
