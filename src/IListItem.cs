/*
 * Contract for a purchasable list entry: identity, topic, upgrade and cash types, reward, price
 * and purchase flag. It also loads, resets and round-trips its state through string-keyed
 * dictionaries.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IListItem
{
    string ObjectId { get; set; }
    string ItemName { get; set; }
    ClickerConstants.TopicType ItemTopic { get; set; }
    ClickerConstants.UpgradeType UpgradeType { get; set; }
    ClickerConstants.CashType CashType { get; set; }
    double Reward { get; set; }
    double Price { get; set; }
    bool IsPurchased { get; set; }

    void SetData(Dictionary<string, object> gameData);
    void ResetData();
    void ToDictionary(Dictionary<string, object> data);
    void FromDictionary(Dictionary<string, object> data);
}
