/*
 * Runs serialized UnityEvent entries by name when TriggerAnimationEvent is called, and only while
 * the component is enabled. Every entry whose Name matches fires. A Delay of zero or less fires it
 * at once, while a positive Delay fires it from a coroutine after that many seconds.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class AnimEvent : MonoBehaviour
{
	[System.Serializable]
	public class EventData
	{
		public string Name;
		public float Delay;
		public UnityEvent Event;
	}

	public EventData[] Events;
	
	public void TriggerAnimationEvent(string key)
	{
		if (enabled)
		{
			foreach (EventData ev in Events)
			{
				if (ev.Name == key)
				{
					if (ev.Delay <= 0)
					{
						ev.Event.Invoke();
					}
					else
					{
						// Each delayed match gets its own coroutine, and Unity stops these if the
						// GameObject is deactivated, for example by HideSelf.
						StartCoroutine( Invoke(ev) );
					}
				}
			}
		}
	}

	private IEnumerator Invoke(EventData ev)
	{
		yield return new WaitForSeconds(ev.Delay);

		ev.Event.Invoke ();
	}

	public void DestroySelf()
	{
		Destroy (gameObject);
	}

	public void DestroyObject(GameObject obj)
	{
		Destroy (obj);
	}

	public void HideSelf()
	{
		gameObject.SetActive (false);
	}
}
