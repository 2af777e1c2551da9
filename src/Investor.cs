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

    /// <summary>
    /// Reads the row's columns as DCListItem does; Cost is the starting price.
    /// </summary>
    public Investor(Dictionary<string, object> data)
    {
        var item = new DCListItem();
        item.SetData(data);
        ObjectId = item.ObjectId;
        ItemName = item.ItemName;
        ItemTopic = item.ItemTopic;
        UpgradeType = item.UpgradeType;
        CashType = item.CashType;
        Reward = item.Reward;
        StartingPrice = item.Price;
        Price = StartingPrice;
    }

    /// <summary>
    /// Whether the player holds enough shares for it.
    /// </summary>
    public bool IsPurchasable
    {
        get { return InvestorManager.Instance.CurrentInvestorTotal >= Price; }
    }

    /// <summary>
    /// Unlocked once the shares held reach four times the price, as the share-shop rows are.
    /// </summary>
    public bool IsUnlocked
    {
        get { return InvestorManager.Instance.CurrentInvestorTotal >= Price * 4.0; }
    }

    /// <summary>
    /// The price stays the starting price.
    /// </summary>
    public void UpdateCost()
    {
        Price = StartingPrice;
    }

    public void ResetData()
    {
        IsPurchased = false;
        UpdateCost();
    }
}
