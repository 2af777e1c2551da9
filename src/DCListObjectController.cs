/*
 * The base behaviour for one upgrade cell in a DCListController list. It holds the item's data and
 * shows its name, description, cost and icon. Derived classes decide the payment currency, whether
 * the cell is affordable, how the image is loaded, and what a purchase applies. The cell is active
 * only while it is unpurchased and marked showable. OnPurchaseCell runs the sequence: pay, effect,
 * mark the data item, apply, save, animate, and finally refresh the list.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;
using System;

abstract public class DCListObjectController : MonoBehaviour, IListItem
{
	public Text NameLabel;
	public Text DescriptionLabel;
	public Text[] CostLabels;
	public Image IconImage;
	public Button PurchaseButton;
    public GameObject PiggybankGoldIcon;
	public GameObject PurchaseEffect;
	
	protected DCListController m_listController;
	protected DCListItem m_listItem;
	
	/// <summary>
	/// The cell's position in the list's upgrade order, which DCListController uses to find
	/// upgrades not yet on screen.
	/// </summary>
	protected int m_upgradeIndex;
	protected bool m_isPurchaseable = false;
	/// <summary>
	/// Along with m_isPurchased, this gates whether the cell's GameObject is active.
	/// </summary>
	protected bool m_canBeShown = false;
	
	protected string m_itemName;
	protected string m_description;
	
	protected ClickerConstants.TopicType m_itemTopic;
	protected ClickerConstants.UpgradeType m_upgradeType;
	protected ClickerConstants.CashType m_cashType;
	
	protected double m_reward;
	protected double m_price;

	protected double m_amount;
	
	protected bool m_isPurchased = false;

	public int UpgradeIndex
	{
		get{ return m_upgradeIndex;}
		set{ m_upgradeIndex = value; }
	}

	public virtual bool IsPurchaseable
	{
		get{ return m_isPurchaseable;}
		set{ ShowPurchaseableImage(m_isPurchaseable); m_isPurchaseable = value; }
	}

	/// <summary>
	/// Setting this immediately re-evaluates the cell's active state.
	/// </summary>
	public virtual bool CanBeShown
	{
		get{ return m_canBeShown;}
		set{ 
			m_canBeShown = value; 
			SetCellActivity();
		}
	}

	public virtual string ObjectId { get; set; }
	public virtual string ItemName
	{
		get{ return m_itemName;}
		set{ m_itemName = value; }
	}
	public virtual string Description
	{
		get{ return m_description;}
		set{ m_description = value; }
	}
	public virtual ClickerConstants.TopicType ItemTopic
	{
		get{ return m_itemTopic;}
		set{ m_itemTopic = value; }
	}
	public virtual ClickerConstants.UpgradeType UpgradeType
	{
		get{ return m_upgradeType;}
		set{ m_upgradeType = value; }
	}
	public virtual ClickerConstants.CashType CashType
	{
		get{ return m_cashType;}
		set{ m_cashType = value; }
	}
	public virtual double Reward
	{
		get{ return m_reward;}
		set{ m_reward = value; }
	}
	public virtual double Price
	{
		get{ return m_price;}
		set{ m_price = value; }
	}

	public virtual double Amount
	{
		get{ return m_amount;}
		set{ m_amount = value; }
	}
	public virtual bool IsPurchased
	{
		get{ return m_isPurchased;}
		set{
			m_isPurchased = value; 
			// Purchasing deactivates the cell right away through SetCellActivity.
			SetCellActivity();
		}
	}

	#region Init Methods
	void Start()
	{
		if (PurchaseButton != null)
		{
			PurchaseButton.interactable = false;
		}
		// Purchase and animation code relies on this parent lookup; cells with no DCListController
		// above them have a null reference here.
		m_listController = GetComponentInParent<DCListController>();
		SetCellActivity();
	}

	#region Purchasing
	public virtual void Update() {
		// The purchaseable state is re-polled every frame from the derived class's rule.
		IsPurchaseable = UpdatePurchaseable();
	}
	public abstract bool AttemptPurchase();
	public abstract bool UpdatePurchaseable();
	#endregion
	#endregion

	#region ICellLoader
	public virtual void SetData(Dictionary <string, object> data)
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
				m_itemTopic = (ClickerConstants.TopicType)System.Enum.Parse(typeof(ClickerConstants.TopicType), itemTopic);
			}
			if (NameLabel != null && data.ContainsKey("Name"))
			{
				// The labels receive keys built from ObjectId rather than the raw Name text.
				ItemName = ObjectId + "_Name";
			}
			if(data.ContainsKey("Amount"))
			{
				double value = JSONTools.ReadDouble(data["Amount"]);
				m_amount = value;
			}
			if (DescriptionLabel != null && data.ContainsKey("Description"))
			{
				Description = ObjectId + "_Description";
			}
			if(data.ContainsKey("Type"))
			{
				string upgradeType = data["Type"].ToString();
				m_upgradeType = (ClickerConstants.UpgradeType)System.Enum.Parse(typeof(ClickerConstants.UpgradeType), upgradeType);
			}
			if(data.ContainsKey("Amount"))
			{
				double value = JSONTools.ReadDouble(data["Amount"]);
				m_reward = value;
			}
			if(data.ContainsKey("Cost"))
			{
				double value = JSONTools.ReadDouble(data["Cost"]);
				m_price = value;
			}
			if(data.ContainsKey("CashType"))
			{
				string cashType = data["CashType"].ToString();
				m_cashType = (ClickerConstants.CashType)System.Enum.Parse(typeof(ClickerConstants.CashType), cashType);
			}

			// The image is loaded before Refresh, which may repaint labels and icons.
			LoadImage(data);
			Refresh();
		}else
		{
			// With null data, the cell is switched off.
			gameObject.SetActive(false);
		}
	}
	public virtual void SetData(DCListItem data)
	{
		if (data != null)
		{
			ObjectId = data.ObjectId;
			m_itemTopic = data.ItemTopic;
			ItemName = ObjectId + "_Name";
			m_amount = data.Amount;
			Description = ObjectId + "_Description";
			m_upgradeType = data.UpgradeType;
			m_reward = data.Reward;
			m_price = data.Price;
			m_upgradeIndex = data.Index;
			m_cashType = data.CashType;
			IsPurchased = data.IsPurchased;
			// CanBeShown is set after IsPurchased, so an unpurchased item re-enables a cell that
			// Hide had turned off.
			CanBeShown = !IsPurchased; 
			IsPurchaseable = UpdatePurchaseable();

			LoadImage(data);
			Refresh ();
		}else
		{
			gameObject.SetActive(false);
		}

		// The data item is kept even when it is null. OnPurchaseCell later writes the purchase
		// flag back through it.
		m_listItem = data;
	}

	public virtual void Hide()
	{
		// Deactivates the cell without touching m_listItem, so the underlying data is unaffected.
		IsPurchased = true;
		CanBeShown = false;
		gameObject.SetActive (false);
	}

	public virtual void ResetData ()
	{
		IsPurchased = false;
		if (PurchaseButton != null)
		{
			PurchaseButton.interactable = false;
		}
	}

	protected abstract void LoadImage (Dictionary <string, object> data);
	protected abstract void LoadImage (DCListItem data);

	public virtual void Refresh()
	{
		if (NameLabel != null)
			NameLabel.SetText(ItemName);
		if (DescriptionLabel != null)
			DescriptionLabel.SetText(Description, m_amount);
		for (int i = 0; i < CostLabels.Length; i++) {
			// Every cost label shows the same price.
			ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(m_price, CostLabels[i], 0);
		}

        UpgradesManager.Upgrade upgrade = UpgradesManager.Instance.GetUpgrade(ObjectId);
        if (upgrade != null)
        {
            // The gold icon is only updated when UpgradesManager knows this ObjectId; otherwise it
            // is left as it was.
            PiggybankGoldIcon.SetActive(upgrade.HasPiggybankGold && PiggybankManager.Instance.IsEnabled);
        }

        // Calls Update, so the purchaseable state is brought up to date as part of every refresh.
        Update();
	}

	private void PopulateWithNextUpgrade()
	{
		this.transform.SetAsLastSibling();
	}
	#endregion

	#region Purchasing
	private void ShowPurchaseableImage(bool show)
	{
		if (PurchaseButton != null)
			PurchaseButton.interactable = show;
	}

	public virtual void OnPurchaseCell ()
	{
		// Nothing below runs unless the derived class actually took the payment.
		if(AttemptPurchase ())
		{
			if (PurchaseButton != null)
			{
				PurchaseButton.interactable = false;
			}

			SoundManager.Instance.PlaySoundType ( ClickerSound.buyUpgrade , 0.15f );
			// Checked before the effect and the animation, while this cell is still one of the
			// active children.
			bool coverScrollRect = m_listController.IsLastObject();
			CreatePurchaseEffect(coverScrollRect);

			// Marks the list data as bought, so Refresh and GetNextUpgradeData skip it from now
			// on.
			m_listItem.IsPurchased = true;
			ApplyUpgrade ();
			//When stopping autosaving we always do manual player saving, because otherwise you would lose progress that happened between starts
			ClickerGameController.Instance.SaveableActions += 1;
			// The save follows ApplyUpgrade, so the stored state includes the purchase.
			ClickerGameController.Instance.SaveData();

			// List Refresh runs only after the slide animation ends. If the list is inactive, no
			// coroutine starts and the callback never runs.
			m_listController.AnimateUnpurchaseObjects(this.transform, () => {
				OnPurchaseComplete();
			});
		}
	}

	abstract protected void ApplyUpgrade ();

	public void CreatePurchaseEffect(bool coverScrollRect = false)
	{
		if (PurchaseEffect != null)
		{
			Transform purchaseEffect = (Instantiate(PurchaseEffect) as GameObject).transform;
			if (!coverScrollRect){
				purchaseEffect.SetParent(transform, false);
				// Parenting first with worldPositionStays false puts the effect at the cell's
				// local origin. Re-parenting while keeping world position then leaves it over the
				// cell, without it being the cell's child.
				purchaseEffect.SetParent(transform.parent.parent, true);
			}else{
				purchaseEffect.SetParent(transform.parent.parent, false);
				// When this is the last visible cell, the effect goes one level higher.
				purchaseEffect.SetParent(transform.parent.parent.parent, true);
			}
			// DestroyAfterTimer is added so the instantiated effect does not stay in the scene.
			purchaseEffect.gameObject.AddComponent<DestroyAfterTimer>();
			purchaseEffect.gameObject.SetActive(true);
		}
	}

	abstract public void ToDictionary (Dictionary<string, object> data);
	abstract public void FromDictionary (Dictionary<string, object> data);

	private void SetCellActivity()
	{
		// Active only when the cell is unpurchased and has been marked showable; either flag alone
		// hides it.
		bool isActive = (!m_isPurchased) && m_canBeShown;
		gameObject.SetActive(isActive);
	}

	/// <summary>
	/// Determines whether this instance is available for purchase.
	/// don't allow the purchase of upgrades that the player can't afford
	/// </summary>
	/// <returns><c>true</c> if this instance is available for purchase; otherwise, <c>false</c>.</returns>
	public bool IsAvailableForPurchase()
	{
		// Uses the cash total, whatever the derived class charges.
		return ClickerGameController.Instance.CurrentCashTotal >= Price && !IsPurchased;
	}

	protected void OnPurchaseComplete ()
	{
		m_listController.Refresh();
	}
	#endregion
}
