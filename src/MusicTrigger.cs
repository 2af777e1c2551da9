/*
 * Component that asks MusicManager to play a chosen track, either when the object is enabled or
 * when ButtonPress is called, passing Continue as continuePrevious.
 */
using UnityEngine;

public class MusicTrigger : MonoBehaviour 
{
	public enum Trigger
	{
		OnEnable,
		OnButtonPressed,
	}

	public MusicTrackType Track;
	public Trigger TriggerEvent;
	public bool Continue;

	/// <summary>
	/// Runs on every enable, so reactivating the object requests the track again.
	/// </summary>
	void OnEnable ()
	{
		if(TriggerEvent == Trigger.OnEnable)
		{
			DoAction ();
		}
	}

	public void ButtonPress ()
	{
		if(TriggerEvent == Trigger.OnButtonPressed)
		{
			DoAction ();
		}
	}

	void DoAction ()
	{
		var musicManager = MusicManager.Instance;
		if(musicManager != null)
		{
			musicManager.PlayMusic (Track, Continue);
		}
	}
}
