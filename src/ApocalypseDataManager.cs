/*
 * Keeps a bounded pool of doomsday scenes in memory, drawn from the templates a player has
 * unlocked through lifetime resets. Awake puts every template in UnloadedDoomsdays.
 * OnProfileLoaded then fills LoadedDoomsdays up to MaxNumLoadedApocalypses, forcing in the active
 * timed event scene and, until its tutorial is complete, the NUF scene, and loads them
 * synchronously. Callers take a scene with a Get method, which marks it InUse, and report its end
 * through OnApocalypseComplete, which retires it and streams in a replacement asynchronously.
 * Scenes move between the two lists, and each move adds to one list and removes from the other.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System;

using MelriLor.Core;

public class ApocalypseDataManager : MonoBehaviour
{
	[System.Serializable]
	public class ApocalypseData
	{
		public string Name;
		public ResourcesObject Template;
		public ResourcesObject ShareData;
		public int MinNumResetsRequired;

		public int Index { get; set; }

		/// <summary>
		/// Lifecycle of a loaded scene: Unused is ready to play, InUse is playing, and
		/// UsedAwaitingUnload has played and waits for a replacement to finish loading before it is
		/// evicted.
		/// </summary>
		public enum LoadedState
		{
			Unused,
			InUse,
			UsedAwaitingUnload,
		}
		public LoadedState CurrentState { get; set; }

		public GameObject LoadedTemplate { get; private set; }
		public SocialShareData LoadedShareData { get; private set; }

		public void Load()
		{
			LoadedTemplate = Template.LoadAs<GameObject>(true);
			LoadedShareData = ShareData.LoadAs<SocialShareData>(true);
		}

		/// <summary>
		/// Loads the template and then the share data, one after the other, setting each reference
		/// only after its request finishes, and only then reports back through onLoaded.
		/// </summary>
		public IEnumerator LoadAsync(Action<ApocalypseData> onLoaded)
		{
			yield return Template.LoadAsync<GameObject>();
			LoadedTemplate = Template.GetLoadedObject<GameObject>();

			yield return ShareData.LoadAsync<SocialShareData>();
			LoadedShareData = ShareData.GetLoadedObject<SocialShareData>();

			if (onLoaded != null)
				onLoaded(this);
		}

		/// <summary>
		/// Each half is released only while its reference is set, so a second call leaves the
		/// resources alone.
		/// </summary>
		public void Unload()
		{
			if (LoadedTemplate != null)
			{
				LoadedTemplate = null;
				Template.Unload();
			}
			if (LoadedShareData != null)
			{
				LoadedShareData = null;
				ShareData.Unload();
			}
		}
	}

	static ApocalypseDataManager m_instance = null;
	public static ApocalypseDataManager Instance
	{
		get
		{
			// Looked up lazily and cached once found; the lookup repeats on each access while no
			// manager exists in the scene.
			if (m_instance == null)
				m_instance = GameObject.FindObjectOfType<ApocalypseDataManager>() as ApocalypseDataManager;
			
			return m_instance;
		}
	}

	[Tooltip("The specific apocalypse to play for the NUF")]
	public string NUFApocalypseName;

	[Tooltip("A list of apocalypses that will randomly play during the sequence")]
	public ApocalypseData[] ApocalypseTemplates;

	[Tooltip("How many apocalypses are loaded in memory")]
	public int MaxNumLoadedApocalypses;

	public List<ApocalypseData> LoadedDoomsdays { get; private set; }
	public List<ApocalypseData> UnloadedDoomsdays { get; private set; }

	private void Awake()
	{
		LoadedDoomsdays = new List<ApocalypseData>();
		UnloadedDoomsdays = new List<ApocalypseData>();
		for (int i = 0; i < ApocalypseTemplates.Length; ++i)
		{
			// Index records the template's array position, which GetNextApocalypse(int) later uses
			// to pick it.
			ApocalypseTemplates[i].Index = i;
			UnloadedDoomsdays.Add(ApocalypseTemplates[i]);
		}
	}

	public void OnProfileLoaded()
	{
		// Runs only while the pool is below its cap, so a repeated call with a full pool changes
		// nothing.
		if (LoadedDoomsdays.Count < MaxNumLoadedApocalypses)
		{
			List<ApocalypseData> availableApocalypses = GetAvailableApocalypses();
			availableApocalypses.Shuffle();

			int maxCount = MaxNumLoadedApocalypses;
			int count = 0;
			while (LoadedDoomsdays.Count < MaxNumLoadedApocalypses && availableApocalypses.Count > 0)
			{
				ApocalypseData randomApocalypse = availableApocalypses.RemoveLast();
				LoadedDoomsdays.Add(randomApocalypse);
				count++;
			}
				
			// Order matters here. Both inserts drop the first entry and append their own, so the
			// timed scene, appended first, survives the NUF insert. For example, with a cap of 3
			// and [A, B, C], the timed scene T gives [B, C, T] and the NUF scene N then gives [C,
			// T, N].
			InsertTimedDoomsday();
			InsertNufDoomsday();

			// Remove loaded from unloaded ..
			UnloadedDoomsdays.RemoveRange(LoadedDoomsdays);

			// Loading waits until the list is final, so scenes displaced by the timed or NUF
			// insert are never loaded and stay in UnloadedDoomsdays.
			for (int i = 0; i < LoadedDoomsdays.Count; ++i)
				LoadedDoomsdays[i].Load();
		}
	}

	private void InsertNufDoomsday()
	{
		// Once the DoomsdayIntro tutorial is complete, the NUF scene is no longer forced into the
		// pool.
		if (TutorialManager.Instance.IsComplete(Tutorial.TutorialType.DoomsdayIntro))
			return;

		// The NUF scene is looked up by name among all templates, not just unlocked ones, so
		// MinNumResetsRequired does not apply to it.
		ApocalypseData nufDoomsday = Array.Find(ApocalypseTemplates, delegate(ApocalypseData d) { return d.Name == NUFApocalypseName; });

		for (int i = 0; i < LoadedDoomsdays.Count; ++i)
		{
			if (LoadedDoomsdays.Contains(nufDoomsday))
				return;
		}

		// Remove the first doomsday scene .. and replace with the NUF scene
		LoadedDoomsdays.RemoveAt(0);
		LoadedDoomsdays.Add(nufDoomsday);
	}

	ApocalypseData m_currentTimedDoomsday;

	private void InsertTimedDoomsday()
	{
		// Add the timed doomsday, if available and if not already added
		List<ApocalypseData> availableApocalypses = GetAvailableApocalypses();
		// The timed scene is searched for first among unlocked, unloaded templates and then in
		// TimedDoomsdays, where no reset requirement applies; in either loop the last name match
		// wins.
		TimedEvent timedEvent = TimeLockManager.Instance.GetCurrentTimedEvent();

		if (timedEvent != null)
		{
			string timedDoomsdayName = timedEvent.doomsdaySpecifics.Name;
			for (int i = 0; i < LoadedDoomsdays.Count; ++i)
			{
				if (LoadedDoomsdays[i].Name == timedDoomsdayName)
				{
					// already added 
					return;
				}
			}

			ApocalypseData timedApocalypse = null;
			for (int i = 0; i < availableApocalypses.Count; ++i)
			{
				if (availableApocalypses[i].Name == timedDoomsdayName)
				{
					timedApocalypse = availableApocalypses[i];
				}
			}

			if (timedApocalypse == null && TimedDoomsdays != null)
			{
				for (int i = 0; i < TimedDoomsdays.Length; ++i)
				{
					if (TimedDoomsdays[i].ApocalypseData.Name == timedDoomsdayName)
					{
						timedApocalypse = TimedDoomsdays[i].ApocalypseData;
					}
				}
			}

			// Remove the first doomsday scene .. and replace with the Timed Event scene
			if (timedApocalypse != null)
			{
				// Remembered so OnApocalypseComplete can keep this scene loaded instead of
				// retiring it.
				m_currentTimedDoomsday = timedApocalypse;

				LoadedDoomsdays.RemoveAt(0);
				LoadedDoomsdays.Add(timedApocalypse);
			}
		}
	}

	[System.Serializable]
	public class TimedApocalypse
	{
		public TimedEvent.TimedEventID TimedEventId;
		public ApocalypseDataManager.ApocalypseData ApocalypseData;
	}

	public TimedApocalypse[] TimedDoomsdays;
	/// <summary>
	/// Returns the first entry whose event id matches, or null when none matches or no list is
	/// assigned.
	/// </summary>
	public ApocalypseDataManager.ApocalypseData GetTimedEventApocalypse(TimedEvent.TimedEventID eventId)
	{
		if (TimedDoomsdays == null)
			return null;
		
		for (int i = 0; i < TimedDoomsdays.Length; ++i)
		{
			if (TimedDoomsdays[i].TimedEventId == eventId)
				return TimedDoomsdays[i].ApocalypseData;
		}
		return null;
	}

	/// <summary>
	/// Only unloaded templates qualify, filtered by the player's lifetime resets; for example, with
	/// 2 resets a template needing 3 is left out while one needing 2 is kept.
	/// </summary>
	private List<ApocalypseData> GetAvailableApocalypses()
	{
		List<ApocalypseData> availableApocalypses = new List<ApocalypseData>();

		int lifetimeResets = ClickerGameController.Instance.LifeTimeResets;
		for (int i = 0; i < UnloadedDoomsdays.Count; ++i)
		{
			ApocalypseData data = UnloadedDoomsdays [i];
			if (lifetimeResets >= data.MinNumResetsRequired)
			{
				availableApocalypses.Add(data);
			}
		}

		return availableApocalypses;
	}

	/// <summary>
	/// Selects by template position rather than at random, loads it synchronously and moves it to
	/// the end of the loaded list; removing before adding keeps it from appearing twice.
	/// </summary>
	public ApocalypseData GetNextApocalypse(int index)
	{
		ApocalypseData next = ApocalypseTemplates[index];
		next.CurrentState = ApocalypseData.LoadedState.InUse;
		next.Load();

		if (LoadedDoomsdays.Contains(next))
			LoadedDoomsdays.Remove(next);
		LoadedDoomsdays.Add(next);
		UnloadedDoomsdays.Remove(next);

		// When this pushes the pool over its cap, only the first Unused scene is evicted. The
		// break is needed because RemoveAt shifts later entries, and if no scene is Unused the
		// pool stays over the cap.
		if (LoadedDoomsdays.Count > MaxNumLoadedApocalypses)
		{
			for (int i = 0; i < LoadedDoomsdays.Count; ++i)
			{
				ApocalypseData d = LoadedDoomsdays[i];
				if (d.CurrentState == ApocalypseData.LoadedState.Unused)
				{
					d.Unload();
					UnloadedDoomsdays.Add (d);
					LoadedDoomsdays.RemoveAt(i);
					break;
				}
			}
		}

		return next;
	}

	/// <summary>
	/// Prefers a random scene that has not played yet. If all have played, it reuses the first one
	/// still waiting for unload, for example while its replacement is still loading or when no
	/// replacement was available.
	/// </summary>
	public ApocalypseData GetNextApocalypse()
	{
		List<ApocalypseData> unusedApocalypses = LoadedDoomsdays.FindAll(delegate(ApocalypseData d) { return d.CurrentState == ApocalypseData.LoadedState.Unused; });
		ApocalypseData next;
		if (unusedApocalypses.Count > 0)
		{
			next = unusedApocalypses.GetRandom();
			next.CurrentState = ApocalypseData.LoadedState.InUse;
		}
		else
		{
			next = LoadedDoomsdays.Find(delegate(ApocalypseData d) { return d.CurrentState == ApocalypseData.LoadedState.UsedAwaitingUnload; });
			next.CurrentState = ApocalypseData.LoadedState.InUse;
		}
		return next;
	}

	public ApocalypseData GetNUFApocalypse()
	{
		// Finds the NUF scene by name in the loaded pool, where InsertNufDoomsday placed it while
		// the tutorial was incomplete.
		ApocalypseData next = LoadedDoomsdays.Find(delegate(ApocalypseData d) { return d.Name == NUFApocalypseName; });
		next.CurrentState = ApocalypseData.LoadedState.InUse;

		return next;
	}

	// called by ApocalypseManager when animation is completed
	public void OnApocalypseComplete()
	{
		if (DCInboxHandler.Instance.CanReceiveXperiaGift())
		{
			DCInboxHandler.Instance.ActivateXperiaGift();
		}

		ShopManager.Instance.iapController.ProcessPromotedIAPIfNeeded();	

		// Only the first InUse scene is completed, so at most one scene changes state per call.
		ApocalypseData complete = LoadedDoomsdays.Find(delegate(ApocalypseData d) { return d.CurrentState == ApocalypseData.LoadedState.InUse; });
		if (complete != null)
		{
			if (complete == m_currentTimedDoomsday)
			{
				complete.CurrentState = ApocalypseData.LoadedState.Unused;
				// don't unload a timed event doomsday scene as it may be needed for the next time the event is active
			}
			else
			{
				// A normal scene is not unloaded here; it waits for LoadNextApocalypse to bring in
				// a replacement, and that load's callback evicts it.
				complete.CurrentState = ApocalypseData.LoadedState.UsedAwaitingUnload;
				LoadNextApocalypse();
			}
		}
	}

	private void LoadNextApocalypse()
	{
		List<ApocalypseData> availableApocalypses = GetAvailableApocalypses();
		if (availableApocalypses.Count > 0)
		{
			availableApocalypses.Shuffle();

			// The first entry after shuffling is loaded; when no unlocked, unloaded template
			// exists nothing loads and the finished scene stays in the pool.
			ApocalypseData next = availableApocalypses[0];
			Log.Debug("Loading next apocalypse: " + next.Name);

			StartCoroutine(next.LoadAsync(delegate(ApocalypseData data) 
			{
				// Runs only after both assets have loaded, so the new scene is playable before the
				// old one is dropped.
				data.CurrentState = ApocalypseData.LoadedState.Unused;
				LoadedDoomsdays.Add (data);
				UnloadedDoomsdays.Remove(data);

				for (int i = 0; i < LoadedDoomsdays.Count; ++i)
				{
					ApocalypseData d = LoadedDoomsdays[i];
					if (d.CurrentState == ApocalypseData.LoadedState.UsedAwaitingUnload)
					{
						// The evicted scene is reset to Unused so it starts clean if it is loaded
						// again. Only the first waiting scene is evicted, and the break stops the
						// loop after RemoveAt shifts the list.
						d.CurrentState = ApocalypseData.LoadedState.Unused;
						d.Unload();

						UnloadedDoomsdays.Add (d);
						LoadedDoomsdays.RemoveAt(i);
						break;
					}
				}

				// Asks Unity to free assets that are no longer referenced, now that the evicted
				// scene's references are cleared.
				StartCoroutine(UnloadUnusedssets());
			}));
		}
	}

	IEnumerator UnloadUnusedssets()
	{
		yield return Resources.UnloadUnusedAssets();
	}
}
