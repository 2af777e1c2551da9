/*
 * Contract for objects told when one of their listed animation clips finishes.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IAnimListener
{
    List<AnimationClip> AnimationSenders { get; }

    void OnAnimationEnd(AnimationClip sender);
}
