/*
 * A cash-priced upgrade cell. It spends and checks the ClickerGameController cash total, loads its
 * icon from an InvestorImageDatabase on the parent object, and on purchase may grant piggybank
 * gold before telling UpgradesManager the upgrade was bought. Its saved state is the purchase flag
 * plus the upgrade index, keyed by ObjectId.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;


public class DCUpgradeObjectController : DCListObjectController 
{

	#region Purchasing
	public override bool AttemptPurchase()
	{
		// The success result decides whether OnPurchaseCell continues.
		return ClickerGameController.Instance.RemoveCash(Price);
	}
	
	public override bool UpdatePurchaseable()
	{
		return ClickerGameController.Instance.CurrentCashTotal >= Price;
	}

	protected override void ApplyUpgrade()
	{
        UpgradesManager.Upgrade upgrade = UpgradesManager.Instance.GetUpgrade(ObjectId);
        // Gold is only granted for upgrades that UpgradesManager knows and flags, and always in a
        // quantity of 1.
        if (upgrade != null && upgrade.HasPiggybankGold)
        {
            PiggybankManager.Instance.AddGold(PiggybankManager.RewardMoment.RoomPerkPurchase, 1, this);
        }

		UpgradesManager.Instance.UpgradePurchased (this);
	}
	#endregion

	protected override void LoadImage (Dictionary<string, object> data)
	{
		if (data != null && data.ContainsKey("Image")) {
			string fileLocation = data["Image"].ToString();

			if (IconImage != null) {
				// The icon is looked up by the Image key in a sprite table on the parent. If there
				// is no match, the existing sprite is kept.
				InvestorImageDatabase database = transform.parent.GetComponent<InvestorImageDatabase>();
				if (database != null && database.Sprites.ContainsKey (fileLocation)) {
					IconImage.sprite = database.Sprites [fileLocation];
				}
			}
		}
	}

	protected override void LoadImage(DCListItem data)
	{
		if (data != null) {
			if (IconImage != null) {
				InvestorImageDatabase database = transform.parent.GetComponent<InvestorImageDatabase>();
				if (database != null && database.Sprites.ContainsKey (data.Image)) {
					IconImage.sprite = database.Sprites [data.Image];
				}
			}
		}
	}

	public override void ToDictionary (Dictionary<string, object> data)
	{
		Dictionary<string, object> playerPrefs = new Dictionary<string, object>();
		playerPrefs.Add("IsPurchased", IsPurchased);
		playerPrefs.Add("UpgradeIndex", m_upgradeIndex);
		
		data.Add(ObjectId, playerPrefs);
	}

	public override void FromDictionary (Dictionary<string, object> data)
	{
		object purchased = null;
		if (data.TryGetValue ("IsPurchased", out purchased))
		{
			IsPurchased = System.Convert.ToBoolean(purchased);
		}
		if (data.TryGetValue ("UpgradeIndex", out purchased))
		{
			// The value must unbox as a long, or this cast throws.
			m_upgradeIndex = (int)(long)purchased;
		}
	}
}
