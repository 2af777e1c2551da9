/*
 * Manages a single upgrade cell that is also a list item: it holds the upgrade data parsed from
 * config and turns its own GameObject on or off from the purchased and can-be-shown flags. Each
 * frame it checks whether the player's cash covers the price. A purchase first takes the cash and
 * starts the "Remove" animation. The purchase is finished only when OnRemoveAnimationComplete
 * runs: it marks the cell bought, updates the grid, tells UpgradesManager and saves. Loading a
 * saved purchased flag sends the same manager notification, with prePurchased set.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UpgradesObjectController : MonoBehaviour, IListItem {
	private	ItemListController				_ilController;

	private	bool							_isPurchaseable;
	public	bool							IsPurchaseable {
		get { return _isPurchaseable; }
		set { 
			bool v = value;
			// The image hook runs only when the value actually changes.
			if (v != _isPurchaseable) {
				ShowPurchaseableImage(v);
			}
			_isPurchaseable = v;
		}
	}
	public	string							ObjectId					{ get; set; }
	
	private	string							_itemName;					
	public string ItemName {
		// The localization key is the id plus "_Name", for example "u1_Name"; the stored name is
		// the fallback text.
		get { return LocalizationManager.Instance.GetLocalizedText(ObjectId + "_Name", _itemName); }
		set { _itemName = value; }
	}
	
	private	string							_description;
	public	string							Description {
		get { return LocalizationManager.Instance.GetLocalizedText(ObjectId + "_Description", _description); }
		set { _description = value; }
	}
	
	private	ClickerConstants.TopicType		_itemTopic;
	public	ClickerConstants.TopicType		ItemTopic {
		get { return _itemTopic; }
		set { _itemTopic = value; }
	}
	
	private ClickerConstants.UpgradeType	_upgradeType;
	public	ClickerConstants.UpgradeType	UpgradeType {
		get { return _upgradeType; }
		set { _upgradeType = value; }
	}
	
	private	ClickerConstants.CashType		_cashType;
	public	ClickerConstants.CashType		CashType {
		get { return _cashType; }
		set { _cashType = value; }
	}
	
	private	double							_reward;
	public	double							Reward {
		get { return _reward; }
		set { _reward = value; }
	}
	
	private	double							_price;
	public	double							Price {
		get { return _price; }
		set { _price = value; }
	}
	
	private	bool							_isPurchased;
	public	bool							IsPurchased {
		get { return _isPurchased; }
		// Setting the flag also sets the cell's active state, so marking it bought hides the
		// GameObject.
		set { 
			_isPurchased = value;
			SetCellActivity();
		}
	}

	private	bool							_canBeShown;
	public	bool							CanBeShown {
		get { return _canBeShown; }
		set { 
			_canBeShown		= value;
			SetCellActivity();
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void SetData(Dictionary<string, object> data) {
		// Fields are set directly, not through the property setters, so the active state is not
		// recomputed here; missing keys keep their old values, and Enum.Parse throws on an unknown
		// name.
		if (data != null) {
			if (data.ContainsKey("ObjectId")) {
				ObjectId		= data["ObjectId"].ToString();
			}
			if (data.ContainsKey("Game")) {
				string g		= data["Game"].ToString();
				_itemTopic		= (ClickerConstants.TopicType)Enum.Parse(typeof(ClickerConstants.TopicType), g);
			}
			if (data.ContainsKey("Amount")) {
				_reward			= JSONTools.ReadDouble(data["Amount"]);
			}
			if (data.ContainsKey("Cost")) { 
				double c		= JSONTools.ReadDouble(data["Cost"]);
				_price			= c;
			}
			if (data.ContainsKey("CashType")) {
				string c		= data["CashType"].ToString();
				_cashType		= (ClickerConstants.CashType)Enum.Parse(typeof(ClickerConstants.CashType), c);
			}
		}
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void ResetData() { 
		// Clearing the flag can make the cell active again if CanBeShown is true.
		IsPurchased		= false;
	}

	//------------------------------------------------------------------------
	// 
	//------------------------------------------------------------------------
	void Start() {
		// The ItemListController is looked for on the grandparent transform; if it is not there,
		// the field stays null and later calls guard against that.
		var itemList			= transform.parent.parent;
		_ilController			= itemList.GetComponent<ItemListController>();

		SetCellActivity();
	}

	/// <summary>
	/// Unity does not call Update on an inactive GameObject, so a hidden cell stops refreshing this
	/// flag; cash 50 against price 50 counts as affordable.
	/// </summary>
	void Update() {
		IsPurchaseable			= ClickerGameController.Instance.CurrentCashTotal >= Price;
	}
	
	//------------------------------------------------------------------------
	// SERIALIZATION - HELPERS: SAVE/LOAD
	//------------------------------------------------------------------------
	public void ToDictionary(Dictionary<string, object> data) {
		// Writes a map holding "IsPurchased" under this cell's ObjectId; Dictionary.Add throws if
		// two cells write the same id into one map.
		var saveData		= new Dictionary<string, object>();
		saveData.Add("IsPurchased", IsPurchased);

		data.Add(ObjectId, saveData);
	}
	
	public void FromDictionary(Dictionary<string, object> data) {
		object isPurchased	= null;
		// A missing key leaves the cell unchanged; a true value also notifies the manager as a
		// pre-purchase.
		if (data.TryGetValue("IsPurchased", out isPurchased)) {
			IsPurchased = Convert.ToBoolean(isPurchased);
			if (IsPurchased) { 
				UpgradesManager.Instance.UpgradePurchased(this, true);
			}
		}
	}
	
	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	private void ShowPurchaseableImage(bool show) {
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void OnPurchaseCell() { 
		// If RemoveCash reports failure nothing happens; on success, the cell stays unbought until
		// the animation calls OnRemoveAnimationComplete.
		if (ClickerGameController.Instance.RemoveCash(_price)) {
			SoundManager.Instance.PlaySoundType(ClickerSound.buyUpgrade, 0.15f, false, false);
			
			// Remove via animationt
			var anim		= GetComponent<Animator>();
			if (anim != null) {  
				anim.SetTrigger("Remove");
			}
		}
	}
    
	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	private void SetCellActivity() { 
		// A cell is visible only when it is both unbought and allowed to be shown.
		bool isActive		= !_isPurchased && CanBeShown == true ? true : false;
		gameObject.SetActive(isActive);
	}

	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public bool IsAvailableForPurchase() { 
		// Uses the same cash test as Update, with cash at least equal to the price, and also
		// requires the cell to be unbought.
		if (!IsPurchased && ClickerGameController.Instance.CurrentCashTotal >= Price) {
			return true;
		}
		return false;
	}
	
	//------------------------------------------------------------------------
	//
	//------------------------------------------------------------------------
	public void OnRemoveAnimationComplete() {
		// Runs after the removal animation; after the grid update, it notifies the manager, counts
		// a saveable action and saves.
		IsPurchased = true;
		// Update the list so that it properly updates IsPurchased
		if (_ilController != null) { 
			_ilController.UpdateGrid(false);
		}
		
		UpgradesManager.Instance.UpgradePurchased(this);
		ClickerGameController.Instance.SaveableActions += 1;
		ClickerGameController.Instance.SaveData(false);
	}
}
