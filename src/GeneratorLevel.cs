/*
 * Holds one row of the level table: the XP needed to reach a level, the XP for the next one, an
 * upgrade bonus and type, a star count and a rarity. CurrencyGeneratorManager loads these from
 * data rows, sorts them by Level and picks one by XP count. Equality compares only the Level
 * number.
 */
using System.Collections.Generic;

public class GeneratorLevel
{
    public int Level { get; private set; }
    public int XP { get; private set; }
    public int NextXP { get; private set; }
    public int Bonus { get; private set; }
    public ClickerConstants.UpgradeType Type { get; private set; }
    public int StarCount { get; private set; }
    public ClickerConstants.Rarity Rarity { get; private set; }

    public bool MaxLevel { get; private set; }

    public void LoadData(Dictionary<string, object> row)
    {
        // A row lacking Xp or Level leaves every property at its default, which also leaves
        // MaxLevel false.
        if (row != null && row.ContainsKey("Xp") && row.ContainsKey("Level"))
        {
            XP = JSONTools.ReadInt(row["Xp"]);
            Level = JSONTools.ReadInt(row["Level"]);
            if (row.ContainsKey("Bonus"))
            {
                Bonus = JSONTools.ReadInt(row["Bonus"]);
            }
            if (row.ContainsKey("Type"))
            {
                string type = row["Type"].ToString();
                // Enum.Parse throws when the Type text names no UpgradeType member.
                Type = (ClickerConstants.UpgradeType)System.Enum.Parse(typeof(ClickerConstants.UpgradeType), type);
            }
            if (row.ContainsKey("StarCount"))
            {
                StarCount = JSONTools.ReadInt(row["StarCount"]);
            }
            if (row.ContainsKey("Image"))
            {
                string image = row["Image"].ToString();

                // Unrecognised image names fall back to Bronze; a row with no Image key keeps
                // Rarity at the enum's default.
                switch (image)
                {
                    case "progressbarbronze": Rarity = ClickerConstants.Rarity.Bronze; break;
                    case "progressbarsilver": Rarity = ClickerConstants.Rarity.Silver; break;
                    case "progressbargold": Rarity = ClickerConstants.Rarity.Gold; break;
                    case "progressbarplatinum": Rarity = ClickerConstants.Rarity.Platinum; break;
                    default: Rarity = ClickerConstants.Rarity.Bronze; break;
                }
            }
            if (row.ContainsKey("NextXp"))
            {
                NextXP = JSONTools.ReadInt(row["NextXp"]); 
            }

            // A missing NextXp key or a value of 0 marks the last level.
            if (NextXP == 0)
            {
                MaxLevel = true;
            }
        }
    }

    public override bool Equals(object obj)
    {
        if (obj is GeneratorLevel) { return this == obj as GeneratorLevel; }
        return base.Equals(obj);
    }
    public override int GetHashCode()
    {
        return base.GetHashCode();
    }
    /// <summary>
    /// Null equals only null; two non-null levels are equal when their Level numbers match, even if
    /// their XP or rarity differ.
    /// </summary>
    public static bool operator ==(GeneratorLevel a, GeneratorLevel b)
    {
        if (((object)a == null) && ((object)b == null)) { return true; }

        if (((object)a == null) || ((object)b == null)) { return false; }

        return (a.Level == b.Level);
    }
    public static bool operator !=(GeneratorLevel a, GeneratorLevel b)
    {
        return !(a == b);
    }
}
