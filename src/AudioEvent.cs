/*
 * Describes one sound as an editable asset: the clip, whether it loops, fade-in and fade-out
 * choices with their curves, and a volume multiplier. It holds settings only, with no playback
 * logic of its own.
 */
using UnityEngine;
using MelriLor.Core;

[AssetCreator]
public class AudioEvent : ScriptableObject {


    [Tooltip("Sample to play")]
    public AudioClip Sample;

    [Tooltip("Adjust volume when event starts.  Event will fade between each sample when looping.")]
    public bool DoFadeIn;

    [Tooltip("Adjust volume when event stops.  Event will fade between each sample when looping.")]
    public bool DoFadeOut;

    public bool Loop;

    /// <summary>
    /// The Range attribute limits the Inspector slider to 0–2, so values above 1 boost the clip.
    /// </summary>
    [Tooltip("Volume: This is multiplied against the individual clip volumes")]
    [Range(0.0f, 2.0f)]
    public float Volume = 1.00f;

    /// <summary>
    /// Both default curves are straight ramps over time 0–1: FadeIn rises from 0 to 1 and FadeOut
    /// falls from 1 to 0.
    /// </summary>
    public AnimationCurve FadeIn = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
    public AnimationCurve FadeOut = new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 0));
   
}
