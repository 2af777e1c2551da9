/*
 * Plays a ClickerSound through SoundManager when asked. It can also set the pitch to 1 plus a
 * random offset between PitchRandMin and PitchRandMax, so -0.1 and 0.1 give a pitch of 0.9 to 1.1.
 */
using UnityEngine;

public class ClickerButtonSound : MonoBehaviour
{
    public ClickerSound sound;
    public float PitchRandMin = 0;
    public float PitchRandMax = 0;

    public void PlaySound()
    {
        AudioSource source = SoundManager.Instance.PlaySoundType(sound,0.15f);
        if (source != null && (PitchRandMin != 0 || PitchRandMax != 0))
        {
            source.pitch = 1 + Random.Range(PitchRandMin, PitchRandMax);
        }
    }

    public void PlaySoundWhenToggled(bool enabled)
    {
        if (enabled)
            PlaySound();
    }
}
