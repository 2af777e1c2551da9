using System;
using UnityEngine;

/// <summary>
/// Represents a room prop that can be assigned a place in a room 3D artwork.
/// </summary>
public class RoomProps : MonoBehaviour
{
    /// <summary>
    /// Gets the room.
    /// </summary>
    /// <value>The room.</value>
    private Room Room { get; set; }

    /// <summary>
    /// A prop in the room.
    /// </summary>
    [Serializable]
    public class Prop : RoomRarityToggles
    {
        /// <summary>
        /// The prop object to be toggled.
        /// </summary>
        public GameObject Object;

        /// <summary>
        /// Sets the active state of this prop, given a certain rarity level.
        /// </summary>
        /// <param name="rarity">The rarity level for the calculated result.</param>
        public void SetActive(ClickerConstants.Rarity rarity)
        {
            // A prop entry with no object assigned is skipped rather than failing the whole
            // refresh.
            if (Object != null)
            {
                Object.SetActive(IsActive(rarity));
            }
        }
    }

    /// <summary>
    /// The props that will be toggled when the room rarity changes.
    /// </summary>
    public Prop[] Props;

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // The room is looked up on this object or its parents. If none is found, no events are
        // hooked and the props keep their scene state.
        Room = GetComponentInParent<Room>();
        if (Room != null)
        {
            Room.OnRarityChangedAnimEvent += OnRarityChangedAnimEvent;
            Room.OnPurchaseStateChanged += OnPurchaseStateChanged;
            Room.OnControllerSet += OnControllerSet;
        }
    }

    /// <summary>
    /// Raises the controller set event.
    /// </summary>
    /// <param name="room">Room.</param>
    private void OnControllerSet(Room room)
    {
        if (Room != null && Room.Controller != null)
        {
            RefreshRarity(Room.Controller.CurrentLevel);
        }
    }

    /// <summary>
    /// Raises the purchase state changed event.
    /// </summary>
    /// <param name="isUnlocked">If set to <c>true</c> is unlocked.</param>
    /// <param name="isPurchased">If set to <c>true</c> is purchased.</param>
    private void OnPurchaseStateChanged(bool isUnlocked, bool isPurchased)
    {
        // Props only refresh when the room is unlocked. A locked room leaves them as they are.
        if (isUnlocked)
        {
            RefreshRarity(Room.Controller.CurrentLevel);
        }
    }

    /// <summary>
    /// Raises the on rarity changed anim event event.
    /// </summary>
    /// <param name="previous">Previous.</param>
    /// <param name="current">Current.</param>
    private void OnRarityChangedAnimEvent(GeneratorLevel previous, GeneratorLevel current)
    {
        // This uses the level handed over by the animation event, not the controller's current
        // level. That keeps the props in step with the rarity animation when upgrades are queued.
        RefreshRarity(current);
    }

    /// <summary>
    /// Refreshs the rarity.
    /// </summary>
    /// <param name="current">Current.</param>
    private void RefreshRarity(GeneratorLevel current)
    {
        // Each prop decides from its own rarity toggles, so one rarity can show some props and
        // hide others.
        for (int i = 0; i < Props.Length; ++i)
        {
            Props[i].SetActive(current.Rarity);
        }
    }
}
