/*
 * Holds the normalized pressure cutoff, from 0 to 1, that ForceTouchable checks touches against.
 */
using UnityEngine;

public class ForceTouchableManager : SingletonInstance<ForceTouchableManager>
{
    [Range(0.0f, 1.0f)]
    public float Threshold = 0.5f;
}
