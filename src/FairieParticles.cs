/*
 * Plays one of three optional particle effects on demand, first moving its object onto the layer
 * named Particle, and does nothing when that system is unassigned.
 */
using UnityEngine;

public class FairieParticles : MonoBehaviour
{
	public ParticleSystem cashParticle;

	public ParticleSystem shareParticle;

	public ParticleSystem goldParticle;

	public void PlayCashParticle()
	{
		if (cashParticle != null)
		{
			cashParticle.gameObject.layer = LayerMask.NameToLayer("Particle");
			cashParticle.Play();
		}
	}

	public void PlayShareParticle()
	{
		if (shareParticle != null)
		{
			shareParticle.gameObject.layer = LayerMask.NameToLayer("Particle");
			shareParticle.Play();
		}
	}

	public void PlayGoldParticle()
	{
		if (goldParticle != null)
		{
			goldParticle.gameObject.layer = LayerMask.NameToLayer("Particle");
			goldParticle.Play();
		}
	}
}
