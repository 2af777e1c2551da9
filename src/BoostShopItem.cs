/*
 * A gold-shop entry whose Purchase finds the parent BoostStoreController and calls that
 * controller's purchase method for its Type, passing Cost and the sibling index. The store's
 * Refresh sets Cost and its labels from shop data. CoinCloner items also recompute their cost from
 * ShopManager when enabled and after buying. Saving and image loading are empty, and
 * UpdatePurchaseable always returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MelriLor;

public class BoostShopItem : DCListObjectController
{
	#region Members

	[HideInInspector]
	public int Cost;

	public enum ItemType
	{
		CoinCloner,
		MultiMutants,
		DaySkip,
		BoosterBooster
	}
	
	/// <summary>
	/// The name of the boost shop item, which will be straight from SimpleDB (part of ObjectID field, ie "StoreItem10")
	/// </summary>
	public string Name;
	public ItemType Type;

	public Transform ParticlesContainer;
	public GameObject ParticlesTemplate;
	#endregion
	#region Properties

	/// <summary>
	/// Write-only: copies the value into every label in CostLabels, and does nothing when the array
	/// is null.
	/// </summary>
	public string CostText
	{
		set
		{
			if(CostLabels != null)
			{
				for(int i = 0; i < CostLabels.Length; i++)
				{
					CostLabels[i].text = value;
				}
			}
		}
	}

	#endregion
	#region MonoBehaviour

	void OnEnable()
	{
		RefreshCost();
	}

	#endregion
	#region Functions

	public void Purchase()
	{
		BoostStoreController controller = GetComponentInParent<BoostStoreController>();

		switch(Type)
		{
			case ItemType.CoinCloner:
			controller.PurchaseCoinCloner(this, Cost, transform.GetSiblingIndex());
			RefreshCost();
			break;
			case ItemType.MultiMutants:
			// Read before the purchase claims investors, so the particle text shows the amount the
			// player bought.
			double InvestorsGainedOnRestart = InvestorManager.Instance.InvestorsGainedOnRestart;
			bool placedOrder = controller.PurchaseMultiMutants(this, Cost, transform.GetSiblingIndex());

			// Particles appear only when the controller reports the gold was taken and both
			// particle references are set.
			if(placedOrder && ParticlesContainer != null && ParticlesTemplate != null)
			{
				GameObject obj = (GameObject)Instantiate(ParticlesTemplate);
				obj.transform.SetParent(ParticlesContainer, false);
				obj.transform.localScale = Vector3.one;
				Text txt = obj.GetComponentInChildren<Text>(true);
				// Any ".00" in the formatted count is removed, so whole numbers show without
				// decimals.
				txt.text = "+ " + ClickerHelpers.PrettyPrintDouble(InvestorsGainedOnRestart, 0, true).Replace(".00", string.Empty);
			}
			break;
			case ItemType.DaySkip:
			controller.PurchaseDaySkip(this, Cost, transform.GetSiblingIndex());
			break;
			case ItemType.BoosterBooster:
			controller.PurchaseBoosterBooster(this, Cost, transform.GetSiblingIndex());
			break;
		}
	}

	public void RefreshCost()
	{
		if(Type == ItemType.CoinCloner)
		{
			Cost = ShopManager.Instance.GetCoinClonerCost();
			// N0 formats with group separators and no decimals, so 12500 becomes "12,500" in an
			// English culture.
			CostText = Cost.ToString("N0");
			// Price is what AttemptPurchase passes to RemoveGold, so it must match Cost.
			Price = Cost;
		}
	}

	public override bool AttemptPurchase()
	{
		return ClickerGameController.Instance.RemoveGold(Price);
	}

	public override bool UpdatePurchaseable()
	{
		return false;
	}

	protected override void ApplyUpgrade()
	{
		//Nothing needs to be done here. The manager picks it up from the saved data
	}

	protected override void LoadImage(Dictionary<string, object> data)
	{
	}

	protected override void LoadImage(DCListItem data)
	{
	}

	public override void ToDictionary(Dictionary<string, object> data)
	{
	}

	public override void FromDictionary(Dictionary<string, object> data)
	{
	}

	#endregion
}
