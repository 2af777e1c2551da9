/*
 * Plays the chosen sound through SoundManager with this component's loop flag and volume.
 */
using UnityEngine;

public class AnimSoundEvent : MonoBehaviour
{
	public ClickerSound Sound;
	public bool Looped;
	public float Volume = .3f;

	public void PlaySound()
	{
		SoundManager.Instance.PlaySoundType(Sound, Looped, Volume, false, false);
	}
}
