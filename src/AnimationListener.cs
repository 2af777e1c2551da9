/*
 * Relays an animation event to every IAnimListener component on each listed object, and skips null
 * entries.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationListener : MonoBehaviour
{
	public List<GameObject> objectsWithMethods;
	
	public void OnAnimationEnd(AnimationEvent sender)
	{
		if (objectsWithMethods != null)
		{
			for (int i = 0; i < objectsWithMethods.Count; i++)
			{
				if (objectsWithMethods[i] != null)
				{
					MonoBehaviour[] methodCondidate = objectsWithMethods[i].GetComponents<MonoBehaviour>();
					if (methodCondidate != null && methodCondidate.Length > 0)
					{
						for (int j = 0; j < methodCondidate.Length; j++)
						{
							// The event's object parameter is passed with an as cast, so the
							// listener gets null when it is not an AnimationClip.
							if (methodCondidate[j] is IAnimListener)
							{
								((IAnimListener) methodCondidate[j]).OnAnimationEnd(sender.objectReferenceParameter as AnimationClip);
							}
						}
					}
				}
			}
		}
	}
}
