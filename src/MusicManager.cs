/*
 * Owns every music track as an AudioPlayingEvent keyed by track type, each with its own
 * AudioSource added to this GameObject in Start, and keeps one of them as the current track.
 * Update advances all tracks each frame, and the tracks' static fade-out and finished callbacks
 * feed back into this class to choose what plays next. PlayMainTheme picks among space-base music,
 * the current location's incident music, timed-event themes and three rotating main themes,
 * building timed-event tracks the first time they are needed. Mute state comes from a saved
 * preference and is applied to every registered source.
 */
using UnityEngine;
using UnityEngine.Audio;
using System;
using System.Collections.Generic;
using System.Collections;

public class MusicManager : MonoBehaviour
{
	public AudioMixerGroup MixerGroup;

	[Header("MUSIC LIST")]
	[Space(5)]
	public MusicList MusicList;

	[Space(5)]
	[Header("TIMED EVENT MUSIC LIST")]
	public TimedMusicClips[] TimedEventMusicList;

	/// <summary>
	/// Index into the three-slot theme rotation, kept between 0 and xmasThemeCount - 1 by
	/// IncrementMainTheme and DecrementMainTheme.
	/// </summary>
	int m_mainThemeTrack;
	const int xmasThemeCount = 3;

	Dictionary<MusicTrackType, AudioPlayingEvent> m_musicDictionary = new Dictionary<MusicTrackType, AudioPlayingEvent>();
	List<AudioPlayingEvent> m_mainThemeTracks = new List<AudioPlayingEvent>();
	List<AudioPlayingEvent> m_timedEventTracks = new List<AudioPlayingEvent>();
	/// <summary>
	/// Every registered source, so mute settings reach all tracks, including timed-event tracks
	/// added later.
	/// </summary>
	List<AudioSource> m_audioSources = new List<AudioSource>();

	AudioPlayingEvent m_currentPlayingEvent;

	MusicTrackType m_currentSpaceBaseType = MusicTrackType.SpaceBaseNoFriends;
	/// <summary>
	/// Once set, SetSpacebaseMusicFriends no longer changes the space-base track.
	/// </summary>
	bool ChoseSpaceBaseMusic = false;

	static MusicManager _instance;

	public AudioPlayingEvent CurrentPlayingEvent { get { return m_currentPlayingEvent; } }

	public bool PausedForDeviceMusic { get; set; }

	public static MusicManager Instance
	{
		get
		{
			if (_instance == null)
			{
				// Looked up in the scene on first access and cached; callers such as MusicTrigger
				// still check for null.
				_instance = FindObjectOfType<MusicManager>();
			}
			return _instance;
		}
	}

	void Start ()
	{
		// These static events are raised by every AudioPlayingEvent, so this manager hears about
		// all tracks.
		AudioPlayingEvent.AudioClipFadingOut += OnAudioPlayingEventFadeOutStarted;
		AudioPlayingEvent.AudioClipFinished += OnAudioPlayingEventEnded;

		// Main themes are added in order, so index 0 to 2 of m_mainThemeTracks line up with
		// m_mainThemeTrack.
		AddMainMusic (MusicTrackType.Main0, CreatePlayingEvent (MusicTrackType.Main0, MusicList.Main0));
		AddMainMusic (MusicTrackType.Main1, CreatePlayingEvent (MusicTrackType.Main1, MusicList.Main1));
		AddMainMusic (MusicTrackType.Main2, CreatePlayingEvent (MusicTrackType.Main2, MusicList.Main2));

		AddMusic (MusicTrackType.Button, CreatePlayingEvent (MusicTrackType.Button, MusicList.Button));
		AddMusic (MusicTrackType.ButtonPost, CreatePlayingEvent (MusicTrackType.ButtonPost, MusicList.ButtonPost));

		AddMusic (MusicTrackType.Wheel, CreatePlayingEvent (MusicTrackType.Wheel, MusicList.Wheel));
		AddMusic (MusicTrackType.WheelPost, CreatePlayingEvent (MusicTrackType.WheelPost, MusicList.WheelPost));

		// Space base sound
		AddMusic (MusicTrackType.SpaceBaseNoFriends, CreatePlayingEvent (MusicTrackType.SpaceBaseNoFriends, MusicList.SpaceBaseNoFriends));
		AddMusic (MusicTrackType.SpaceBaseNoFriendsInstrumental, CreatePlayingEvent (MusicTrackType.SpaceBaseNoFriendsInstrumental, MusicList.SpaceBaseNoFriendsInstrumental));
		AddMusic (MusicTrackType.SpaceBaseHaveFriends, CreatePlayingEvent (MusicTrackType.SpaceBaseHaveFriends, MusicList.SpaceBaseHaveFriends));
		AddMusic (MusicTrackType.SpaceBaseHaveFriendsInstrumental, CreatePlayingEvent (MusicTrackType.SpaceBaseHaveFriendsInstrumental, MusicList.SpaceBaseHaveFriendsInstrumental));

		// Incidents
		AddMusic(MusicTrackType.Elves, CreatePlayingEvent(MusicTrackType.Elves, MusicList.XMasElvesSong));
		AddMusic (MusicTrackType.Spider, CreatePlayingEvent (MusicTrackType.Spider, MusicList.SpiderIncident));
		AddMusic (MusicTrackType.Fire, CreatePlayingEvent (MusicTrackType.Fire, MusicList.FireIncident));
		AddMusic (MusicTrackType.Jungle, CreatePlayingEvent (MusicTrackType.Jungle, MusicList.JungleIncident));
		AddMusic (MusicTrackType.Zombies, CreatePlayingEvent (MusicTrackType.Zombies, MusicList.ZombieIncident));
		AddMusic (MusicTrackType.Fireworks, CreatePlayingEvent (MusicTrackType.Fireworks, MusicList.FireWorksIncident));

		// Sources are created muted or unmuted already; this applies the saved setting once more
		// before the first theme starts.
		RestoreMusicSetting ();
		PlayMainTheme ();
	}

	void Update ()
	{
		// Iterates a copy, because a track's Update can lead through the finished callback to
		// PlayMainTheme, which may add timed-event tracks to the dictionary while it is being
		// enumerated.
		foreach(var clip in new List<KeyValuePair<MusicTrackType, AudioPlayingEvent>>(m_musicDictionary))
		{
			clip.Value.Update ();
		}
	}

	public void PlayMusic (MusicTrackType trackType, bool continuePrevious = false, bool mustPlayUntilFinished = false)
	{
		// A track started with mustPlayUntilFinished blocks every switch until it stops or reaches
		// its fade-out point.
		if(m_currentPlayingEvent != null && m_currentPlayingEvent.MustPlayTillFinished)
			return;

		if(m_musicDictionary.ContainsKey (trackType))
		{
			if(m_currentPlayingEvent != null)
			{
				// Asking for the track already current replays it under the continuePrevious rules
				// instead of stopping it.
				if(m_currentPlayingEvent == m_musicDictionary[trackType])
				{
					m_musicDictionary[trackType].Play (continuePrevious, mustPlayUntilFinished);
					return;
				}

				// Stop without immediate lets the old track fade out while the new one starts.
				m_currentPlayingEvent.Stop ();
			}

			m_currentPlayingEvent = m_musicDictionary[trackType];
			m_currentPlayingEvent.Play (continuePrevious, mustPlayUntilFinished);
		}
		else
		{
			Debug.LogWarning (trackType.ToString () + " does not exist.", gameObject);
		}
	}

	public void PlayMainTheme (bool continuePrevious = false, bool mustPlayUntilFinished = false)
	{
		if(m_currentPlayingEvent != null && m_currentPlayingEvent.MustPlayTillFinished)
			return;

		// Space-base state and incident music both take priority over the main-theme rotation.
		if(ClickerGameController.Instance.MainState == ClickerGameController.GameMainState.SpaceBase) 
		{
			PlaySpaceBaseTheme (continuePrevious);
			return;
		}

		int shopID = ClickerGameController.Instance.arrowSelector.ScrollingContent.CurrentIndex;
		IncidentConfig incidentConfig = IncidentsManager.Instance.GetIncidentForLocation(shopID);
		
		if (incidentConfig != null) 
		{
			IncidentsManager.Instance.UpdateBGM(shopID);
			PlayMusic(IncidentsManager.Instance.CurrentIncidentBGM, continuePrevious);
			return;
		}

		AudioPlayingEvent mainThemeTrack = m_mainThemeTracks[m_mainThemeTrack];

		var timedEvent = TimeLockManager.Instance.GetCurrentTimedEvent ();
		if(timedEvent != null && TimedEventMusicList != null)
		{
			for(int j = 0; j < TimedEventMusicList.Length; ++j)
			{
				if(TimedEventMusicList[j].TimedEventId == timedEvent.ID)
				{
					// The current rotation index must exist in the event's clip list for a
					// timed-event track to replace the main theme.
					if(TimedEventMusicList[j].TimedAudioEvents != null && TimedEventMusicList[j].TimedAudioEvents.Count >= 0 && m_mainThemeTrack < TimedEventMusicList[j].TimedAudioEvents.Count)
					{
						// Timed-event tracks are built lazily the first time their event is seen.
						// They are then added to the dictionary; a TrackType already there reuses
						// its existing entry.
						if(m_timedEventTracks.Count == 0)
						{
							var timedMusicClips = TimedEventMusicList[j];
							for(int i = 0; i < timedMusicClips.TimedAudioEvents.Count; ++i)
							{
								var musicClip = timedMusicClips.TimedAudioEvents[i];
								AudioPlayingEvent existingEvent;
								if(m_musicDictionary.TryGetValue(musicClip.TrackType, out existingEvent))
								{
									m_timedEventTracks.Add(existingEvent);
								}
								else
								{
									AddTimedEventMainMusic(musicClip.TrackType, CreatePlayingEvent(musicClip.TrackType, musicClip.AudioEvent));
								}
							}
						}

						// When a timed-event clip list is shorter than the rotation, the index can
						// still fall outside it; the plain main theme is kept.
						if(m_mainThemeTrack < m_timedEventTracks.Count)
						{
							mainThemeTrack = m_timedEventTracks[m_mainThemeTrack];
						}
					}
					break;
				}
			}
		}
		else if(timedEvent == null && m_timedEventTracks.Count > 0)
		{
			// Cached timed-event tracks are forgotten when no event is active; their dictionary
			// entries remain and are reused through TryGetValue next time.
			m_timedEventTracks.Clear();
		}

		// EndTime is non-zero only after a Play, so this branch runs for a track that has played
		// and reached its fade-out window, then moves the rotation on.
		if(mainThemeTrack.EndTime != 0.0f && mainThemeTrack.PlayTime >= (mainThemeTrack.EndTime - mainThemeTrack.FadeLength))
		{
			mainThemeTrack = IncrementMainTheme ();
			var stopped = false;
			// Plays the new slot and stops the other two; stopped records whether the current
			// track was one of them so it is not stopped twice.
			for(int i = 0; i < xmasThemeCount; ++i)
			{
				if(TimeLockManager.Instance.IsTimedEventActive() && m_timedEventTracks.Count > 0)
				{
					if(i == m_mainThemeTrack)
					{
						m_timedEventTracks[i].Play(false, false);
					}
					else
					{
						m_timedEventTracks[i].Stop(false);
					}

					stopped |= (m_currentPlayingEvent != null && m_currentPlayingEvent == m_timedEventTracks[i]);
				}
				else
				{
					if(i == m_mainThemeTrack)
					{
						m_mainThemeTracks[i].Play(false, false);
					}
					else
					{
						m_mainThemeTracks[i].Stop(false);
					}

					stopped |= (m_currentPlayingEvent != null && m_currentPlayingEvent == m_mainThemeTracks[i]);
				}
			}

			if(m_currentPlayingEvent != null && !stopped)
			{
				m_currentPlayingEvent.Stop(false);
			}

			m_currentPlayingEvent = mainThemeTrack;
		}
		else
		{
			if(m_currentPlayingEvent != null && m_currentPlayingEvent == mainThemeTrack)
			{
				mainThemeTrack.Play (continuePrevious, mustPlayUntilFinished);
				return;
			}

			if(m_currentPlayingEvent != null)
			{
				m_currentPlayingEvent.Stop (false);
			}

			m_currentPlayingEvent = mainThemeTrack;
			// mustPlayUntilFinished is not passed on when switching to a different main theme.
			m_currentPlayingEvent.Play (continuePrevious, false);
		}
	}

	public void StopMusic(bool immediate = false)
	{
		if (m_currentPlayingEvent != null)
		{
			m_currentPlayingEvent.Stop(immediate);
		}
	}

	public void FadeSpaceBaseMusic (float targetVolume, float duration)
	{
		StartCoroutine (FadeMusicToVolumeCoroutine (m_musicDictionary[MusicTrackType.SpaceBaseHaveFriends], targetVolume, duration));
		StartCoroutine (FadeMusicToVolumeCoroutine (m_musicDictionary[MusicTrackType.SpaceBaseHaveFriendsInstrumental], targetVolume, duration));
		StartCoroutine (FadeMusicToVolumeCoroutine (m_musicDictionary[MusicTrackType.SpaceBaseNoFriends], targetVolume, duration));
		StartCoroutine (FadeMusicToVolumeCoroutine (m_musicDictionary[MusicTrackType.SpaceBaseNoFriendsInstrumental], targetVolume, duration));
	}

	public void FadeMusicToVolume (float targetVolume, float duration)
	{
		if(m_currentPlayingEvent == null)
			return;

		StartCoroutine (FadeMusicToVolumeCoroutine (m_currentPlayingEvent, targetVolume, duration));
	}

	IEnumerator FadeMusicToVolumeCoroutine (AudioPlayingEvent currentEvent, float targetVolume, float duration)
	{
		float startingVolume = currentEvent.Volume;
		float timeElapsed = 0f;
		// Progress uses Time.fixedDeltaTime each frame, so with 0.02 a 1 second fade lasts about
		// 51 frames whatever the frame time.
		while (timeElapsed <= duration)
		{
			float t = timeElapsed / duration;
			currentEvent.Volume = Mathf.Lerp (startingVolume, targetVolume, t);
			timeElapsed += Time.fixedDeltaTime;
			yield return null;
		}
		
		// Sets the exact target, since the loop's last step usually stops short of it.
		currentEvent.Volume = targetVolume;
	}

	public void PauseMusicForDeviceMusic (bool pause)
	{
		PausedForDeviceMusic = pause;
		if(pause)
		{
			MuteMusic ();
		}
		else
		{
			RestoreMusicSetting ();
		}
	}

	public bool IsCurrentlyPlaying(MusicTrackType track)
	{
		// Unregistered track types report false.
		return m_musicDictionary.ContainsKey (track) ? (m_currentPlayingEvent != null && m_currentPlayingEvent.TrackType == track && m_currentPlayingEvent.IsPlaying) : false;
	}

	public AudioPlayingEvent IncrementMainTheme ()
	{
		m_mainThemeTrack++;

		// Wraps after the last slot: 2 goes to 0.
		if(m_mainThemeTrack > xmasThemeCount - 1)
		{
			m_mainThemeTrack = 0;
		}

		// Returns the timed-event track for the new slot only while an event is active and that
		// slot exists.
		return TimeLockManager.Instance.IsTimedEventActive() && m_timedEventTracks.Count > m_mainThemeTrack ? m_timedEventTracks[m_mainThemeTrack] : m_mainThemeTracks[m_mainThemeTrack];
	}

	public void DecrementMainTheme()
	{
		m_mainThemeTrack -= 1;
		if(m_mainThemeTrack < 0)
		{
			// Wraps below the first slot: 0 goes to 2, then the theme is replayed from the new
			// slot.
			m_mainThemeTrack = xmasThemeCount - 1;
		}

		PlayMainTheme ();
	}

	void AddMainMusic (MusicTrackType trackType, AudioPlayingEvent playingEvent)
	{
		m_mainThemeTracks.Add (playingEvent);
		m_musicDictionary.Add (trackType, playingEvent);
		m_audioSources.Add (playingEvent.Source);
	}

	void AddTimedEventMainMusic (MusicTrackType trackType, AudioPlayingEvent playingEvent)
	{
		m_timedEventTracks.Add (playingEvent);
		m_musicDictionary.Add (trackType, playingEvent);
		m_audioSources.Add (playingEvent.Source);
	}

	void AddMusic (MusicTrackType trackType, AudioPlayingEvent playingEvent)
	{
		m_musicDictionary.Add (trackType, playingEvent);
		m_audioSources.Add (playingEvent.Source);
	}

	public AudioPlayingEvent CreatePlayingEvent (MusicTrackType trackType, AudioEvent audioEvent)
	{
		// Each track gets its own AudioSource on this GameObject, muted when the saved setting has
		// music off.
		var source = gameObject.AddComponent<AudioSource> ();
		source.mute = !IsMusicEnabled ();

		if(MixerGroup != null)
		{
			source.outputAudioMixerGroup = MixerGroup;
		}

		return new AudioPlayingEvent (audioEvent, source, trackType);
	}

	/// <summary>
	/// Called when any track enters its fade-out window and picks the follow-up from the track type
	/// and the game state; Button and Wheel get no follow-up.
	/// </summary>
	void OnAudioPlayingEventFadeOutStarted (AudioPlayingEvent playingEvent)
	{
		var currentGameState = ClickerGameController.Instance.State;

		switch(playingEvent.TrackType)
		{
		case MusicTrackType.Button:
		case MusicTrackType.Wheel:
			break;
		case MusicTrackType.ButtonPost:
		case MusicTrackType.WheelPost:
			if(currentGameState == ClickerGameController.GameState.Doomsday)
			{
				PlayMusic(MusicTrackType.Button);
			}
			else if(currentGameState == ClickerGameController.GameState.Wheel)
			{
				PlayMusic(MusicTrackType.Wheel);
			}
			else
			{
				// continuePrevious resumes the main theme from its saved play time.
				PlayMainTheme (true);
			}
			break;
		case MusicTrackType.SpaceBaseNoFriends:
			if(currentGameState == ClickerGameController.GameState.None)
			{
				// With no game state active, the vocal space-base track hands over to its
				// instrumental version.
				PlayMusic(MusicTrackType.SpaceBaseNoFriendsInstrumental);
			}
			else if(currentGameState == ClickerGameController.GameState.Doomsday)
			{
				PlayMusic(MusicTrackType.Button);
			}
			else if(currentGameState == ClickerGameController.GameState.Wheel)
			{
				PlayMusic(MusicTrackType.Wheel);
			}
			else
			{
				PlayMainTheme (true);
			}
			break;
		case MusicTrackType.SpaceBaseHaveFriends:
			if(currentGameState == ClickerGameController.GameState.None)
			{
				PlayMusic(MusicTrackType.SpaceBaseHaveFriendsInstrumental);
			}
			else if(currentGameState == ClickerGameController.GameState.Doomsday)
			{
				PlayMusic(MusicTrackType.Button);
			}
			else if(currentGameState == ClickerGameController.GameState.Wheel)
			{
				PlayMusic(MusicTrackType.Wheel);
			}
			else
			{
				PlayMainTheme (true);
			}
			break;
		}
	}

	public void SetChooseSpaceBaseMusic (bool chose)
	{
		ChoseSpaceBaseMusic = chose;
	}

	public void PlaySpaceBaseTheme (bool continuePrevious = false)
	{
		// Groups the wanted track and the current track into with-friends and without-friends
		// families, vocal or instrumental alike.
		bool currentTypePlaying = m_currentSpaceBaseType == MusicTrackType.SpaceBaseHaveFriends || m_currentSpaceBaseType == MusicTrackType.SpaceBaseHaveFriendsInstrumental;
		bool currentTypeNotPlaying = m_currentSpaceBaseType == MusicTrackType.SpaceBaseNoFriends || m_currentSpaceBaseType == MusicTrackType.SpaceBaseNoFriendsInstrumental;
		
		bool oldTypePlaying = false;
		bool oldTypeNotPlaying = false;
		if (m_currentPlayingEvent != null) 
		{
			oldTypePlaying = m_currentPlayingEvent.TrackType == MusicTrackType.SpaceBaseHaveFriends || m_currentPlayingEvent.TrackType == MusicTrackType.SpaceBaseHaveFriendsInstrumental;
			oldTypeNotPlaying = m_currentPlayingEvent.TrackType == MusicTrackType.SpaceBaseNoFriends || m_currentPlayingEvent.TrackType == MusicTrackType.SpaceBaseNoFriendsInstrumental;
		}
		
		// Nothing is restarted when the current track already belongs to the wanted family, so an
		// instrumental handover is not replaced by the vocal track.
		if (currentTypePlaying) 
		{
			if (oldTypePlaying)
				return;
		}
		if (currentTypeNotPlaying) 
		{
			if (oldTypeNotPlaying)
				return;
		}

		PlayMusic (m_currentSpaceBaseType, continuePrevious);
	}

	public void SetSpacebaseMusicFriends (bool friends)
	{
		if(ChoseSpaceBaseMusic)
			return;

		if(friends)
		{
			m_currentSpaceBaseType = MusicTrackType.SpaceBaseHaveFriends;
		}
		else
		{
			m_currentSpaceBaseType = MusicTrackType.SpaceBaseNoFriends;
		}
	}

	public void ChangeSpaceBaseMusic ()
	{
		if(m_currentSpaceBaseType == MusicTrackType.SpaceBaseHaveFriends || m_currentSpaceBaseType == MusicTrackType.SpaceBaseHaveFriendsInstrumental)
		{
			m_currentSpaceBaseType = MusicTrackType.SpaceBaseNoFriends;
		}
		else if(m_currentSpaceBaseType == MusicTrackType.SpaceBaseNoFriends || m_currentSpaceBaseType == MusicTrackType.SpaceBaseNoFriendsInstrumental)
		{
			m_currentSpaceBaseType = MusicTrackType.SpaceBaseHaveFriends;
		}

		// A manual change marks the choice so later friend-status updates leave it alone.
		ChoseSpaceBaseMusic = true;
		PlaySpaceBaseTheme (false);
	}

	public void OnAudioPlayingEventEnded(AudioPlayingEvent playingEvent)
	{
		int trackId = (int)playingEvent.TrackType;
		// Track types whose numeric values fall in these ranges restart the main-theme flow when
		// they finish; any other finished track gets no follow-up.
		bool isMainTheme = (trackId >= 0 && trackId <= 2) || (trackId >= 11 && trackId <= 13);
		bool isTimedEventTheme = trackId >= 5000;

		if(isMainTheme || isTimedEventTheme)
		{
			PlayMainTheme();
		}
	}

	// Audio related settings
	public bool IsMusicEnabled ()
	{
		// A missing preference counts as enabled; 1 means on and 0 off.
		return PlayerPrefs.GetInt ("MusicSetting", 1) == 1;
	}
	
	public void ToggleMusicSetting ()
	{
		bool isEnabled = IsMusicEnabled ();
		// Flips the saved value and applies it to every source at once.
		PlayerPrefs.SetInt ("MusicSetting", isEnabled ? 0 : 1);
		RestoreMusicSetting();
	}
	
	public void MuteMusic ()
	{
		foreach (AudioSource source in m_audioSources) 
		{
			// Leaves the saved preference alone, so RestoreMusicSetting can bring the previous
			// state back.
			source.mute = true;
		}
	}

	// Restore saved music settings
	public void RestoreMusicSetting ()
	{
		var isEnabled = IsMusicEnabled ();
		foreach (AudioSource source in m_audioSources) 
		{
			source.mute = !isEnabled;
		}
	}
    
	[Serializable]
	public class TimedMusicClips
	{
		public TimedEvent.TimedEventID TimedEventId;
		public List<TimedMusicClip> TimedAudioEvents;
	}

	[Serializable]
	public class TimedMusicClip
	{
		public MusicTrackType TrackType;
		public AudioEvent AudioEvent;
	}

}
