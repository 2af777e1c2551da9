/*
 * Plain data for one upgrade entry, filled from a parsed dictionary. Only its purchase flag is
 * saved and restored. DCListController keeps these in order, and
 * DCListObjectController.SetData(DCListItem) copies them into cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class DCListItem : IListItem 
{
	public int Index { get; set; }
	public string ObjectId { get; set; }
	public string ItemName { get; set; }
	public ClickerConstants.TopicType ItemTopic { get; set; }
	public ClickerConstants.UpgradeType UpgradeType { get; set; }
	public ClickerConstants.CashType CashType { get; set; }
	public double Reward { get; set; }
	public double Price { get; set; }
	public bool IsPurchased { get; set; }
	public string Description { get; set; }
	public double Amount { get; set; }
	public string Image { get; set; }
	
	public virtual void SetData(Dictionary<string, object> data)
	{
		if (data != null)
		{
			if(data.ContainsKey("ObjectId"))
			{
				ObjectId = data["ObjectId"].ToString();
			}
			if(data.ContainsKey("Game"))
			{
				string itemTopic = data["Game"].ToString();
				// Enum.Parse throws if the text is not a member name of the enum.
				ItemTopic = (ClickerConstants.TopicType)System.Enum.Parse(typeof(ClickerConstants.TopicType), itemTopic);
			}
			if(data.ContainsKey("Name"))
			{
				ItemName = data["Name"].ToString();
			}
			if(data.ContainsKey("Amount"))
			{
				double value = JSONTools.ReadDouble(data["Amount"]);
				Amount = value;
			}
			if(data.ContainsKey("Description"))
			{
				string description = data["Description"].ToString();
				// Amount is read above this step, so a {0} placeholder in the text receives it.
				// For example, an Amount of 1500 renders with group separators, such as 1,500 in
				// cultures that use commas.
				Description = string.Format(description, Amount.ToString("N0"));
			}
			if(data.ContainsKey("Type"))
			{
				string upgradeType = data["Type"].ToString();
				UpgradeType = (ClickerConstants.UpgradeType)System.Enum.Parse(typeof(ClickerConstants.UpgradeType), upgradeType);
			}
			if(data.ContainsKey("Amount"))
			{
				double value = JSONTools.ReadDouble(data["Amount"]);
				// The same Amount key also sets Reward, so both always carry the same value.
				Reward = value;
			}
			if(data.ContainsKey("Cost"))
			{
				double value = JSONTools.ReadDouble(data["Cost"]);
				Price = value;
			}
			if(data.ContainsKey("CashType"))
			{
				string cashType = data["CashType"].ToString();
				CashType = (ClickerConstants.CashType)System.Enum.Parse(typeof(ClickerConstants.CashType), cashType);
			}
			if(data.ContainsKey("Image"))
			{
				Image = data["Image"].ToString();
			}
		}
	}

	public void ToDictionary(Dictionary<string, object> data)
	{
		Dictionary<string, object> playerPrefs = new Dictionary<string, object>();
		playerPrefs.Add("IsPurchased", IsPurchased);
		
		// Only IsPurchased is persisted, keyed by ObjectId; Add throws on a duplicate key.
		data.Add(ObjectId, playerPrefs);
	}
	
	public void FromDictionary(Dictionary<string, object> data)
	{
		object purchased = null;
		if (data.TryGetValue ("IsPurchased", out purchased))
		{
			IsPurchased = System.Convert.ToBoolean(purchased);
		}
	}
	public void ResetData()
	{
		// Clears only the purchase flag; all other fields are kept.
		IsPurchased = false;
	}
}
