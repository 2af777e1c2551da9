using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;

// The FairiePresent are the critters that are tapped for fairy dust.
// It is a sector entity that creates state when it is either squashed by the user or leaves the screen.
// This takes care of the life and death sequences of the presents.

public class SpecialEnemy : FairiePresent {

	// Enemy Visual
	[Header("Enemy Visuals")]
	public string AnalyticsEventName;
	public Animator Animator;

	[Header("Popup Parameters")]
	public string PopupText;
	public string PopupURL;
	public Sprite PopupTexture;

	[Header("Audio")]
	public AudioClip[] hitAudio;
	public AudioClip[] deathAudio;
	public AudioClip[] walkInAudio;

	public bool OverlayWithStandardHit = false;
	public float hitVolume = 0.075f;
	public float deathVolume = 0.075f;
	public float walkInVolume = 0.075f;

	// INITIALISATION =================================

	// Initialise the instance into its default state.

	public override void Initialise( FairieManager manager, int sector, float aliveTime ) {
		SoundManager.Instance.PlaySound( 
            walkInAudio.GetRandom(),
            walkInVolume,
            false, 
            false );
		base.Initialise (manager, sector, float.MaxValue);
	}

	// ANIMATIONS ====================================

	// Get the locator for the given sector
	protected override Transform GetLocator(int sector) {
		return Sector.Instance.SpecialPresentLocator;
	}

	// Called after the setup animation has finished or on initialisation.
	public override void OnTapPrize() {
		// Taps only count while the prize is enabled; each counted tap also triggers a non-forced
		// save.
		if( m_prizeEnabled == true ) {
			m_currentTaps++;

			if(m_currentTaps >= m_numTaps) {
				// Play death animation.
				SoundManager.Instance.PlaySound( 
						deathAudio.GetRandom(),
						deathVolume,
						false,
						false );	
				
				Achievements.AchievementManager.Instance.OnCreatureSquashed();		
				// The base createPrize flag is ignored here; Kill only stops and starts the death
				// animation.
				Kill(true);	
			} else {

				// Play hit animation.
				if( hitAudio != null ){
					SoundManager.Instance.PlaySound( 
							hitAudio.GetRandom(),
							hitVolume,
							false,
							false );	

					if( OverlayWithStandardHit ){
						SoundManager.Instance.PlaySoundType( 
								ClickerSound.critterKill,
								0.3f,
								false,
								false );	
					}
				}

				PlayHitAnimation();	
			}

			ClickerGameController.Instance.SaveableActions += 1;
			ClickerGameController.Instance.SaveData(bForceCloudSave: false);
		}
	}

	protected override void Kill(bool createPrize) {
		Stop();
		PlayDeathAnimation();
	}

	// Play setup animation.
	protected override void PlaySetupAnimation() {
	}
	
	// Play the eating animation, which should just be an idle one because it cannot be eaten
	protected override void PlayWalkAnimation() {
		Animator.Play(WalkAnimation);
	}
	// Play the death animation.
	protected override void PlayDeathAnimation() {
		// An inactive object never finishes its animation, so the completion handler runs directly
		// to still show the popup.
		if(this.gameObject.activeInHierarchy) {
			Animator.SetTrigger(DeathAnimation);
		} else {
			OnDeathAnimationFinished();			
		}
	}

	public void OnDeathParticles()
	{
		Manager.CreatePrize(this, Manager.DeathParticleTemplates, ParticlesLocator, SectorIndex);

	}
	public void OnDeathAnimationFinished() {

		// Destroy takes effect at end of frame, so the popup is launched with this object's fields
		// still readable.
		Destroy (gameObject);
		SpecialEnemyPopup specialEnemyPopup = SpecialEnemyPopup.Instance;
		if(specialEnemyPopup != null){
			specialEnemyPopup.LaunchPopup(PopupText, PopupTexture, PopupURL, AnalyticsEventName);
		}
	}
	
	// Play the hit animation.
	protected override void PlayHitAnimation() {
		
		// Each non-fatal hit spawns the death particle templates as a prize.
		Manager.CreatePrize(this, Manager.DeathParticleTemplates, ParticlesLocator, SectorIndex);

		Animator.SetTrigger(HitAnimation);
	}
}
