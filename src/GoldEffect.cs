/*
 * Replays its Animation whenever the gold total falls below the value seen on the previous frame;
 * when disabled it stops the animation and hides its particle objects.
 */
using UnityEngine;

[RequireComponent(typeof(Animation))]
public class GoldEffect : MonoBehaviour
{
	public GameObject[] ParticleObjects;
	/// <summary>
	/// Refreshed every frame, so each decrease triggers the effect once.
	/// </summary>
	private double m_previousGold;
	private Animation m_animation;

	// Use this for initialization
	void Start () 
	{
		m_previousGold = ClickerGameController.Instance.CurrentGoldTotal;
		m_animation = GetComponent<Animation>();
	}

	private void OnDisable()
	{
		if (m_animation != null)
		{
			m_animation.Stop();
		}

		foreach (var particle in ParticleObjects)
		{
			particle.SetActive(false);
		}
	}

	// Update is called once per frame
	void Update () 
	{
		if(ClickerGameController.Instance.CurrentGoldTotal < m_previousGold)
		{
			// Stopping first makes each drop replay the clip from its start.
			m_animation.Stop();
			m_animation.Play();
		}

		m_previousGold = ClickerGameController.Instance.CurrentGoldTotal;
	}
}
