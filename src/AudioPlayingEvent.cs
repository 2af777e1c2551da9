/*
 * Wraps one AudioSource playing one AudioEvent and moves it through a Stopped, Playing, FadingIn
 * and FadingOut state machine that its owner must advance by calling Update every frame. Play and
 * Stop start or end playback and use a fade whenever the event defines fade curves. Update counts
 * elapsed play time, evaluates the fade curves and stops non-looping clips once they pass their
 * length. The source volume is the caller's Volume times the current fade level times the event's
 * own volume, and is written to the source only when marked dirty. Two static callbacks, shared by
 * every instance, report a clip reaching its fade-out point and a clip finishing.
 */
using UnityEngine;
using System;

public class AudioPlayingEvent
{
	/// <summary>
	/// Static, so one subscriber hears every instance; Update raises it at most once per Play, when
	/// play time enters the last FadeLength seconds of the clip.
	/// </summary>
	public static Action<AudioPlayingEvent> AudioClipFadingOut;
	/// <summary>
	/// Raised only from an immediate stop that happens after play time has passed EndTime, so
	/// interrupted tracks never report finishing.
	/// </summary>
	public static Action<AudioPlayingEvent> AudioClipFinished;

	/// <summary>
	/// Fade multiplier taken from the fade curves; StartFadeIn and StartFadeOut also use it to
	/// resume a reversed fade from the current level.
	/// </summary>
	float m_fFadeVol = 1.0f;
	float m_fadeInLength;
	float m_fadeOutLength;
	bool m_stopAfterFade;
	bool m_fadeOutInvoked;
	float m_fadeInTimeElapsed;
	float m_fadeOutTimeElapsed;

	/// <summary>
	/// All three start dirty so the first UpdateChannels pushes volume, pitch and pan to the
	/// source.
	/// </summary>
	bool m_volIsDirty = true;
	bool m_pitchIsDirty = true;
	bool m_panIsDirty = true;

	float m_fVolume = 1.0f;
	float m_fPitch = 1.0f;
	float m_fPan;

	public enum PlayState
	{
		Stopped,
		Playing,
		FadingIn,
		FadingOut,
	}

	PlayState m_state;

	public AudioPlayingEvent (AudioEvent audioEvent, AudioSource source, MusicTrackType type)
	{
		if(audioEvent != null)
		{
			Event = audioEvent;
			if(Event.DoFadeIn)
			{
				m_fFadeVol = Event.FadeIn.Evaluate(0.0f);
				// A fade's length is the time of its curve's last key; keys at 0 and 2.5 give a
				// 2.5 second fade.
				m_fadeInLength = Event.FadeIn.keys[Event.FadeIn.length - 1].time;
			}
			
			if(Event.DoFadeOut)
			{
				m_fadeOutLength = Event.FadeOut.keys[Event.FadeOut.length - 1].time;
			}
			
			source.clip = Event.Sample;

			source.loop = audioEvent.Loop;
		}
		
		Source = source;

		TrackType = type;
	}

	public float PlayTime { get; private set; }
	public float EndTime { get; private set; }
	public float FadeLength { get { return m_fadeOutLength; } }

	public AudioEvent Event { get; private set; }
	public AudioSource Source { get; private set; }
	public MusicTrackType TrackType { get; set; }
	public bool MustPlayTillFinished { get; set; }

	public float Volume
	{
		get { return m_fVolume; }
		set
		{
			m_fVolume = value;
			m_volIsDirty = true;
			UpdateChannels ();
		}
	}

	public float Pitch
	{
		get { return m_fPitch; }
		set
		{
			m_fPitch = Mathf.Clamp (value, 0.0f, 2.0f);
			m_pitchIsDirty = true;
			UpdateChannels ();
		}
	}

	public float Pan
	{
		get { return m_fPan; }
		set
		{
			m_fPan = Mathf.Clamp (value, -1.0f, 1.0f);
			m_panIsDirty = true;
			UpdateChannels ();
		}
	}

	public PlayState State
	{
		get { return m_state; }
		private set { m_state = value; }
	}

	/// <summary>
	/// Relies on Stopped being the first enum member, so every other state counts as playing.
	/// </summary>
	public bool IsPlaying { get { return m_state > PlayState.Stopped; } }

	public void Play (bool continuePrevious = false, bool mustPlayUntilFinished = false)
	{
		MustPlayTillFinished = mustPlayUntilFinished;
		m_fadeOutInvoked = false;

		if(continuePrevious)
		{
			// Resuming a track that is already audible changes nothing except the flags set above.
			if(State == PlayState.Playing || State == PlayState.FadingIn)
				return;

			// A fading-out track keeps its current source position, so the fade-in picks up where
			// the sound is.
			if(State != PlayState.FadingOut)
				Source.time = PlayTime;
		}
		else
		{
			PlayTime = 0.0f;
			Source.time = 0.0f;
		}

		// EndTime stays 0 until the first Play, which MusicManager uses to tell a never-played
		// track apart.
		EndTime = Source.clip.length;
		Source.loop = Event.Loop;

		if(!Source.isPlaying)
			Source.Play();

		if(Event.DoFadeIn)
		{
			StartFadeIn ();
		}
		else
		{
			m_fFadeVol = 1.0f;
			m_volIsDirty = true;
			UpdateChannels ();
			State = PlayState.Playing;
		}
	}

	public void Stop (bool immediate = false)
	{
		if(!IsPlaying)
			return;

		if(immediate || !Event.DoFadeOut)
		{
			State = PlayState.Stopped;

			MustPlayTillFinished = false;

			Source.Stop ();

			// Only a stop at the end of the clip reports finishing.
			if(PlayTime > EndTime)
			{
				if(AudioClipFinished != null)
				{
					AudioClipFinished(this);
				}
			}
		}
		else
		{
			StartFadeOut (true);
		}
	}

	public void Update ()
	{
		if(!IsPlaying)
			return;

		PlayTime += Time.deltaTime;

		if(PlayTime > EndTime)
		{
			// A looping clip re-reads the source position, so PlayTime wraps back to near zero
			// instead of growing past EndTime.
			if(!Event.Loop)
			{
				Stop (true);
			}
			else
			{
				PlayTime = Source.time;
			}
		}

		if(State == PlayState.FadingIn)
		{
			m_fadeInTimeElapsed += Time.deltaTime;

			m_fFadeVol = Event.FadeIn.Evaluate (m_fadeInTimeElapsed);
			m_volIsDirty = true;

			if(m_fadeInTimeElapsed >= m_fadeInLength)
			{
				State = PlayState.Playing;
			}
		}
		else if(State == PlayState.FadingOut)
		{
			m_fadeOutTimeElapsed += Time.deltaTime;

			m_fFadeVol = Event.FadeOut.Evaluate(m_fadeOutTimeElapsed);
			m_volIsDirty = true;

			if(m_fadeOutTimeElapsed >= m_fadeOutLength)
			{
				if(m_stopAfterFade)
				{
					Stop (true);
				}
				else
				{
					State = PlayState.Playing;
				}
			}
		}

		if(Event.DoFadeIn && State != PlayState.FadingIn && State != PlayState.FadingOut && PlayTime < m_fadeOutLength)
		{
			StartFadeIn ();
		}

		// With a 60 second clip and a 3 second fade-out this fires once play time reaches 57
		// seconds.
		if(Event.DoFadeOut && PlayTime >= (EndTime - m_fadeOutLength) && AudioClipFadingOut != null && !m_fadeOutInvoked)
		{
			m_fadeOutInvoked = true;
			MustPlayTillFinished = false;
			AudioClipFadingOut(this);
		}

		UpdateChannels ();
	}

	void StartFadeIn ()
	{
		if(!Event.DoFadeIn)
			return;

		if(State == PlayState.Playing || State == PlayState.FadingOut)
		{
			// Starts the fade-in at the point matching the current level: a fade level of 0.5 with
			// a 4 second fade-in gives 2 seconds already elapsed.
			m_fadeInTimeElapsed = m_fFadeVol * m_fadeInLength;
			State = PlayState.FadingIn;
		}
		else if(State == PlayState.Stopped)
		{
			m_fadeInTimeElapsed = 0.0f;

			m_fFadeVol = Event.FadeIn.Evaluate (m_fadeInTimeElapsed);
			m_volIsDirty = true;
			UpdateChannels ();

			State = PlayState.FadingIn;
		}
	}

	void StartFadeOut (bool stopAfterFade)
	{
		if(!Event.DoFadeOut)
			return;

		m_stopAfterFade = stopAfterFade;

		if(State == PlayState.Playing || State == PlayState.FadingIn)
		{
			// Mirrors the fade-in case: a fade level of 0.5 with a 2 second fade-out starts 1
			// second in.
			m_fadeOutTimeElapsed = m_fadeOutLength - (m_fFadeVol * m_fadeOutLength);
			State = PlayState.FadingOut;
			MustPlayTillFinished = false;
		}
	}

	void UpdateChannels ()
	{
		if(m_volIsDirty)
		{
			// A Volume of 0.8, a fade level of 0.5 and an event volume of 1 give a source volume
			// of 0.4.
			Source.volume = m_fVolume * m_fFadeVol * Event.Volume;
		}

		if(m_pitchIsDirty)
		{
			Source.pitch = m_fPitch;
		}

		if(m_panIsDirty)
		{
			Source.panStereo = m_fPan;
		}

		// Flags are cleared together, so a value is written again only after its setter or a fade
		// marks it dirty.
		m_volIsDirty = false;
		m_pitchIsDirty = false;
		m_panIsDirty = false;
	}
}
