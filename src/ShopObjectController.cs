/*
 * Represents one shop entry that is bought with either cash or gold. SetData fills its fields from
 * a parsed dictionary, and Update re-checks every frame whether the player's matching currency
 * total covers the price. OnPurchase opens a confirmation dialog chosen by ObjectId. Only when the
 * player confirms does the dialog callback apply the item's effect and call PurchaseReceipt.
 * PurchaseReceipt deducts the price from the matching currency and reports the entry's position in
 * the shop list to analytics.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class ShopObjectController : MonoBehaviour, IListItem {
    private ItemListController _listController;
    /// <summary>
    /// Derived state that Update rewrites every frame; read and written through IsPurchaseable.
    /// </summary>
    private bool _isPurchaseable = false;
    private string _itemName;
    private string _description;
    private ClickerConstants.TopicType _itemTopic;
    private ClickerConstants.UpgradeType _upgradeType;
    private ClickerConstants.CashType _cashType;
    private double _reward;
    private double _price;
    private bool _isPurchased = false;

    public bool IsPurchaseable {
        get { return _isPurchaseable; }
        // Update assigns this every frame, so comparing against the stored value first limits
        // ShowPurchaseableImage to one call per change, e.g. when the cash total first reaches the
        // price.
        set {
            bool newVal = value;
            if(newVal != _isPurchaseable) {
                ShowPurchaseableImage(newVal);
            }
            _isPurchaseable = newVal;
        }
    }
    public string ObjectId { get; set; }
    public string ItemName {
        // Looks up the key ObjectId plus "_Name" (e.g. "Wheel4x_Name") and passes the raw name set
        // through the setter as the second argument; the log lines in OnPurchase use the raw
        // field, not this.
        get { return LocalizationManager.Instance.GetLocalizedText(ObjectId + "_Name", _itemName); }
        set { _itemName = value; }
    }
    public string Description {
        get { return LocalizationManager.Instance.GetLocalizedText(ObjectId + "_Description", _description); }
        set { _description = value; }
    }
    public ClickerConstants.TopicType ItemTopic {
        get { return _itemTopic; }
        set { _itemTopic = value; }
    }
    public ClickerConstants.UpgradeType UpgradeType {
        get { return _upgradeType; }
        set { _upgradeType = value; }
    }
    public ClickerConstants.CashType CashType {
        get { return _cashType; }
        set { _cashType = value; }
    }
    public double Reward {
        get { return _reward; }
        set { _reward = value; }
    }
    public double Price {
        get { return _price; }
        set { _price = value; }
    }
    public bool IsPurchased {
        get { return _isPurchased; }
        set { _isPurchased = value; }
    }

    /// <summary>
    /// Copies only the keys that are present; absent keys leave the current field value unchanged,
    /// and a null dictionary does nothing. Game, Type and CashType go through Enum.Parse, which is
    /// case-sensitive here and throws on a name that is not a member of the enum, so stored strings
    /// must match member names exactly. Fields are written directly, so the property setters are
    /// bypassed.
    /// </summary>
    public void SetData(Dictionary<string, object> data) {
        if (data != null) {
            if (data.ContainsKey("ObjectId")) {
                ObjectId = data["ObjectId"].ToString();
            }
            if (data.ContainsKey("Game")) {
                string game = data["Game"].ToString();
                _itemTopic = (ClickerConstants.TopicType)Enum.Parse(typeof(ClickerConstants.TopicType), game);
            }
            if (data.ContainsKey("Type")) {
                string type = data["Type"].ToString();
                _upgradeType = (ClickerConstants.UpgradeType)Enum.Parse(typeof(ClickerConstants.UpgradeType), type);
            }
            if (data.ContainsKey("Amount")) {
                // Amount becomes Reward and Cost becomes Price; both arrive as untyped objects and
                // are converted by JSONTools.ReadDouble.
                _reward = JSONTools.ReadDouble(data["Amount"]);
            }
            if (data.ContainsKey("Cost")) {
                _price = JSONTools.ReadDouble(data["Cost"]);
            }
            if (data.ContainsKey("CashType")) {
                string cash = data["CashType"].ToString();
                _cashType = (ClickerConstants.CashType)Enum.Parse(typeof(ClickerConstants.CashType), cash);
            }
        }
    }
    public void ResetData() {
    }
    /// <summary>
    /// Adds an empty sub-dictionary under ObjectId; Dictionary.Add throws if the target already
    /// holds that key or if ObjectId is null.
    /// </summary>
    public void ToDictionary(Dictionary<string, object> data) {
        Dictionary<string, object> entry = new Dictionary<string, object>();
        data.Add(ObjectId, entry);
    }
    public void FromDictionary(Dictionary<string, object> data) {
    }

    void Start() {

    }

    /// <summary>
    /// Only Cash and Gold are polled; for any other CashType, IsPurchaseable keeps whatever it last
    /// held. The comparison is inclusive: with a price of 100 and exactly 100 cash, the item is
    /// purchaseable.
    /// </summary>
    void Update() {
        if(_cashType == ClickerConstants.CashType.Cash) {
            IsPurchaseable = (ClickerGameController.Instance.CurrentCashTotal >= _price);
        }
        if(_cashType == ClickerConstants.CashType.Gold) {
            IsPurchaseable = (ClickerGameController.Instance.CurrentGoldTotal >= _price);
        }
    }
    /// <summary>
    /// The purchaseable check happens here, before the dialog opens; the price is deducted only
    /// later, inside the confirmation callback via PurchaseReceipt. An ObjectId outside the four
    /// handled ones logs the purchase but opens no dialog and takes no payment.
    /// </summary>
    public void OnPurchase() {
        if(!IsPurchaseable) {
            MelriLor.Core.Log.Debug("Can't purchase: " + _itemName);
            return;
        }
        MelriLor.Core.Log.Debug("Purchasing " + _itemName);

        ClickerGameController cgc = ClickerGameController.Instance;

        if(ObjectId.Equals("InvestorClaim")) {
            // Captured before the dialog opens, so the figure shown in the text and the figure
            // passed to the animation are the same value.
            double investorsGained = InvestorManager.Instance.InvestorsGainedOnRestart;
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_Shares_Claimed_Title", "Claim Shares");
            string description = LocalizationManager.Instance.GetLocalizedText("Dialog_Do_You_Want", "Are you sure you want to purchase");
            string subdescription = LocalizationManager.Instance.GetLocalizedText("Dialog_Shares_Claimed_Description", "{0} shares without resetting?");
            // The template's {0} receives the share count, pretty-printed to 2 decimal places.
            subdescription = string.Format(subdescription, ClickerHelpers.PrettyPrintDouble(investorsGained, 2, false).ToString());
            PopupDialog.Instance.ShowYesNoDialog(title, description, subdescription, () => {
                ShopManager.Instance.StartSharesAnimation(investorsGained);
                cgc.InvestorsClaimed();
                PurchaseReceipt();
            }, false, ClickerSound.buyUpgrade);
        } else if(ObjectId.Equals("TimeWarp7")) {
            // 60 × 60 × 24 × 7 = 604800 seconds, one week of earnings, computed once and shown in
            // the dialog; the same value is added as cash on confirmation.
            double earnings = cgc.EarningsInTimePeriod(60 * 60 * 24 * 7);
            string description = LocalizationManager.Instance.GetLocalizedText("Dialog_Do_You_Want", "Are you sure you want to purchase");
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_7_Day_Skip_Title", "7 Day Skip");
            string subdescription = LocalizationManager.Instance.GetLocalizedText("Dialog_7_Day_Skip_Description", "7 day skip and earn ${0}?");
            subdescription = string.Format(subdescription, ClickerHelpers.PrettyPrintDouble(earnings, 2, false).ToString());
            PopupDialog.Instance.ShowYesNoDialog(title, description, subdescription, () => {
                cgc.AddCash(earnings, false);
                ShopManager.Instance.StartDaySkipAnimation(earnings);
                PurchaseReceipt();
            }, false, ClickerSound.buyUpgrade);
        } else if(ObjectId.Equals("Multiplier3x")) {
            string description = LocalizationManager.Instance.GetLocalizedText("Dialog_Do_You_Want", "Are you sure you want to purchase");
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_Multiplier_Title", "Multiplier");
            string subdescription = LocalizationManager.Instance.GetLocalizedText("Dialog_Multiplier_Description", "+3x profit Multiplier?");
            PopupDialog.Instance.ShowYesNoDialog(title, description, subdescription, () => {
                ShopManager.Instance.MultiplierPurchased();
                ShopManager.Instance.StartMultiplierAnimation();
                PurchaseReceipt();
            }, false, ClickerSound.buyUpgrade);
        } else if(ObjectId.Equals("Wheel4x")) {
            string description = LocalizationManager.Instance.GetLocalizedText("Dialog_Do_You_Want", "Are you sure you want to purchase");
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_Wheel4x_Title", "4x Wheel");
            string subdescription = LocalizationManager.Instance.GetLocalizedText("Dialog_Wheel4x_Description", "improved wheel mulitpliers?");
            PopupDialog.Instance.ShowYesNoDialog(title, description, subdescription, () => {
                // Setting this flag makes SpinWheelData.GetRealValue add one to every wheel zone's
                // value.
                ClickerGameController.Instance.HasBought4xWheel = true;
                ShopManager.Instance.StartWheelAnimation();
                PurchaseReceipt();
            }, false, ClickerSound.buyUpgrade);
        }
    }
    void PurchaseReceipt() {
        ClickerGameController cgc = ClickerGameController.Instance;
        // Charges the same currency that Update compared against; other CashType values are not
        // charged.
        if(_cashType == ClickerConstants.CashType.Cash) {
            cgc.RemoveCash(_price);
        }
        if(_cashType == ClickerConstants.CashType.Gold) {
            cgc.RemoveGold(_price);
        }

        ItemListController lc = ShopManager.Instance.listController;
        if(lc != null && lc.Items != null) {
            // IndexOf returns -1 when this entry is not in the list, and then nothing is reported;
            // otherwise the position is reported 1-based, so the first entry reports 1.
            int itemIndex = ShopManager.Instance.listController.Items.IndexOf(this);
            if(itemIndex >= 0)
                ClickerAnalytics.Instance.ReportGoldShopPurchase(itemIndex + 1);
        }
    }
    void ShowPurchaseableImage(bool show) {
    }
}
