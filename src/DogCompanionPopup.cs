using System.Collections;
using MelriLor.Core;
using MelriLor.Store;
using UnityEngine;

/// <summary>
/// The dog house popup that offers the dog companion for sale.
/// </summary>
public class DogCompanionPopup : SingletonInstance<DogCompanionPopup>
{
    public Popup Popup;

    private bool m_closed = true;

    /// <summary>
    /// Opens the popup and ends when it closes.
    /// </summary>
    public IEnumerator OpenModalPopup()
    {
        m_closed = false;
        Popup.OpenPopup();
        yield return new WaitUntil(() => m_closed);
    }

    public void Close()
    {
        m_closed = true;
        Popup.ClosePopup();
    }

    /// <summary>
    /// The buy button: the dog is bought through the store, and IAPStoreController grants it and
    /// closes this popup once the purchase succeeds.
    /// </summary>
    public void Buy()
    {
        StoreProduct product;
        if (Singleton<StoreManager>.Instance.Catalogue.TryGetProduct(DogCompanionManager.DogCompanionProductID, out product))
        {
            Singleton<StoreManager>.Instance.PurchaseProduct(product);
        }
    }
}
