/*
 * Add instantiates copies of objects under this transform and activates them. Load then waits for
 * the end of the frame, destroys every copy and removes this component. When IsSoundEnabled
 * reports sound on, the sound setting is toggled before the wait and toggled back afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Preloader : MonoBehaviour
{
	List<GameObject> m_objects = new List<GameObject> ();

	public void Add( GameObject obj )
	{
		var go = GameObject.Instantiate (obj);
		go.transform.SetParent (transform);
		go.SetActiveRecursively (true);
		m_objects.Add (go);
	}

	public void Load()
	{
		StartCoroutine (LoadCoroutine ());
	}

	IEnumerator LoadCoroutine()
	{
		// Cache Sound state and disable sound
		bool soundEnabled = SoundManager.Instance.IsSoundEnabled ();
		if (soundEnabled)
		{
			SoundManager.Instance.ToggleSoundSetting ();
		}

		// Wait until end of frame to delete preload objects
		yield return new WaitForEndOfFrame ();
		for (int i = 0; i < m_objects.Count; ++i)
		{
			Destroy (m_objects [i]);
		}
		m_objects.Clear ();

		if (soundEnabled)
		{
			SoundManager.Instance.ToggleSoundSetting ();
		}

		Destroy (this);
	}
}
