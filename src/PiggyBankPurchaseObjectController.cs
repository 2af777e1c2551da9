/*
 * Shows the piggybank as a store item and starts its purchase. SetData fills the inherited labels
 * from the PiggybankManager singleton's current Gold, the product's price and its hot-deal flag,
 * then UpdateButton sets whether the buy button can be pressed. OnPurchase either opens the
 * PiggybankPopup modal through a coroutine or, with ShowPopup off, flags the manager and hands the
 * product straight to StoreManager.
 */
using MelriLor.Core;
using MelriLor.Store;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

#region PiggyBankPurchaseObjectController
public class PiggyBankPurchaseObjectController :IAPPurchaseObjectController
{ 
    public DCButton PurchaseButton;
    /// <summary>
    /// When true, OnPurchase opens the PiggybankPopup instead of buying; when false the store
    /// purchase starts at once.
    /// </summary>
    public bool ShowPopup = true;

    public override void SetData(StoreProduct item, List<IAPStoreController.IAPImage> images)
    {
        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;

        StoreProduct = item;

        //Find our description
        if (DescriptionString != null && DescriptionText != null)
        {
            DescriptionText.SetText(DescriptionString);
        }

        if (RegularTitle != null)
        {
            // The regular title is null-checked here; both branches below skip null titles too.
            RegularTitle.SetText(manager.Gold.ToString("N0"));
        }


        // Both branches write the same Gold text to every title, and only the visibility of
        // SalesContainer depends on the sale flag. N0 adds group separators and no decimals, e.g.
        // 1250 shows as 1,250 under a comma-grouping culture.
        if (item.OnSale)
        {
            if (SalesContainer != null)
                SalesContainer.SetActive(true);

            int amount = manager.Gold;
            string sales = amount.ToString("N0");
            foreach (Text t in GetTitles)
            {
                if (t != null)
                {
                    t.SetText(sales);
                }
            }
        }
        else
        {
            if (SalesContainer != null)
                SalesContainer.SetActive(false);

            string sales = manager.Gold.ToString("N0");
            foreach (Text t in GetTitles)
            {
                if (t != null)
                    t.SetText(sales);
            }
        }

        if (Price != null)
        {
            // Without purchase information or pricing the label is emptied, so it never keeps a
            // price set earlier.
            if(StoreProduct.PurchaseInformation!=null && StoreProduct.PurchaseInformation.Pricing!=null)
            {
                Price.text = StoreProduct.PurchaseInformation.Pricing.GetLocalisedPrice();
            }
            else
            {
                Price.text = string.Empty;
            }
        }

        if (HotDealContainer != null)
        {
            HotDealContainer.SetActive(item.IsHotDeal());
        }

        UpdateButton();
    }

    private void UpdateButton()
    {
        if (PurchaseButton != null)
        {
            // Gold equal to DefaultGoldAmount (100) counts as an empty bank, so the button stays
            // disabled until something has been added, even when the feature is enabled.
            bool interactable = SingletonInstance<PiggybankManager>.Instance.IsEnabled && SingletonInstance<PiggybankManager>.Instance.Gold!= PiggybankManager.DefaultGoldAmount;
            PurchaseButton.interactable = interactable;

        }
    }

    public override void OnPurchase()
    {
        //check connection
        if (NetworkState.CurrentState == NetworkState.Status.Offline)
        {
            MessagePopup.ShowOfflineMessage();
            return;
        }

        // With the popup on, an empty bank (Gold at 100) makes the click do nothing at all.
        if (ShowPopup)
        {
            PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;
            if (manager.Gold != PiggybankManager.DefaultGoldAmount)
            {
                StartCoroutine(ShowPiggybankPopup());
            }
        }
        else
        {
            MessagePopup.ShowMessageNoButtons("Misc_Loading", "Misc_Loading");
            SingletonInstance<PiggybankManager>.Instance.PurchasedFromNormalStore = true; //so I don't add the gold yet since I want it to go in the piggybank
            // No completion callback is passed; the outcome is left to StoreManager and to the
            // flag set above.
            StoreManager.Instance.PurchaseProduct(StoreProduct, null);
            
        }



    }

    IEnumerator ShowPiggybankPopup()
    {
        yield return SingletonInstance<PiggybankPopup>.Instance.OpenModalPopup();
    }
}
#endregion
