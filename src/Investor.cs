using System;
using System.Collections.Generic;

/// <summary>
/// One share-shop perk, read from a row of the investor table: what it upgrades, its price in
/// shares and whether it is bought. InvestorObjectController shows it as a list cell.
/// </summary>
public class Investor
{
    public string ObjectId { get; private set; }
    public string ItemName { get; private set; }
    public ClickerConstants.TopicType ItemTopic { get; private set; }
    public ClickerConstants.UpgradeType UpgradeType { get; private set; }
    public ClickerConstants.CashType CashType { get; private set; }
    public double Reward { get; private set; }
    public double Price { get; private set; }
    public double StartingPrice { get; private set; }
    public bool IsPurchased { get; set; }

    public Investor(Dictionary<string, object> data)
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }

    /// <summary>
    /// Whether the player holds enough shares for it.
    /// </summary>
    public bool IsPurchasable
    {
        get { throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset"); }
    }

    public bool IsUnlocked
    {
        get { throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset"); }
    }

    public void UpdateCost()
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }

    public void ResetData()
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }
}
