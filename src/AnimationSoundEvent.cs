/*
 * When an animation event calls OnAnimationComplete, logs the call and plays the configured sound
 * type through SoundManager.
 */
using UnityEngine;

public class AnimationSoundEvent : MonoBehaviour {

    public ClickerSound sound;

    public void OnAnimationComplete()
    {
        Debug.Log("OnAnimationComplete");
        SoundManager.Instance.PlaySoundType(sound);
    }
}
