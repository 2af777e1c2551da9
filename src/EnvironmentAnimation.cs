/*
 * Plays the configured default clip every time the object is enabled, provided both the animator
 * and the clip name are set.
 */
using UnityEngine;

public class EnvironmentAnimation : MonoBehaviour
{
    public Animator Animator;
    public string DefaultAnimation;

    private void OnEnable()
    {
        if ((Animator != null) && !string.IsNullOrEmpty(DefaultAnimation))
        {
            Animator.Play(DefaultAnimation);
        }
    }
}
