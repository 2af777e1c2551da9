/*
 * Places a character rig at one locator inside a room and rebuilds it when the room's purchase
 * state, the sector index or the evolution seed changes. Start hooks into the parent Room and
 * Sector events and into EvolutionManager, then creates the rig prefab from Resources as a child.
 * OnSectorIndexChanged hides the rig and, for a purchased room, asks CharacterPool for the visual
 * at this sector, room and locator. It rebuilds the rig from the first character's data, animation
 * and audio. A data reset hides the rig.
 */
using UnityEngine;

public class RoomCharacters : RoomCharacterRigHolder
{
	[Tooltip("Should match the name of this node")]
	public int LocatorID;

	private Room Room { get; set; }
	private Sector Sector { get; set; }

	private void Start()
	{
		// Get the parent room
		this.Room = GetComponentInParent<Room>();

		// If we have got the parent room, register this room character with the room
		if (this.Room != null)
		{
			this.Room.OnPurchaseStateChanged += OnPurchaseStateChanged;
			this.Room.OnDataResetEvent += OnDataReset;
			// Adds this locator to the room incident's list of room characters.
			this.Room.RoomIncident.RoomCharacters.Add(this);
		}

		// Get the parent sector to hook into index changed event
		this.Sector = GetComponentInParent<Sector>();
		if (this.Sector != null)
		{
			this.Sector.OnSectorIndexChangedEvent += OnSectorIndexChanged;
		}

        // Evolution
        SingletonInstance<EvolutionManager>.Instance.OnSeedRegenerated += OnEvolutionChanged;

		// Load the builder asset
		var asset = Resources.Load<GameObject>(CharacterBuilder.CharacterRigAsset);

		// Instantiate the asset and set the root
		var instance = GameObject.Instantiate<GameObject>(asset);
		// Passing false keeps the prefab's local position, rotation and scale under this node.
		instance.transform.SetParent(this.transform, false);

        // Setup rig
        CharacterRig = instance.GetComponent<CharacterBuilder>();
		CharacterRig.Initialise();
		// Sprite offsets are based on this node's position among its siblings.
		CharacterRig.SetSpriteOffsets(this.transform.GetSiblingIndex(), 100);
    }

	private void OnPurchaseStateChanged(bool isUnlocked, bool isPurchased)
	{
		if (isUnlocked)
		{
			// Unlocking refreshes the character for the current sector index.
			OnSectorIndexChanged(this.Sector.SectorIndex);
		}
		
		// The animation plays only when the room is both unlocked and purchased and the rig
		// exists.
		if (isUnlocked && isPurchased && CharacterRig != null)
		{
			var characterAnimation = CharacterRig.GetComponent<CharacterAnimation>();
			characterAnimation.Play();
		}
	}

	private void OnDataReset()
	{
		if (CharacterRig != null)
		{
			CharacterRig.gameObject.SetActive(false);
            HasCharacter = false;
        }
	}

    private void OnEvolutionChanged()
    {
        OnSectorIndexChanged(Sector.SectorIndex);
    }

	private void OnSectorIndexChanged(int sectorIndex)
	{
        HasCharacter = false;
		var charPool = SingletonInstance<CharacterPool>.Instance;
		if (CharacterRig != null)
        {
            var characterAnimation = CharacterRig.GetComponent<CharacterAnimation>();
            // The rig is detached and hidden first, so it stays hidden unless the lookup below
            // succeeds.
            characterAnimation.OnReparented(null);
			CharacterRig.gameObject.SetActive(false);
        }
		
		// Only purchased rooms get a character; a room with no controller gets none.
		if (this.Room.Controller != null && this.Room.Controller.IsPurchased)
        {
			var charVisual = charPool.GetResource(sectorIndex, Room.RoomIndex, LocatorID);
			// A missing visual or an empty Characters list leaves the rig hidden; only the first
			// entry is ever used.
			if (charVisual != null && charVisual.CharacterDefinition.Characters.Length > 0)
            {
				CharacterRig.gameObject.SetActive(true);
                HasCharacter = true;

				var data = charVisual.CharacterDefinition.Characters[0].Data;
                
                var characterAnimation = CharacterRig.GetComponent<CharacterAnimation>();
                // A null clip keeps whatever DefaultClip the rig already had.
                if (data.Animation != null)
                {
                    characterAnimation.DefaultClip = data.Animation;
                }

                var incident = SingletonInstance<IncidentsManager>.Instance.GetIncidentForLocation(sectorIndex, Room.RoomIndex);
                // The incident clip is set only when every check passes; otherwise
                // IncidentAnimation keeps any earlier value.
                if (incident != null && incident.Resource != null && incident.Resource.PlaysIncidentAnimation && incident.Resource.IncidentAnimationClip != null)
                {
                    characterAnimation.IncidentAnimation = incident.Resource.IncidentAnimationClip;
                }

                // Initialise runs after both clips are assigned and before the rig is attached to
                // the room and played.
                characterAnimation.Initialise();
				
				
                characterAnimation.OnReparented(this.Room);
                characterAnimation.PlayDefaultClip();
				
				CharacterAudio cAudio = CharacterRig.GetComponent<CharacterAudio>();
				cAudio.Character = data;
				
                // Built last, from the character data and the visual's evolution state.
                CharacterRig.Build(data, charVisual.EvolutionState);
            }
        }
	}
}
