using UnityEngine;

/// <summary>
/// Works out the perks that owned oddballs grant: the per-room bonuses and the drone multiplier
/// bonus. OnPerkAdded and OnPerkRemoved name the oddball whose perk changed.
/// </summary>
public class OddballPerksManager
{
    private const string c_stepMessage = "Step 10 of 19: oddballs: OddballManager, OddballPool, OddballPerksManager";

    public System.Action<OddballPerksManager, Oddball> OnPerkAdded;
    public System.Action<OddballPerksManager, Oddball> OnPerkRemoved;

    /// <summary>
    /// The bonuses for one room, as fractions: 0.5 adds half again.
    /// </summary>
    public class RoomPerk
    {
        /// <summary>
        /// Scales the room's profit upgrades: multiplied in as (1 + BonusUpgrade).
        /// </summary>
        public double BonusUpgrade { get; set; }

        /// <summary>
        /// Scales the room's output: multiplied in as (BonusOutput + 1).
        /// </summary>
        public double BonusOutput { get; set; }
    }

    /// <summary>
    /// The perk for the room's current environment and room, or null when it has none.
    /// </summary>
    public RoomPerk GetRoomPerk(Room room)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// The perk for a generator list (environment) index and room index, or null when it has none.
    /// </summary>
    public RoomPerk GetRoomPerk(int environment, int room)
    {
        Oddball oddball = OddballManager.Instance.GetOddballForRoom(environment, room);
        if (oddball == null || !oddball.IsUnlocked)
        {
            return null;
        }

        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Added to the drone's extra multiplier.
    /// </summary>
    public int GetDroneMultiplierBonus()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }
}
