/*
 * Keeps the game's upgrade records, gives them to a list controller for display, saves and
 * restores which ones are bought, and passes each purchase on to the game controller, listeners
 * and analytics. Setup builds the records from config data in list order, and FromDictionary must
 * run after it, because saved entries are matched to those records by position rather than by key.
 * Restored purchases go through UpgradePurchased with prePurchased set, so they reach the game
 * controller and OnUpgradePurchased but skip the UI event and analytics. SetCellsToShow decides
 * which unbought cells are visible and runs again after setup and after loading.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public sealed class UpgradesManager : MonoBehaviour {
	/// <summary>
	/// Upgrade records in config order; the record at position i has Index i, set in Setup.
	/// </summary>
	private			List<DCListItem>	m_investments		= new List<DCListItem>();
	
	public	System.Action<IListItem>	OnUpgradePurchased;
	public	System.Action				OnUpgradePurchaseFromUI;

	public	DCListController			listController;
	/// <summary>
	/// Largest number of unbought cells that SetCellsToShow marks as showable at one time.
	/// </summary>
	public	int							cellAmountToShow	= 15;
	
	private	int							_maxUpgradesPrevious;
	/// <summary>
	/// High-water mark of bought upgrades; it is changed only by UpdateMaxUpgradesCount and by
	/// loading.
	/// </summary>
	public int	MaxUpgradesPrevious {
		get { return _maxUpgradesPrevious; }
		private set { _maxUpgradesPrevious = value; }
	}

	#region Singleton
	private static UpgradesManager _instance;
	/// <summary>
	/// Finds the first instance in the scene on first use and caches it; stays null if there is
	/// none.
	/// </summary>
	public static UpgradesManager Instance {
		get {
			if (_instance == null) {
				_instance = FindObjectOfType(typeof(UpgradesManager)) as UpgradesManager;
			}
			return _instance;
		}
	}
	#endregion

	//========================================================================
	//
	//========================================================================
	public class Upgrade : DCListItem {
		/// <summary>
		/// Upgrade record that can also carry a piggybank gold flag.
		/// </summary>
		private	bool	m_hasPiggybankGold;
		public	bool	HasPiggybankGold { 
			get { 
				// While the current user config enables the piggybank, this reads true whatever
				// flag was loaded.
				if (UserConfigManager.Instance != null && UserConfigManager.Instance.CurrentConfig.EnablePiggybank) {
					return true;
				}
				return m_hasPiggybankGold; 
			}
			set { m_hasPiggybankGold = value; }
		}
		
		public override void SetData(Dictionary<string, object> data) {
			base.SetData(data);
			
			if (data != null) {
				// A missing key leaves the flag as it was; any nonzero number sets it, for example
				// 5 gives true and 0 gives false.
				if (data.ContainsKey("PiggybankGold")) {
					int pbGold = Convert.ToInt32(data["PiggybankGold"]);
					HasPiggybankGold = pbGold != 0 ? true : false;
				}
			}
		}
	}
	
	//------------------------------------------------------------------------
	// SERIALIZATION - HELPERS: SAVE/LOAD
	//------------------------------------------------------------------------
	public Dictionary<string, object> ToDictionary() {
		// The "RegularUpgrades" entry is written only when a list controller with items exists,
		// while "MaxUpgradesPrevious" is always written.
		var saveData = new Dictionary<string, object>();
		
		if (listController != null && listController.Items != null) {
			var data	= listController.ListItems;
			var dict	= new Dictionary<string, object>();
			for (int i = 0; i < data.Count; i++) {
				// Every item writes its own entry into the one shared map.
				data[i].ToDictionary(dict);
			}
			saveData.Add("RegularUpgrades", dict);
		}
		
		saveData.Add("MaxUpgradesPrevious", MaxUpgradesPrevious);

		return saveData;
	}

	/// <summary>
	/// The saved map must hold no more entries than m_investments, since the i-th entry is applied
	/// to m_investments[i].
	/// </summary>
	public void FromDictionary(Dictionary<string, object> data) { 
		object val		= null;
		if (data.TryGetValue("RegularUpgrades", out val)) {
			var dict		= val as Dictionary<string, object>;
			var orderDict	= new List<KeyValuePair<string, object>>(dict.Count);
			foreach (var kvp in dict) { 
				orderDict.Add(kvp);
			}
			for (int i = 0; i < orderDict.Count; i++) { 
				m_investments[i].FromDictionary(orderDict[i].Value as Dictionary<string, object>);
				if (m_investments[i].IsPurchased) { 
					UpgradePurchased(m_investments[i], true);
				}
			}
			
			// Update the UI
			// Find the right item item to put the right upgrade in
			int j = 0;
			// Each cell is hidden and then given the next unbought record; j ends one past the
			// last record placed. Example: cells 3, records bought, unbought, bought, unbought,
			// unbought, unbought; the cells get records 1, 3 and 4, and j ends at 5. If records
			// run out first, the remaining cells get no data.
			for (int i = 0; i < listController.Items.Count; i++) {
				var item = listController.Items[i] as DCListObjectController;
				item.Hide();

				for (; j < m_investments.Count; j++) { 
					if (!m_investments[j].IsPurchased) { 
						item.SetData(m_investments[j]);
						j++;
						break;
					}
				}
			}
			// Set the current index to render and start it
			listController.CurrentIndex = j;
			
			SetCellsToShow();
		}
		
		object max		= null;
		if (data.TryGetValue("MaxUpgradesPrevious", out max)) {
			MaxUpgradesPrevious = JSONTools.ReadInt(max);
		}
	}

	//------------------------------------------------------------------------
	// INIT
	//------------------------------------------------------------------------
	public void Setup(List<object> data) {
		// Each call appends new records, so calling it twice gives every upgrade twice.
		if (listController != null && data != null) {
			for (int i = 0; i < data.Count; i++) {
				var investmentItem = data[i] as Dictionary<string, object>;
				
				Upgrade investment	= new Upgrade();
				investment.SetData(investmentItem);
				investment.Index	= i;
				m_investments.Add(investment);
			}

			listController.SetupListCells(m_investments);
			SetCellsToShow();
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public bool HasPurchasedAllUpgrades {
		get {
			// An empty or null list reads as false, not as "all bought".
			if (m_investments != null && m_investments.Count > 0) {
				int count	= m_investments.Count;
				for (int i = 0; i < count; ++i) {
					if (m_investments[i].IsPurchased == false) {
						return false;
					}				
				}
				return true;
			}
			return false;
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public bool CanPurchaseUpgrade() {
		if (m_investments != null) {
			for (int i = 0; i < m_investments.Count; i++) {
				if (m_investments[i].IsPurchased == false) {
					// Cash must be strictly greater than the price: with cash 100 and price 100
					// this gives false.
					if (ClickerGameController.Instance.CurrentCashTotal > m_investments[i].Price) {
						return true;
					}
				}
			}
		}
		return false;
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void UpdateMaxUpgradesCount() {
		int purchasedCount = 0;
		
		for (int i = 0; i < m_investments.Count; i++) {
			if (m_investments[i].IsPurchased) {
				purchasedCount++;
			}
		}
		
		// The count only grows: with a previous value of 7 and 5 bought now, it stays 7.
		if (purchasedCount > MaxUpgradesPrevious) {
			MaxUpgradesPrevious = purchasedCount;
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public List<DCListItem> PurchaseAllAvailableUpgrades() { 
		var newlyPurchased	= new List<DCListItem>();
		if (m_investments != null) {
			for (int i = 0; i < m_investments.Count; i++) {
				// Goes through the records in list order and buys each unbought one that
				// RemoveCash accepts, so a cheaper later upgrade can still be bought after a
				// costlier one fails.
				if (m_investments[i].IsPurchased == false) {
					if (ClickerGameController.Instance.RemoveCash(m_investments[i].Price)) {
						Instance.UpgradePurchased(m_investments[i]);
						m_investments[i].IsPurchased = true;
						newlyPurchased.Add(m_investments[i]);
					}	
				}
			}
		}

		// The sound and the list refresh happen only when at least one upgrade was bought.
		if (newlyPurchased.Count > 0) { 
			SoundManager.Instance.PlaySoundType(ClickerSound.buyUpgrade, 0.15f, false, false);
			Refresh();
		}
		return newlyPurchased;
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void Reset() {
		if (listController != null) {
			listController.ResetListCells(false);
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void Refresh() {
		if (listController != null) {
			listController.Refresh();
		}
	}

	//========================================================================
	//
	//========================================================================
	public void UpgradePurchased(IListItem upgrade, bool prePurchased = false) {
		// Stays -1 unless the item is a DCListObjectController, which supplies its own
		// UpgradeIndex for analytics.
		int operatorIndex = -1;
		if (upgrade is DCListObjectController) {
			operatorIndex = (upgrade as DCListObjectController).UpgradeIndex;
		}
		
		ClickerGameController.Instance.UpgradePurchased(upgrade, prePurchased);

		// Anybody interested in this one?
		if (OnUpgradePurchased != null) { 
			OnUpgradePurchased(upgrade);
		}
		if (!prePurchased) { 
			if (OnUpgradePurchaseFromUI != null) { 
				OnUpgradePurchaseFromUI();
			}
		}

		// Analytics is sent only for live purchases whose item is in the displayed list; an item
		// at position 0 without UpgradeIndex is reported as 1.
		if (!prePurchased && listController != null && listController.Items != null) {
			var index	= listController.Items.IndexOf(upgrade);
			if (index >= 0) {
				if (operatorIndex != -1) {
					ClickerAnalytics.Instance.ReportUpgradeShopPurchase(operatorIndex);
				} else {
					ClickerAnalytics.Instance.ReportUpgradeShopPurchase(index+1);
				}
			}
		}
		
		UpdateMaxUpgradesCount();
	}
	
	//------------------------------------------------------------------------
	// 
	//------------------------------------------------------------------------
	public void SetCellsToShow() {
		if (listController != null && listController.Items != null) {
			
			// With a limit of 15 and 20 unbought cells, the first 15 become showable and the last
			// 5 do not; bought cells are never showable, and items of other types are left as they
			// are.
			int counter			= cellAmountToShow;
			List<IListItem> ups	= listController.Items;
			if (ups != null) { 
				for (int i = 0; i < ups.Count; i++) {
					if (ups[i] is DCListObjectController) { 
						DCListObjectController p	= ups[i] as DCListObjectController;
						if ( (!p.IsPurchased) && counter > 0) {
							
							p.CanBeShown  = true;
							counter--;
						} else {
							p.CanBeShown = false;
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Linear search; returns null when no id matches or when the match is not an Upgrade.
	/// </summary>
	public Upgrade GetUpgrade(string objectid) {
		for (int i = 0; i < m_investments.Count; i++) {
			if (m_investments[i].ObjectId == objectid) { 
				return m_investments[i] as Upgrade;
			}
		}
		return null;
	}

	/// <summary>
	/// Looks up by list position, not by id.
	/// </summary>
	public Upgrade GetUpgrade(int objectid) {
		return m_investments[objectid] as Upgrade;
	}
}
