	/*
	 * Builds an oddball's definition from a loosely typed dictionary and turns it into localized
	 * display strings. Setup reads each known key only when present, so missing keys keep their
	 * defaults. It resolves the resource name to a definition and sprite through the manager, and
	 * builds the perk from the same dictionary. The OddballTextData extensions compose lookup keys
	 * from the room, environment and perk type numbers, using each key as its own fallback text.
	 * They then fill the perk's format string with the scaled parameter.
	 */
	using UnityEngine;
using System.Collections.Generic;
using System;

public class OddballData
{
    /// <summary>
    /// The member order matters, because Perk() builds its text key from the position plus one.
    /// GlobalRoomPerkBoost maps to Oddball_Perk_01 and IVIDroneMultiplier to Oddball_Perk_06.
    /// Inserting or reordering members shifts which text each perk uses.
    /// </summary>
    public enum OddballPerkType
    {
        GlobalRoomPerkBoost ,
        MutantDropIncrease ,
        CoinDropIncrease ,
        GoldChanceIncrease ,
        BaseOutputIncrease ,
        IVIDroneMultiplier
    };

    public class OddballPerk
    {
        public OddballPerkType Type { get; private set; }
        public float Parameter { get; private set; }

        /// <summary>
        /// Reads PerkType and PerkParameter from the oddball's own dictionary. A missing key leaves
        /// Type at its first member, GlobalRoomPerkBoost, and Parameter at 0. Enum.Parse throws on
        /// a name that is not a member.
        /// </summary>
        public OddballPerk(Dictionary<string, object> data)
        {
            object outValue = null;

            if (data.TryGetValue("PerkType", out outValue))
            {
                Type = (OddballPerkType)Enum.Parse(typeof(OddballPerkType), outValue.ToString());
            }
            if (data.TryGetValue("PerkParameter", out outValue))
            {
                Parameter = Convert.ToSingle(outValue);
            }
        }

        /// <summary>
        /// Produces the enum member's name plus a suffix, for example
        /// "CoinDropIncrease_Description".
        /// </summary>
        public override string ToString()
        {
            return string.Format("{0}_Description", Type);
        }
    }

    public int Index { get; private set; }

    /// <summary>
    /// Debug Name!
    /// </summary>
    public string DebugName { get; private set; }

    /// <summary>
    /// Display Name
    /// </summary>
    public string Name { get; private set; }
    public string Description { get; private set; }

    public ClickerConstants.TopicType Room { get; private set;}

    public int Environment { get; private set; }

    public Character Resource { get; private set; }
    public Sprite Sprite { get; private set; }
    public int GatchaProportion { get; private set; }
    public OddballPerk PerkData { get; private set; }

    public string ResourcesName { get; private set; }
    /// <summary>
    /// Each field is set only when its key exists. manager is only dereferenced when a "Resource"
    /// key is present.
    /// </summary>
    public void Setup(Dictionary<string, object> gameData, OddballManager manager)
    {
        object outValue = null;
        if (gameData.TryGetValue("OddballID", out outValue))
        {
            Index = Convert.ToInt32(outValue);
        }

        if (gameData.TryGetValue("Name", out outValue))
        {
            Name = Convert.ToString(outValue);
        }
        if (gameData.TryGetValue("Description", out outValue))
        {
            Description = Convert.ToString(outValue);
        }

        if (gameData.TryGetValue("Room", out outValue))
        {
            // Parsed by member name, so the data must spell a TopicType member exactly, or
            // Enum.Parse throws.
            Room = (ClickerConstants.TopicType)Enum.Parse(typeof(ClickerConstants.TopicType), outValue.ToString());
        }

        if (gameData.TryGetValue("Environment", out outValue))
        {
            Environment = Convert.ToInt32(outValue);
        }

        if (gameData.TryGetValue("Resource", out outValue))
        {
            ResourcesName = Convert.ToString(outValue);
            // The same resource name serves as the lookup key for the definition and sprite, and
            // as the debug name. Without a "Resource" key, all four stay null.
            Resource = manager.Resources.GetDefinition(ResourcesName);
            Sprite = manager.Resources.GetSprite(ResourcesName);
            DebugName = ResourcesName;
        }

        if (gameData.TryGetValue("GatchaProportion", out outValue))
        {
            GatchaProportion = Convert.ToInt32(outValue);
        }

        // Built unconditionally, so PerkData is never null after Setup, even when the data has no
        // perk keys.
        PerkData = new OddballPerk(gameData);
    }

}

/// <summary>
/// Each lookup passes the key as its own fallback, so a missing translation shows the raw key.
/// </summary>
public static class OddballTextData
{
    public static string Name(this OddballData data) {
        return LocalizationManager.Instance.GetLocalizedText(data.Name, data.Name);
	}

	public static string Description( this OddballData data )
	{
		return LocalizationManager.Instance.GetLocalizedText(data.Description, data.Description);
	}

    public static string Location(this OddballData data)
    {
        LocalizationManager lm = LocalizationManager.Instance;

        // Room and Environment are zero-based, but the keys are one-based. Room 0 with Environment
        // 2 gives "Game1_Games" and "Location3_Name". The fallback format puts the location before
        // the room.
        string roomKey = string.Format("Game{0}_Games", (int)data.Room + 1);
        string locationKey = string.Format("Location{0}_Name", data.Environment + 1);
        string locationFormat = lm.GetLocalizedText("Oddball_Location", "{0} {1} Room");
        return string.Format(locationFormat, lm.GetLocalizedText(locationKey,locationKey), lm.GetLocalizedText(roomKey,roomKey));
    }

    public static string Perk(this OddballData data)
    {
        LocalizationManager lm = LocalizationManager.Instance;

        // The 00 format pads to two digits: CoinDropIncrease (value 1) gives "Oddball_Perk_02".
        var perkKey = string.Format("Oddball_Perk_{0:00}", (int)data.PerkData.Type + 1);
        var perkDesc = lm.GetLocalizedText(perkKey, perkKey);

        // Each case fills the localized format with a different argument order, so every perk
        // text's placeholders must match its case. For example, GoldChanceIncrease puts the
        // percentage at {0} and the location at {1}.
        switch (data.PerkData.Type)
        {
            case OddballData.OddballPerkType.GlobalRoomPerkBoost:
                {
                    string roomKey = string.Format("Game{0}_Games", (int)data.Room + 1);
                    // The parameter is treated as a fraction: 0.25 is shown as 25.
                    int val = Mathf.RoundToInt(data.PerkData.Parameter * 100);
                    return string.Format(perkDesc, lm.GetLocalizedText(roomKey, roomKey), val);
                }

            case OddballData.OddballPerkType.MutantDropIncrease:
            case OddballData.OddballPerkType.CoinDropIncrease:
                {

                    string locationKey = string.Format("Location{0}_Name", data.Environment + 1);
                    int val = Mathf.RoundToInt(data.PerkData.Parameter *100);
                    return string.Format(perkDesc, lm.GetLocalizedText(locationKey, locationKey), val);

                }
            case OddballData.OddballPerkType.GoldChanceIncrease:
                {

                    string locationKey = string.Format("Location{0}_Name", data.Environment + 1);
                    int val = Mathf.RoundToInt(data.PerkData.Parameter * 100);

                    return string.Format(perkDesc, val, lm.GetLocalizedText(locationKey, locationKey));
                }

            case OddballData.OddballPerkType.BaseOutputIncrease:
                {
                    string roomKey = string.Format("Game{0}_Games", (int)data.Room + 1);
                    string locationKey = string.Format("Location{0}_Name", data.Environment + 1);


                    int val = Mathf.RoundToInt(data.PerkData.Parameter * 100);

                    // This case passes three arguments: the room at {0}, the location at {1} and
                    // the percentage at {2}.
                    return string.Format(perkDesc, lm.GetLocalizedText(roomKey, roomKey), lm.GetLocalizedText(locationKey, locationKey), val);
                }

            case OddballData.OddballPerkType.IVIDroneMultiplier:
                {
                    // This parameter is shown unscaled, only rounded: 2.6 becomes 3.
                    int val = Mathf.RoundToInt(data.PerkData.Parameter);
                    return string.Format(perkDesc, val);
                }
            default:
                {
                    // Reached only for a value outside the six declared members.
                    return string.Empty;
                }
        }
    }
}
