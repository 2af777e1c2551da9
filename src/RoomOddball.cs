/*
 * Keeps a pooled oddball visual parked in a room, chosen by the sector index and the room's index.
 * It listens for room purchase changes, data resets, sector index changes and oddballs being added
 * or removed. All but the reset re-run OnSectorIndexChanged, which returns the current visual to
 * the pool and, if the room is purchased, takes a new one, reparents it and records it as this
 * holder's character rig.
 */
using Ramble.Extensions;
using UnityEngine;

public class RoomOddball : RoomCharacterRigHolder
{
	#region Private Properties
	private Room Room { get; set; }
	private Sector Sector { get; set; }
	private OddballPool.OddballVisual CurrentVisual { get; set; }
	#endregion

	#region Methods
	// Use this for initialization
	void Start()
	{
		this.Room = this.GetComponentInParent<Room>();
		if ( this.Room != null )
		{
			this.Room.OnPurchaseStateChanged += this.OnPurchaseStateChanged;
			this.Room.OnDataResetEvent += this.OnDataReset;
			this.Room.RoomIncident.RoomCharacters.Add( this );
		}

		this.Sector = this.GetComponentInParent<Sector>();
		if ( this.Sector != null )
		{
			this.Sector.OnSectorIndexChangedEvent += this.OnSectorIndexChanged;
		}

		OddballManager manager = OddballManager.Instance;

		manager.OnOddballAdded += this.OnOddballStateChanged;
		manager.OnOddballRemoved += this.OnOddballStateChanged;
	}

	void OnDestroy()
	{
		OddballManager manager = OddballManager.Instance;
		if ( manager != null )
		{
			manager.OnOddballAdded -= this.OnOddballStateChanged;
			// Unsubscribes so the manager does not call into a destroyed holder.
			manager.OnOddballRemoved -= this.OnOddballStateChanged;
		}
	}

	void OnPurchaseStateChanged( bool isUnlocked, bool isPurchased )
	{
		// Only an unlock triggers a refresh, and the refresh still checks IsPurchased, so an
		// unlocked but unpurchased room ends up with no visual.
		if ( isUnlocked )
		{
			this.OnSectorIndexChanged( this.Sector.SectorIndex );
		}
	}

	void OnOddballStateChanged( Oddball oddball )
	{
		// The changed oddball is ignored; each room re-queries the pool for its own sector and
		// room index.
		this.OnSectorIndexChanged( this.Sector.SectorIndex );
	}

	void OnDataReset()
	{
		// Returns the visual without fetching a new one, so the room stays empty until the next
		// refresh event.
		if ( this.CurrentVisual != null )
		{
			VisualsPool<OddballPool>.Instance.ReturnResource( this.CurrentVisual );
			this.CurrentVisual = null;
		}
	}

	void OnSectorIndexChanged( int sectorIndex )
	{
		// Cleared first so the holder reports no character until a new visual is in place.
		this.HasCharacter = false;
		this.CharacterRig = null;
		var pool = VisualsPool<OddballPool>.Instance;
		

		if ( this.CurrentVisual != null )
		{
			// Returning the visual before asking for a new one lets the pool hand the same visual
			// back.
			pool.ReturnResource( this.CurrentVisual );
		}

		// Get oddball visual for specific id

		if ( this.Room.Controller != null && this.Room.Controller.IsPurchased )
		{
			this.CurrentVisual = pool.GetResource( sectorIndex, this.Room.RoomIndex );
		}
		else
		{
			this.CurrentVisual = null;
		}
		

		// GetResource can return null, in which case the holder stays without a character.
		if ( this.CurrentVisual != null )
		{
			this.CurrentVisual.Object.Reparent( this.transform );

			this.CharacterRig = this.CurrentVisual.Object.GetComponent<CharacterBuilder>();
			this.CharacterRig.SetSpriteOffsets( base.transform.GetSiblingIndex(), 100 );
			this.HasCharacter = true;

			CharacterAnimation characterAnimation = this.CurrentVisual.Object.GetComponent<CharacterAnimation>();
			if ( characterAnimation != null )
			{
				// Tells the animation it now sits under this room.
				characterAnimation.OnReparented(this.Room);
			}
		}
	}
#endregion
}
