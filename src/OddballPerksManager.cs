using UnityEngine;

/// <summary>
/// Works out the perks that owned oddballs grant: the per-room bonuses and the drone multiplier
/// bonus. OnPerkAdded and OnPerkRemoved name the oddball whose perk changed.
/// </summary>
public class OddballPerksManager
{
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
        if (room.Controller == null)
        {
            return null;
        }

        return GetRoomPerk(room.Controller.GeneratorListIndex, (int)room.Controller.ItemTopic);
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

        // Only the room perk types touch the room; the others leave both bonuses at zero.
        RoomPerk perk = new RoomPerk();
        OddballData.OddballPerk perkData = oddball.Data.PerkData;
        if (perkData.Type == OddballData.OddballPerkType.GlobalRoomPerkBoost)
        {
            perk.BonusUpgrade = perkData.Parameter;
        }
        else if (perkData.Type == OddballData.OddballPerkType.BaseOutputIncrease)
        {
            perk.BonusOutput = perkData.Parameter;
        }
        return perk;
    }

    /// <summary>
    /// Added to the drone's extra multiplier.
    /// </summary>
    public int GetDroneMultiplierBonus()
    {
        int bonus = 0;
        foreach (Oddball oddball in OddballManager.Instance.Oddballs)
        {
            if (oddball != null && oddball.IsValid && oddball.IsUnlocked && oddball.Data.PerkData.Type == OddballData.OddballPerkType.IVIDroneMultiplier)
            {
                bonus += Mathf.RoundToInt(oddball.Data.PerkData.Parameter);
            }
        }
        return bonus;
    }
}
