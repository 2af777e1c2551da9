/*
 * Drives the "ready" highlight on a DCToggle HUD button by deciding, for one of four categories,
 * whether the player has something worth acting on. Update adds up frame time and calls Refresh
 * about every half second. Buying an upgrade adds a whole wait period to the timer, so the next
 * Update refreshes at once. A sale starting or ending refreshes gold-boost buttons straight away
 * and passes the sale info to a parent ShopButtonBanner if there is one. Refresh picks a check for
 * the ReadyType and writes the result back to the toggle's ReadyEnabled.
 */
using UnityEngine;
using MelriLor.Store;
using System.Collections.Generic;

[RequireComponent(typeof(DCToggle))]
public class HUDButtonReadyState : MonoBehaviour
{
    public enum ReadyTypes
    {
        AdBoost,
        RoomUpgrades,
        Mutants,
        GoldBoosts
    }

    /// <summary>
    /// Seconds between periodic refreshes, and also the amount added after a purchase to force an
    /// early refresh.
    /// </summary>
    private const float WaitTime = 0.5f;
    public ReadyTypes ReadyType;

    private DCToggle m_button;

    /// <summary>
    /// Seconds since the last refresh; set back to zero on each periodic refresh.
    /// </summary>
    private float m_timer;

    private void Awake()
    {
        // Sale events are hooked in Awake and removed in OnDestroy, so they are received for the
        // object's whole life, even while it is disabled.
        StoreManager.SaleEnabled += OnSaleStatusChanged;
        StoreManager.SaleDisabled += OnSaleStatusChanged;
    }

    private void OnDestroy()
    {
        StoreManager.SaleEnabled -= OnSaleStatusChanged;
        StoreManager.SaleDisabled -= OnSaleStatusChanged;
    }

    private void Start()
    {
        m_button = GetComponent<DCToggle>();

        UpgradesManager.Instance.OnUpgradePurchased += OnUpgradePurchased;
    }

    private void OnUpgradePurchased(IListItem upgrade)
    {
        // Adding a whole wait period brings m_timer to at least 0.5, so the next Update passes the
        // threshold and refreshes at once instead of waiting out the interval.
        m_timer += WaitTime;
    }

    private void OnSaleStatusChanged(SaleInformation info)
    {
        // Only gold-boost buttons depend on sales, because active sales count as ready for that
        // type.
        if (ReadyType == ReadyTypes.GoldBoosts)
        {
            Refresh();

            ShopButtonBanner shopButtonBanner = GetComponentInParent<ShopButtonBanner>();
            if (shopButtonBanner != null)
            {
                shopButtonBanner.Refresh(info);
            }
        }
    }

    private void Update()
    {
        m_timer += Time.deltaTime;
        if (m_timer < WaitTime)
        {
            return;
        }

        m_timer = 0f;

        Refresh();
    }

    private void Refresh()
    {
        // Starts from the toggle's current value, so a ReadyType outside the four cases leaves the
        // button as it is.
        bool readyEnabled = m_button.ReadyEnabled;

        switch (ReadyType)
        {
            case ReadyTypes.AdBoost:
                // check if adboost is available to you
                readyEnabled =
                    AdBoostManager.Instance.CurrentMultiplier == 1 &&
                    SingletonInstance<AdvertisingManager>.Instance.VideoAvailable;
                break;
            case ReadyTypes.RoomUpgrades:
                // check if you can afford any room upgrades
                readyEnabled = IsAnyPurchasable(UpgradesManager.Instance.listController.ListItems, ClickerGameController.Instance.CurrentCashTotal);
                break;
            case ReadyTypes.Mutants:
                // check if you can afford any mutant items
                InvestorManager investorManager = InvestorManager.Instance;

                // Ready if a restart would gain at least one investor and at least a quarter of
                // the current total; e.g. with 40 current investors, gaining 10 qualifies and
                // gaining 9 does not.
                readyEnabled = investorManager.InvestorsGainedOnRestart >= 1
                               && investorManager.InvestorsGainedOnRestart >= investorManager.CurrentInvestorTotal / 4;
                // Otherwise ready if any investor item can be bought with the current investor
                // total.
                readyEnabled |= IsAnyInvestorPurchasable(investorManager.listController.Items, investorManager.CurrentInvestorTotal);
                break;
            case ReadyTypes.GoldBoosts:
                // check if you can afford any gold boosts
                readyEnabled = IsAnyPurchasable(ShopManager.Instance.listController.Items, ClickerGameController.Instance.CurrentGoldTotal);
                // Any active store sale lights the gold-boost button even when nothing can be
                // afforded.
                readyEnabled |= (StoreManager.Instance.ActiveSales.Count > 0);
                break;
        }

        m_button.ReadyEnabled = readyEnabled;
    }

    /// <summary>
    /// Returns true at the first item not yet purchased whose price is at most the given currency;
    /// a null or empty list gives false.
    /// </summary>
    private bool IsAnyPurchasable(List<DCListItem> items, double currency)
    {
        if (items == null || items.Count == 0)
        {
            return false;
        }

        foreach (DCListItem item in items)
        {
            if (!item.IsPurchased && item.Price <= currency)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsAnyPurchasable(List<IListItem> items, double currency)
    {
        if (items == null || items.Count == 0)
        {
            return false;
        }

        foreach (IListItem item in items)
        {
            // Boost shop items recompute their cost first, so the comparison below uses the
            // current price.
            BoostShopItem shopItem = item as BoostShopItem;
            if (shopItem != null)
            {
                shopItem.RefreshCost();
            }

            if (!item.IsPurchased && item.Price <= currency)
            {
                return true;
            }
        }

        return false;
    }

    private bool IsAnyInvestorPurchasable(List<IListItem> items, double currency)
    {
        if (items == null || items.Count == 0)
        {
            return false;
        }

        foreach (IListItem item in items)
        {
            // Each item in this list must be a DCInvestorObjectController, since the cast throws
            // on any other type.
            DCInvestorObjectController dcInvestor = (DCInvestorObjectController)item;
            // Both the locked price and the price must be within the investor total.
            if (!dcInvestor.IsPurchased && dcInvestor.LockedPrice <= currency && dcInvestor.Price <= currency)
            {
                return true;
            }
        }

        return false;
    }
}
