/*
 * An investor-priced upgrade cell, paid for with the InvestorManager investor total instead of
 * cash. An item is locked until that total reaches four times its price. Each frame, Update
 * toggles the Locked and Unlocked views and enables the purchase button only when the item is both
 * unlocked and affordable. The SetData overloads and Refresh defer to the base class, then add the
 * locked-cost label. A successful purchase deducts investors, reports the spend, and hands the
 * cell to InvestorManager to apply.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class DCInvestorObjectController : DCListObjectController 
{
	[Header("INVESTOR")]
	public GameObject Locked;
	public GameObject Unlocked;
	public Text LockedCost;

	public override bool IsPurchaseable
	{
		// Both tests read the live investor total on every get. Since LockedPrice is four times
		// Price, any unlocked item with a non-negative price is also affordable.
		get { return InvestorManager.Instance.CurrentInvestorTotal >= Price && IsUnlocked; }
		set
		{
			bool newIsPurchaseable = value;
			// The button is touched only when the value changes; the field is stored either way.
			if (newIsPurchaseable != this.m_isPurchaseable)
				ShowPurchaseableImage(newIsPurchaseable);
			this.m_isPurchaseable = newIsPurchaseable;
		}
	}

	public bool IsUnlocked {
		get { return InvestorManager.Instance.CurrentInvestorTotal >= LockedPrice; }
	}

	public double LockedPrice {
		// The unlock threshold scales with the purchase price. For example, a price of 250 keeps
		// the item locked until the total reaches 1000.
		get { return Price * 4.0; }
	}

	#region ICellLoader
	public override void SetData(Dictionary<string, object> data)
	{
		base.SetData (data);
		// The base SetData fills only CostLabels, so the locked-cost label is repainted here after
		// it.
		ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(LockedPrice, LockedCost);
	}

	public override void SetData(DCListItem data)
	{
		base.SetData(data);
		ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(LockedPrice, LockedCost);
	}

	public override void Refresh()
	{
		base.Refresh();
		ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(LockedPrice, LockedCost);
	}
	#endregion

	#region Purchasing
	/// <summary>
	/// Replaces the base Update, which assigned IsPurchaseable every frame. Here the button state
	/// is pushed straight from the computed getter instead.
	/// </summary>
	public override void Update() {
		Locked.gameObject.SetActive (!IsUnlocked);
		Unlocked.gameObject.SetActive (IsUnlocked);
		ShowPurchaseableImage(IsPurchaseable);
	}

	public override bool UpdatePurchaseable()
	{
		return IsPurchaseable;
	}

	protected override void LoadImage(Dictionary<string, object> data)
	{
		if (data != null && data.ContainsKey("Image")) {
			string fileLocation = data["Image"].ToString();

			if (IconImage != null) {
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

	public override bool AttemptPurchase()
	{
		// Nothing is reported unless the investors were actually removed.
		bool success = InvestorManager.Instance.RemoveInvestors(Price);
		if (success) {
			ClickerAnalytics.Instance.ReportCurrencySpent(Price, ObjectId, "Mutants");
		}
		return success;
	}

	protected override void ApplyUpgrade()
	{
		InvestorManager.Instance.InvestorUpgradePurchased (this);
	}

	private void ShowPurchaseableImage(bool show)
	{
		if (PurchaseButton != null)
			PurchaseButton.interactable = show;
	}
	#endregion

	public override void ToDictionary (Dictionary<string, object> data)
	{
		Dictionary<string, object> playerPrefs = new Dictionary<string, object>();
		playerPrefs.Add("IsPurchased", IsPurchased);
		playerPrefs.Add("UpgradeIndex", m_upgradeIndex);

		// Dictionary.Add throws if the same ObjectId is saved twice into one dictionary.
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
			// The stored value must unbox as a long; a boxed int or double would make this cast
			// throw.
			m_upgradeIndex = (int)(long)purchased;
		}
	}
}
