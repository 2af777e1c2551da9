/*
 * Drives a legacy Animation component for a character placed in a Room. Initialise registers the
 * clips by name, and OnReparented moves the rarity and incident event handlers from the old room
 * to the new one. When an incident starts, the character either freezes every animation state on
 * its last frame or switches to an incident clip. Otherwise the default clip plays from a random
 * offset. On a rarity change an upgrade clip plays once and then crossfades into the default clip.
 */
using UnityEngine;

public class CharacterAnimation : MonoBehaviour
{
	public Animation	Animation;
	public AnimationClip DefaultClip;
	public AnimationClip UpgradeClip;
	public AnimationClip IncidentAnimation;
	private Room		Room { get; set; }

	/// <summary>
	/// True while the room's incident is active and its resource either freezes character animation
	/// or plays an incident clip.
	/// </summary>
	private bool		IncidentActive
	{
		get
		{
			bool active = Room != null && Room.RoomIncident.Active && Room.RoomIncident.Incident.Resource.StopsCharacterAnimation;
			active |= Room != null && Room.RoomIncident.Active && Room.RoomIncident.Incident.Resource.PlaysIncidentAnimation;
			return active;
		}
	}
	/// <summary>
	/// Also requires an incident clip on this component and no RoomOddball on this object or its
	/// parents, so oddball rooms never switch to incident clips.
	/// </summary>
	private bool PlaysIncidentAnimation
	{
		get
		{
			return Room != null && Room.RoomIncident.Incident != null && Room.RoomIncident.Active && Room.RoomIncident.Incident.Resource.PlaysIncidentAnimation && IncidentAnimation != null && GetComponentInParent<RoomOddball>() == null;
		}
	}

	/// <summary>
	/// Clips are added under their own names because every later Play, Stop and state lookup finds
	/// them by name.
	/// </summary>
	public void	Initialise()
    {
		if (Animation != null)
        {
			if (DefaultClip != null)
				Animation.AddClip(DefaultClip, DefaultClip.name);

			if (UpgradeClip != null)
				Animation.AddClip(UpgradeClip, UpgradeClip.name);

			if (IncidentAnimation != null)
				Animation.AddClip(IncidentAnimation, IncidentAnimation.name);
        }
    }

	public void	OnReparented(Room room)
    {
		// Reparenting to the same room returns early, so its handlers are never subscribed twice.
		if (Room == room)
			return;

		// Handlers come off the old room first, so its events stop driving this character after a
		// move.
		if (Room != null)
        {
			Room.OnRarityChangedAnimEvent -= RefreshRarity;
			Room.RoomIncident.OnIncidentStarted -= OnIncidentStarted;
			Room.RoomIncident.OnIncidentEnded -= OnIncidentEnded;
		}

		Room = room;

		if (Room != null)
        {
			Room.OnRarityChangedAnimEvent += RefreshRarity;
			Room.RoomIncident.OnIncidentStarted += OnIncidentStarted;
			Room.RoomIncident.OnIncidentEnded += OnIncidentEnded;
			// Matches the room's current incident state at once when the character joins a room
			// mid-incident.
			SetAnimationEnabled(!Room.RoomIncident.Active);
		}
    }

	private void OnIncidentStarted()
    {
		// The incident clip is taken from the resource only when none is assigned yet, and it
		// stays assigned for later incidents.
		if (Room != null && Room.RoomIncident != null && Room.RoomIncident.Active && Room.RoomIncident.Incident.Resource.PlaysIncidentAnimation && Room.RoomIncident.Incident.Resource.IncidentAnimationClip != null && IncidentAnimation == null)
        {
			IncidentAnimation = Room.RoomIncident.Incident.Resource.IncidentAnimationClip;
			if (IncidentAnimation != null)
				Animation.AddClip(IncidentAnimation, IncidentAnimation.name);
		}
		SetAnimationEnabled(false);
	}

	private void OnIncidentEnded()
    {
		if (IncidentAnimation != null && Animation.IsPlaying(IncidentAnimation.name))
			Animation.Stop(IncidentAnimation.name);

		SetAnimationEnabled(true);
	}

	private void SetAnimationEnabled(bool enabled)
    {
		if (Animation != null)
        {
			// Freezing sets normalizedTime to 1 and speed to 0, which pins each state on its final
			// frame.
			if (Room != null && Room.RoomIncident.Incident != null && Room.RoomIncident.Incident.Resource.StopsCharacterAnimation && !enabled)
            {
				foreach (AnimationState state in Animation)
                {
					state.normalizedTime = 1f;
					state.speed = 0f;
				}
			}
			else if (PlaysIncidentAnimation && !Room.RoomIncident.Incident.Resource.StopsCharacterAnimation && !enabled && Room.RoomIncident.Active)
            {
				// The incident clip replaces the default only when the incident plays one and does
				// not freeze animation.
				PlayIncidentClip();
			}
			else
            {
				// Play Normal Clip
				foreach (AnimationState state in Animation)
                {
					// Rewinds each state and restores normal speed, which undoes a freeze.
					state.normalizedTime = 0f;
					state.speed = 1f;
				}
				PlayDefaultClip();
			}
		}
	}

	private void PlayIncidentClip()
	{
		if (!PlaysIncidentAnimation) return;

		if (Animation != null && IncidentAnimation != null)
        {
			AnimationState state = Animation[IncidentAnimation.name];
			if (state != null)
            {
				// The start offset is a random time between 0 and 1 second, so characters sharing
				// a clip play out of phase.
				state.time = UnityEngine.Random.Range(0f, 1f);
				Animation.Play(IncidentAnimation.name);
			}
		}
	}

	public void Play()
    {
		if (PlaysIncidentAnimation)
        {
			PlayIncidentClip();
			return;
		}

		if (Animation != null)
        {
			// Plays the upgrade clip once and queues a crossfade back to the default clip, so
			// DefaultClip must be set on this path.
			if (UpgradeClip != null)
            {
				Animation.Play(UpgradeClip.name);
				Animation.CrossFadeQueued(DefaultClip.name);
				RandomiseDefaultClip();
            }
			else
				PlayDefaultClip();
        }
	}

	public void PlayDefaultClip()
	{
		if (PlaysIncidentAnimation)
        {
			PlayIncidentClip();
			return;
		}

		if (Animation != null && DefaultClip != null)
        {
			// The clip restarts only when nothing is playing or the component's clip field differs
			// from DefaultClip, so repeated calls do not keep resetting a running loop.
			if (!Animation.isPlaying || Animation.clip != DefaultClip)
            {
				Animation.Play(DefaultClip.name);
				RandomiseDefaultClip();
			}
		}
	}

	void OnEnable()
    {
		PlayDefaultClip();
	}

	private void RefreshRarity(GeneratorLevel previous, GeneratorLevel current)
    {
		if(PlaysIncidentAnimation)
		{
			PlayIncidentClip();
			return;
		}

		// Equal rarities do nothing. Without an upgrade clip the character falls back to the
		// default clip through OnEnable.
		if (Animation != null && previous.Rarity != current.Rarity)
        {
			if (UpgradeClip != null)
            {
				Animation.Play(UpgradeClip.name);
				Animation.CrossFadeQueued(DefaultClip.name);
				RandomiseDefaultClip();
			}
            else
				OnEnable();
		}
	}
	
	private void RandomiseDefaultClip()
	{
		if (Animation != null)
        {
            // Assumes DefaultClip is set and was registered by Initialise. Otherwise the state
            // lookup returns nothing to offset.
            AnimationState state = Animation[DefaultClip.name];
            state.time = UnityEngine.Random.Range(0f, 1f);
        }
	}
}
