using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;

public class BoostStoreController : MonoBehaviour
{
	#region Members

	private ClickerGameController m_gameController;

	public List<BoostShopItem> BoostItems = new List<BoostShopItem>();
	public GameObject BoosterBoosterContainer;
	public Text CoinClonerDescriptionText;
	public Toggle IAPStoreToggle;

	#endregion
	#region MonoBehaviour

	void Start()
	{
		LocalizationManager.Instance.onLocalizationLoaded += Refresh;
	}

	void OnDestroy()
	{
		LocalizationManager.Instance.onLocalizationLoaded -= Refresh;
	}

	void OnEnable()
	{
		Refresh();
	}

	#endregion
	#region Functions

	/// <summary>
	/// Hides every item, then shows only those whose ObjectId matches a Name and whose data has a
	/// Cost.
	/// </summary>
	private void Refresh()
	{
		if(m_gameController == null)
		{
			m_gameController = ClickerGameController.Instance;
		}

		foreach(BoostShopItem item in BoostItems)
		{
			item.gameObject.SetActive(false);
		}

		// Check if there is any new info
		List<object> boostData = ShopManager.Instance.Data;
		foreach(object obj in boostData)
		{
			Dictionary<string, object> data = obj as Dictionary<string, object>;

			if(data != null && data.ContainsKey("ObjectId"))
			{
				string name = data["ObjectId"].ToString();

				if(!String.IsNullOrEmpty(name))
				{
					// Try to find the appropriate item and update it
					BoostShopItem boostItem = BoostItems.Find(delegate(BoostShopItem item) { return(item.Name == name); } );

					if(boostItem != null)
					{
						boostItem.SetData(data);

						if(data.ContainsKey("Cost"))
						{
							double cost = JSONTools.ReadDouble(data["Cost"]);
							// The cost is cut to an int, so a fractional gold cost is rounded
							// toward zero.
							boostItem.Cost = (int)cost;
							boostItem.CostText = cost.ToString("N0");
							boostItem.gameObject.SetActive(true);
						}

						// Set even when Cost is missing and the item stays hidden.
						boostItem.CanBeShown = true;
					}
				}
			}
		}

		// The 4x wheel boost is hidden once bought.
		BoosterBoosterContainer.SetActive(!m_gameController.HasBought4xWheel);

		string boostDesc = LocalizationManager.Instance.GetLocalizedText("Multiplier3x_Description", "Multiplier3x_Description");
		double cloneMultiplier = ShopManager.Instance.CoinClonerMultiplier;

		// Shows the base plus the bought multiplier only when it is above 1; at 1 or less only the
		// base is shown.
		CoinClonerDescriptionText.text = string.Format(boostDesc, cloneMultiplier > 1 ? (cloneMultiplier + ShopManager.CoinClonerMultiplierBase).ToString("N0") :ShopManager.CoinClonerMultiplierBase.ToString("N0"));
	}

	public void PurchaseCoinCloner(BoostShopItem item, int goldCost, int purchaseIndex)
	{
		// Each purchase spends gold first; on failure it opens the paid store instead.
		if(m_gameController.RemoveGold(goldCost))
		{
			//Update the boost info
			ShopManager.Instance.MultiplierPurchased();
			CurrencyGeneratorManager.Instance.Refresh();

			//Refresh the store
			Refresh();

			//Save Data
			ClickerGameController.Instance.SaveableActions += 1;
			// SaveableActions is bumped before SaveData each time, as every purchase here does.
			ClickerGameController.Instance.SaveData(false);

			// Analytics positions are 1-based, so the first sibling reports 1.
			ClickerAnalytics.Instance.ReportGoldShopPurchase(purchaseIndex + 1);
			ClickerAnalytics.Instance.ReportCurrencySpent(goldCost, item.Name, "Gold");
			PlayPurchaseSound();
			item.CreatePurchaseEffect();
		}
		else
		{
			SwitchToIAPStore();
		}
	}

	public bool PurchaseMultiMutants(BoostShopItem item, int goldCost, int purchaseIndex)
	{
		if(m_gameController.RemoveGold(goldCost))
		{
			//Update the boost info
			m_gameController.InvestorsClaimed();
			
			//Refresh the store
			Refresh();
			
			//Save Data
			ClickerGameController.Instance.SaveableActions += 1;
			ClickerGameController.Instance.SaveData(false);

			ClickerAnalytics.Instance.ReportGoldShopPurchase(purchaseIndex + 1);
			ClickerAnalytics.Instance.ReportCurrencySpent(goldCost, item.Name, "Gold");
			PlayPurchaseSound();
			item.CreatePurchaseEffect();
			return true;
		}
		else
		{
			SwitchToIAPStore();
			return false;
		}
	}

	public void PurchaseDaySkip(BoostShopItem item, int goldCost, int purchaseIndex)
	{
		if(m_gameController.RemoveGold(goldCost))
		{
			// One week in seconds, 7 × 24 × 3600 = 604800; the skip grants a week of earnings.
			double currentTime = 604800; //24 * 7 * 3600;
			double amountEarned = m_gameController.EarningsInTimePeriod(currentTime);
		
			m_gameController.AddCash(amountEarned, false);
			
			bool videoAvailable = AdvertisingManager.Instance.VideoAvailable;
			// Reuses the welcome-back panel to show the week's earnings.
			m_gameController._clickerUIController.WelcomeBackObject.Show(currentTime, amountEarned, videoAvailable, true);
			
			//Refresh the store
			Refresh();
			
			//Save Data
			ClickerGameController.Instance.SaveableActions += 1;
			ClickerGameController.Instance.SaveData(false);

			ClickerAnalytics.Instance.ReportGoldShopPurchase(purchaseIndex + 1);
			ClickerAnalytics.Instance.ReportCurrencySpent(goldCost, item.Name, "Gold");
			PlayPurchaseSound();
			item.CreatePurchaseEffect();
		}
		else
		{
			SwitchToIAPStore();
		}
	}

	public void PurchaseBoosterBooster(BoostShopItem item, int goldCost, int purchaseIndex)
	{
		if(m_gameController.RemoveGold(goldCost))
		{
			//Update the boost info
			m_gameController.HasBought4xWheel = true;
			AdBoostManager.Instance.OnBoosterPurchased();
			//Save Data
			ClickerGameController.Instance.SaveableActions += 1;
			ClickerGameController.Instance.SaveData(false);

			//Refresh the store
			Refresh();

			ClickerAnalytics.Instance.ReportGoldShopPurchase(purchaseIndex + 1);
			ClickerAnalytics.Instance.ReportCurrencySpent(goldCost, item.Name, "Gold");
			PlayPurchaseSound();
			item.CreatePurchaseEffect(true);
		}
		else
		{
			SwitchToIAPStore();
		}
	}

	private void PlayPurchaseSound()
	{
		SoundManager.Instance.PlaySoundType(ClickerSound.storePurchase, 0.2f);
	}

	private void SwitchToIAPStore()
	{
		// Does nothing for players who removed ads or when no store toggle is set.
		if(!AdUtils.getIsRemoveAd() && IAPStoreToggle != null)
		{
			// Turns every tab off and then notifies the group, so only the paid store tab is left
			// selected.
			IAPStoreToggle.group.SetAllTogglesOff();
			IAPStoreToggle.isOn = true;
			IAPStoreToggle.group.NotifyToggleOn(IAPStoreToggle);
		}
	}

	/// <summary>
	/// Purchases the coin cloner.
	/// Doesn't do anything now since this is now cross platform so we need to do special steps for iOS
	/// </summary>
	/// <param name="goldCost">Gold cost.</param>
	/// <param name="purchaseIndex">Purchase index.</param>
	public void PurchaseCoinCloner(int goldCost, int purchaseIndex)
	{}

	public bool PurchaseMultiMutants(int goldCost, int purchaseIndex)
	{
		return false;
	}

	/// <summary>
	/// Purchases time warp.
	/// Doesn't do anything now since this is now cross platform so we need to do special steps for iOS
	/// </summary>
	/// <param name="goldCost">Gold cost.</param>
	/// <param name="purchaseIndex">Purchase index.</param>
	public void PurchaseDaySkip(int goldCost, int purchaseIndex)
	{}

	/// <summary>
	/// Purchases the booster booster.
	/// Doesn't do anything now since this is now cross platform so we need to do special steps for iOS
	/// </summary>
	/// <param name="goldCost">Gold cost.</param>
	/// <param name="purchaseIndex">Purchase index.</param>
	public void PurchaseBoosterBooster(int goldCost, int purchaseIndex)
	{}

	#endregion
}
