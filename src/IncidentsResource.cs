using UnityEngine;

/// <summary>
/// Sits on an incident's resource object and says how the room and its characters behave while the
/// incident runs.
/// </summary>
public class IncidentsResource : MonoBehaviour
{
    /// <summary>
    /// Freezes the room's 3D animator.
    /// </summary>
    public bool StopsRoomAnimation;

    /// <summary>
    /// Freezes the characters on their last frame.
    /// </summary>
    public bool StopsCharacterAnimation;

    /// <summary>
    /// Makes the characters play IncidentAnimationClip instead.
    /// </summary>
    public bool PlaysIncidentAnimation;

    public AnimationClip IncidentAnimationClip;
}
