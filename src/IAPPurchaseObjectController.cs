/*
 * Fills a store button from a StoreProduct and starts its purchase. SetData stores the product and
 * sets the description, the regular amount, the sale or regular amount on every title in
 * GetTitles, the localised price and the hot-deal badge. Each UI reference is null-checked, so any
 * of them can be left unassigned. OnPurchase relies on SetData having stored the product first.
 */
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Store;
using MelriLor.Store.StoreTypes;
using UnityEngine;
using UnityEngine.UI;
using UnityUtils;

public class IAPPurchaseObjectController : MonoBehaviour
{
    /// <summary>
    /// Formats with group separators and no decimals in the current culture, for example 12500 as
    /// "12,500" under en-US.
    /// </summary>
    private const string ButtonAmountFormat = "N0";

    public GameObject RegularContainer;

    public Text RegularTitle;

    public Text Price;

    public Image Image;

    public Text DescriptionText;

    public string DescriptionString;

    public GameObject SalesContainer;

    public Text SalesTitle;

    public Text[] GetTitles;

    public GameObject HotDealContainer;

    /// <summary>
    /// The base button always reports true; subclasses may override it.
    /// </summary>
    public virtual bool CanBePurchased
    {
        get
        {
            return true;
        }
    }

    protected StoreProduct StoreProduct { get; set; }

    public virtual void SetData(StoreProduct item, List<IAPStoreController.IAPImage> images)
    {
        StoreProduct = item;
        if (DescriptionString != null && DescriptionText != null)
            DescriptionText.SetText(DescriptionString);

        if (RegularTitle != null)
        {
            // RegularTitle shows the regular amount whether or not the product is on sale.
            int regularAmount = StoreProduct.GetRegularAmount();
            string text = regularAmount.ToString(ButtonAmountFormat);
            RegularTitle.SetText(text);
        }

        if (item.OnSale)
        {
            if (SalesContainer != null)
                SalesContainer.SetActive(true);
            // The sale amount is looked up using the product's own purchase identifier.
            int salesAmountForProductIdentifier = PremiumCurrencyStoreProduct.GetSalesAmountForProductIdentifier(StoreProduct, StoreProduct.PurchaseInformation.ProductIdentifier);
            string amountText = salesAmountForProductIdentifier.ToString(ButtonAmountFormat);
            foreach (Text title in GetTitles)
            {
                if (title != null)
                {                    
                    title.SetText(amountText);
                }
            }
        }
        else
        {
            if (SalesContainer != null)
                SalesContainer.SetActive(false);

            string amountText = StoreProduct.GetRegularAmount().ToString(ButtonAmountFormat);
            // As in the sale branch, null entries in GetTitles are skipped here.
            foreach (Text title in GetTitles)
            {
                if (title != null)
                    title.SetText(amountText);
            }
        }

        if (Price != null)
        {
            // When purchase or pricing information is missing, the price label is cleared instead
            // of left unchanged.
            if (StoreProduct.PurchaseInformation != null && StoreProduct.PurchaseInformation.Pricing != null)
            {
                Price.text = StoreProduct.PurchaseInformation.Pricing.GetLocalisedPrice();
            }
            else
            {
                Price.text = string.Empty;
            }
        } 

        if (HotDealContainer != null)
        HotDealContainer.SetActive(StoreProduct.IsHotDeal());
    }

    private Sprite GetImage(List<IAPStoreController.IAPImage> images, string key)
    {
        // Returns the first image whose Name equals key, or null when none match.
        IAPStoreController.IAPImage iAPImage = images.Find((IAPStoreController.IAPImage x) => x.Name == key);
        if (iAPImage != null)
        {
            return iAPImage.Image;
        }

        return null;
    }

    public virtual void OnPurchase()
    {
        // When offline, a message is shown and the store is never asked to purchase.
        if (NetworkState.CurrentState == NetworkState.Status.Offline)
        {
            MessagePopup.ShowOfflineMessage();
        }
        else
        {
            // A buttonless loading popup is shown before the purchase request is sent.
            MessagePopup.ShowMessageNoButtons("Misc_Loading", "Misc_Loading");
            Singleton<StoreManager>.Instance.PurchaseProduct(StoreProduct, null);
        }
    }

    public void OpenOfferwall()
    {
        // Forwards to the shop's IAP controller.
        ShopManager.Instance.iapController.OpenOfferwall();
    }
}
