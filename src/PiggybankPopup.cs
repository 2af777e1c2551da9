/*
 * Runs the modal piggybank popup as a coroutine that callers can yield on. OpenModalPopup
 * subscribes to store updates, fills the price and gold labels from PiggybankManager, opens the
 * popup and waits until Close sets m_closed; it then closes the popup and unsubscribes.
 */
using MelriLor.Core;
using MelriLor.Store;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#region PiggybankPopup
public class PiggybankPopup : SingletonInstance<PiggybankPopup>
{
    public Popup Popup;
    public Text Price;
    public Text Reward;
    public Text BuyGoldAmount;
    public DCButton BuyButton;

    private bool m_validPurchase = false;
    private StoreProduct m_product = null;

    protected override void Awake()
    {
        base.Awake();
    }

    /// <summary>
    /// Resetting m_closed first makes the WaitUntil below block until Close is called.
    /// </summary>
    public IEnumerator OpenModalPopup()
    {
        Debug.Log("OpenModalPopup");

        m_closed = false;
        //Subscribe
        OnPopupOpened();
        PiggybankManager manager = SingletonInstance<PiggybankManager>.Instance;

        Reward.text = manager.Gold.ToString("N0");

        BuyGoldAmount.text = "+" + manager.Gold.ToString("N0") + "!";

        BuyButton.interactable = manager.IsEnabled;
        // The call-to-action look turns on at CTAGoldLimit, e.g. 250 gold against the default
        // limit of 200.
        BuyButton.CallToActionEnabled = manager.Gold >= manager.CTAGoldLimit;

        Popup.OpenPopup();
        // Clears any get_gold trigger still set on the animator so it does not fire as the popup
        // opens.
        Popup.GetComponent<Animator>().ResetTrigger("get_gold");
        yield return new WaitUntil(IsClosedValue);
        Popup.ClosePopup();
        OnPopupClosed();
        yield break;
    }

    private void OnPopupOpened()
    {
        Debug.Log("OnPopupOpened");

        //Get the priceing

        StoreManager.StoreUpdated += OnStoreUpdated;
        // Called once directly so the price shows at once; later store updates reach it through
        // the subscription, which OnPopupClosed removes.
        OnStoreUpdated();

        StoreManager.Instance.RestorePurchases();
    }

    private void OnPopupClosed()
    {
        Debug.Log("OnPopupClosed");

        StoreManager.StoreUpdated -= OnStoreUpdated;
    }

    public static event Action<Transaction> current;

    private void OnStoreUpdated()
    {
        Debug.Log("OnStoreUpdated");
        // Clearing first means a missing product, or one without pricing, leaves an empty price
        // label.
        m_validPurchase = false;
        Price.text = string.Empty;


        StoreProduct product;
        if (Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(PiggybankManager.PiggybankProductID, out product))
        {
            m_product = product;
            if (m_product.DefaultPurchaseInformation != null && m_product.DefaultPurchaseInformation.Pricing != null)
            {
                Price.text = m_product.DefaultPurchaseInformation.Pricing.GetLocalisedPrice();
                m_validPurchase = true;
            }
        }
    }


    /// <summary>
    /// Starts true so IsClosedValue reports closed until a popup is opened.
    /// </summary>
    private bool m_closed = true;
    public void Close()
    {
        Debug.Log("Close " + gameObject.name);
        ClickerGameController.Instance._clickerUIController.UnblockInput();
        m_closed = true;
        Popup.ClosePopup();
    }

    public void Buy()
    {
        AdUtils.loadRewardVideoAdPayment();
    }

   
    private bool IsClosedValue()
    {
        return m_closed;
    }
    public void Start()
    {
        // Sets the price label to a fixed text at startup; OnStoreUpdated overwrites it whenever
        // the popup opens.
        this.Price.GetComponent<Text>().text = "观看视频广告";
    }
}
#endregion
