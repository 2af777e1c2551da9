/*
 * Adapts an Investor to IListItem as one list cell. Most members just forward to the Investor, and
 * their setters discard what is assigned. A purchase runs from OnPurchaseCell, through an optional
 * confirmation, to PurchaseAgreed, which deducts shares and starts the "Remove" animation.
 * OnRemoveAnimationComplete then records the purchase, updates the grid, notifies InvestorManager
 * and saves. The cell's GameObject is active only while its investor is unpurchased and CanBeShown
 * is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class InvestorObjectController : MonoBehaviour, IListItem
{
    private ItemListController _ilController;

    private Investor _investor;

    private bool _isPurchaseable;

    private bool _canBeShown;

    public Investor Investor
    {
        get
        {
            return _investor;
        }
        set
        {
            _investor = value;
        }
    }

    /// <summary>
    /// The getter reads the Investor and never _isPurchaseable. The setter only uses the field to
    /// call ShowPurchaseableImage when the value changes.
    /// </summary>
    public bool IsPurchaseable
    {
        get
        {
            return Investor.IsPurchasable && Investor.IsUnlocked;
        }
        set
        {
            var temp = value;

            if (temp != _isPurchaseable)
            {
                ShowPurchaseableImage(temp);
            }
            _isPurchaseable = temp;
        }
    }

    public bool IsUnlocked
    {
        get
        {
            return Investor.IsUnlocked;
        }
    }

    /// <summary>
    /// Setters are empty, so values assigned through IListItem are discarded.
    /// </summary>
    public string ObjectId { get { return Investor.ObjectId; } set { } }

    public string ItemName { get { return Investor.ItemName; } set { } }

    public ClickerConstants.TopicType ItemTopic { get { return Investor.ItemTopic; } set { } }

    public ClickerConstants.UpgradeType UpgradeType { get { return Investor.UpgradeType; } set { } }

    public ClickerConstants.CashType CashType { get { return Investor.CashType; } set { } }

    public double Reward { get { return Investor.Reward; } set { } }

    public double Price { get { return Investor.Price; } set { } }

    public double StartingPrice { get { return Investor.StartingPrice; } set { } }

    public bool IsPurchased { get { return Investor.IsPurchased; } set { } }

    public bool CanBeShown
    {
        get { return _canBeShown; }
        // Applies the change at once by re-running SetCellActivity.
        set
        {
            _canBeShown = value;
            SetCellActivity();
        }
    }

    public void SetData(Dictionary<string, object> data)
    {
    }

    private void UpdateTextDisplay()
    {
    }

    private void UpdateCost()
    {
        Investor.UpdateCost();
        UpdateTextDisplay();
    }

    public void ResetData()
    {
        if (Investor != null)
        {
            Investor.ResetData();
        }
    }

    private void Start()
    {
        // Expects an ItemListController on the grandparent. OnRemoveAnimationComplete checks for
        // null in case it is absent.
        _ilController = transform.parent.parent.GetComponent<ItemListController>();

        SetCellActivity();
    }

    void Update()
    {
        if (Investor != null)
        {
            ShowPurchaseableImage(Investor.IsPurchasable && Investor.IsUnlocked);
            UpdateTextDisplay();
        }
    }

    private void ShowPurchaseableImage(bool show)
    {
    }

    /// <summary>
    /// Adds one entry keyed by ObjectId to the shared dictionary. Dictionary.Add throws if two
    /// cells share an ObjectId.
    /// </summary>
    public void ToDictionary(Dictionary<string, object> data)
    {
        var itemData = new Dictionary<string, object>();
        itemData.Add("IsPurchased", Investor.IsPurchased);
        data.Add(Investor.ObjectId, itemData);
    }

    public void FromDictionary(Dictionary<string, object> data)
    {
        object value = null;
        if (data.TryGetValue("IsPurchased", out value))
        {
            // A restored purchase is reported with prePurchased set. The cost is refreshed even
            // when the key is missing.
            Investor.IsPurchased = System.Convert.ToBoolean(value);

            if (Investor.IsPurchased)
            {
                InvestorManager.Instance.InvestorUpgradePurchased(this, true);
            }
        }
        UpdateCost();
    }

    public void OnPurchaseCell()
    {
        if (Investor.IsPurchasable)
        {
            // For example, price 30 against 100 shares is 0.3, which asks for confirmation, while
            // 20 buys at once. With zero shares a positive price divides to infinity and also
            // asks.
            double fracSharesRequired = this.Price / InvestorManager.Instance.CurrentInvestorTotal;

            if (fracSharesRequired >= 0.25)
            {
                string title = LocalizationManager.Instance.GetLocalizedText("Dialog_InvestorPurchase_Agree_Title", "Perk Purchase");
                string text = LocalizationManager.Instance.GetLocalizedText("Dialog_InvestorPurchase_Agree_Description", "You are about to spend 25% or more of your shares. /n/nAre you sure?");

                PopupDialog.Instance.ShowYesNoDialog(title, text, null, PurchaseAgreed, true);
            }
            else
            {
                PurchaseAgreed();
            }
        }
    }

    private void PurchaseAgreed()
    {
        // Shares are taken here, but IsPurchased is only set once OnRemoveAnimationComplete runs.
        if (InvestorManager.Instance.RemoveInvestors(_investor.Price))
        {
            SoundManager.Instance.PlaySoundType(ClickerSound.buyUpgrade, 0.15f);

            Animator anim = GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetTrigger("Remove");
            }
        }
    }

    public void OnRemoveAnimationComplete()
    {
        // Marks the purchase first, so the grid update and InvestorManager see it. Then it counts
        // a saveable action and saves.
        Investor.IsPurchased = true;
        if (_ilController != null)
        {
            _ilController.UpdateGrid(false);
        }
        InvestorManager.Instance.InvestorUpgradePurchased(this);

        ClickerGameController.Instance.SaveableActions += 1;
        ClickerGameController.Instance.SaveData(false);
    }

    public bool IsAvailableForPurchase()
    {
        return Investor.IsPurchasable && !Investor.IsPurchased;
    }

    private void SetCellActivity()
    {
        // The GameObject is active only when the investor is unpurchased and CanBeShown is true.
        var val = !Investor.IsPurchased && this.CanBeShown == true;
        gameObject.SetActive(val);
    }
}
