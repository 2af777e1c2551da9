/// <summary>
/// Game-wide enums. Game data names members by their text (Enum.Parse on the "Games", "Game",
/// "Room", "Type" and "CashType" columns), while saves and tables use their numbers, so renaming a
/// member breaks the data and reordering one breaks the saves.
/// </summary>
namespace ClickerConstants
{
    /// <summary>
    /// Room rarity tiers, lowest first: comparisons with &lt; and &gt;= rank them, effect pools are
    /// indexed by them and missions save them as ints. Count is one past the highest tier.
    /// </summary>
    public enum Rarity
    {
        Bronze,
        Silver,
        Gold,
        Platinum,
        Count,
    }

    /// <summary>
    /// What an upgrade raises for its topic: Profit adds to the output multiplier, Speed doubles
    /// the speed once per upgrade, Game adds to the counted rooms.
    /// </summary>
    public enum UpgradeType
    {
        Profit,
        Speed,
        Game,
    }

    /// <summary>
    /// The ten room topics, numbered from 0 to index the multipliers; topic n is named
    /// "Game(n+1)", the same number the "Game{0}_Games" localization keys use. All applies an
    /// upgrade to every topic and lies past the ten.
    /// </summary>
    public enum TopicType
    {
        Game1,
        Game2,
        Game3,
        Game4,
        Game5,
        Game6,
        Game7,
        Game8,
        Game9,
        Game10,
        All,
    }

    /// <summary>
    /// Currency of a price or reward: Cash is the soft currency, Gold the premium one, Money what
    /// rooms produce.
    /// </summary>
    public enum CashType
    {
        Cash,
        Gold,
        Money,
    }

    /// <summary>
    /// What a present, drone or room incident hands out.
    /// </summary>
    public enum Prize
    {
        Cash,
        Shares,
        Gold,
        Video,
    }
}
