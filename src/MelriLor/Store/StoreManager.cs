/*
 * Central store hub that wraps a platform purchase manager and a product catalogue, passing their
 * callbacks on to the rest of the game as static events. Start creates the Android manager, wires
 * up its events and starts the catalogue. When the catalogue updates, or fails during the first
 * load, the active sales are reapplied and a coroutine waits for the store to be ready before
 * requesting product information. Products that have purchase information are bought through the
 * platform manager; all others are granted at once through the success path. Sales are kept by
 * name, applied to catalogue products by priority, and expired by a coroutine that checks once a
 * minute while any sale is active.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using MelriLor.Core;
using MelriLor.Store.IAP;

namespace MelriLor.Store
{
	public class StoreManager : Singleton<StoreManager>
	{
		#region Events

		/// <summary>
		/// Raised after the platform manager reports that product information was received.
		/// </summary>
		public static event Action StoreUpdated;

		public static event Action<Transaction> PurchaseSucceeded;
		public static event Action<Transaction> PurchaseFinished;
		public static event Action<string> PurchaseFailed;

		/// <summary>
		/// Raised for each catalogue product touched by a sale change. The bool is true when
		/// EnableSale attaches the sale. It is false from DisableSale, which raises it for every
		/// found product of that sale, even one whose current sale is a different sale.
		/// </summary>
		public static event Action<StoreProduct, bool> ProductSaleUpdated;

		public static event Action<string> RestorePurchasesFailed;
		public static event Action RestorePurchasesFinished;

        public static event Action<PromotedProductVisibility> UpdatePromotedProductVisibilitySuccess;
        public static event Action UpdatePromotedProductVisibilityFail;
        public static event Action<PromotedProductVisibility> FetchPromotedProductVisibilitySuccess;
        public static event Action FetchPromotedProductVisibilityFail;

        public static event Action UpdatePromotedProductsOrderSuccess;
        public static event Action UpdatePromotedProductsOrderFail;
        public static event Action FetchPromotedProductsOrderSuccess;
        public static event Action FetchPromotedProductsOrderFail;

        public static event Action<string, int> AppStorePaymentInfoReceieved;

        public static event Action<SaleInformation> SaleEnabled;
        public static event Action<SaleInformation> SaleDisabled;

		#endregion



		#region Public Fields

		/// <summary>
		/// Passed, together with the catalogue, to the Android purchase manager in Start.
		/// </summary>
		public string AndroidStoreKey = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

		#endregion



		#region Private Fields

		/// <summary>
		/// Active sales keyed by sale name, so enabling a sale whose name already exists replaces
		/// the entry; the UpdateSales coroutine keeps running while this is non-empty.
		/// </summary>
		private Dictionary<string, SaleInformation> m_activeSales = new Dictionary<string, SaleInformation>();

		#endregion



		#region Public Properties

		/// <summary>
		/// Cleared when an order fetch or update is requested, and replaced with a copy of the
		/// returned order on success.
		/// </summary>
		public List<string> PromotedProductOrder {
            get;
            private set;
        }

        public List<PromotedProductVisibility> PromotedProductVisibilityList {
            get;
            private set;
        }

        /// <summary>
        /// Linear search by product id. An unknown id yields a new entry marked
        /// PRODUCT_UNKNOWN_VISIBILITY rather than null. Calling it before Start has created the
        /// list throws.
        /// </summary>
        public PromotedProductVisibility GetPromotedProductVisibility(string productId) {
            for (var i = 0; i < PromotedProductVisibilityList.Count; i++) {
                if (PromotedProductVisibilityList[i].ProductId == productId) {
                    return PromotedProductVisibilityList[i];
                }
            }

            return new PromotedProductVisibility(productId, PromotedProductVisibility.PRODUCT_UNKNOWN_VISIBILITY);
        }

		/// <summary>
		/// Fixed to GooglePlay, matching the Android manager created in Start.
		/// </summary>
		public static StoreType Store {
			get { return StoreType.GooglePlay; }
		}

		/// <summary>
		/// Forwards to the platform manager, so reading it before Start throws.
		/// </summary>
		public bool StoreReady {
			get { return m_iapManager.StoreReady; }
		}

		#endregion

		/// <summary>
		/// The lists and the platform store are created here, and the catalogue is started, so the
		/// promoted-product members, StoreReady and purchases must not be used before Start has run.
		/// </summary>
		public void Start() {
			PromotedProductOrder = new List<string>();
            PromotedProductVisibilityList = new List<PromotedProductVisibility>();

            // Set so that a catalogue failure during the first load still runs OnCatalogueUpdated
            // once; that method clears it at its end.
            m_waitingOnCatalogue = true;

            // An Android build: purchases go through Google Play.
            m_iapManager = new IAP.IAPManager_AndroidNative(Catalogue, AndroidStoreKey);
            // Handlers are attached before Init, so any callback raised while the manager
            // initialises reaches them.
            m_iapManager.ProductInformationRequestSucceeded += OnProductInfoReceived;
            m_iapManager.ProductInformationRequestFailed += OnProductInfoRequestFailed;
            m_iapManager.PurchaseSucceeded += OnPurchaseSucceeded;
            m_iapManager.PurchaseFinished += OnPurchaseFinished;
            m_iapManager.PurchaseFailed += OnPurchaseFailed;
            m_iapManager.RestorePurchasesFinished += OnRestorePurchasesFinished;
            m_iapManager.RestorePurchasesFailed += OnRestorePurchasesFailed;
            m_iapManager.Init();

            // The catalogue is subscribed and started only after the manager exists, because
            // OnCatalogueUpdated starts a coroutine that reads m_iapManager.StoreReady.
            Catalogue.CatalogueUpdated += OnCatalogueUpdated;
            Catalogue.CatalogueUpdateFailed += OnCatalogueUpdateFailed;
            Catalogue.Start();
		}

		#region Public Methods

		/// <summary>
		/// Returns false for a null or disabled product. Otherwise it returns the platform
		/// manager's answer, or true when the product is granted directly. Example: a product with
		/// no PurchaseInformation goes straight into OnPurchaseSucceeded, so its OnPurchased runs
		/// and PurchaseSucceeded is raised before this method returns.
		/// </summary>
		public bool PurchaseProduct(StoreProduct product, Purchasing purchasing = null) {
			if (product == null) {
				return false;
			}

			if (!product.Enabled) {
				return false;
			}

			if (product.PurchaseInformation != null) {
				//Re-direct purchase to the native store to see if we can buy it
				Debug.Log("PurchaseProduct " + this.gameObject.name);
				return m_iapManager.PurchaseProduct(product, purchasing);
			} else {
				Debug.Log("OnPurchaseSucceeded ");
				// No real purchase information, just give player the product automatically
				OnPurchaseSucceeded(new Transaction.Builder().SetProduct(product).Build());
				return true;
			}
		}

		public void RestorePurchases() {
			
		}

		/// <summary>
		/// Hands the transaction back to the platform manager after the game has handled it.
		/// </summary>
		public void FinishTransaction(Transaction transaction) {
			Log.Debug("StoreManager: Transaction Finished - " + transaction.Product);
			m_iapManager.FinishTransaction(transaction);
		}

		#endregion



		#region Private Methods
		
		private void OnProductInfoReceived() {
			if (StoreUpdated != null) {
				StoreUpdated();
			}
		}

		private void OnProductInfoRequestFailed(string error) {
			Log.Error("StoreManager: OnProductInfoRequestFailed() error: " + error);
		}

		/// <summary>
		/// The product's own OnPurchased runs before any PurchaseSucceeded listener is called.
		/// </summary>
		private void OnPurchaseSucceeded(Transaction transaction) {
			Log.Debug("StoreManager: Purchase Succeeded - " + transaction.Product);
			transaction.Product.OnPurchased (transaction);
			
			if (PurchaseSucceeded != null) {
				PurchaseSucceeded(transaction);
			}
		}

		/// <summary>
		/// Public relay that only logs and raises PurchaseFinished.
		/// </summary>
		public void OnPurchaseFinished(Transaction transaction) {
			Log.Debug("StoreManager: Purchase Finished - " + transaction.Product);
			if (PurchaseFinished != null) {
				PurchaseFinished(transaction);
			}
		}

		private void OnPurchaseFailed(string error) {
			Log.Debug("StoreManager: Purchase failed - " + error);

			if (PurchaseFailed != null) {
				PurchaseFailed(error);
			}
		}

		public void OnRestorePurchasesFailed(string error) {
			Log.Debug("StoreManager: Restore Purchase failed - " + error);

			if (RestorePurchasesFailed != null) {
				RestorePurchasesFailed(error);
			}
		}

		private void OnRestorePurchasesFinished() {
			Log.Debug("StoreManager: Restore purchases finished");

			if (RestorePurchasesFinished != null) {
				RestorePurchasesFinished();
			}
		}
		
		/// <summary>
		/// Passes forceUpdate through to the catalogue; the result arrives through
		/// OnCatalogueUpdated or OnCatalogueUpdateFailed.
		/// </summary>
		public void UpdateCatalogue(bool forceUpdate = false) {
			Log.Debug("RemoteConfigLoading | UpdateCatalogue");
			Catalogue.UpdateCatalogue(forceUpdate);
		}
		
		/// <summary>
		/// A failure counts as an update only while the first load is pending, so product
		/// information is still requested using the catalogue already held. Later failures are
		/// ignored.
		/// </summary>
		private void OnCatalogueUpdateFailed() {
			if(m_waitingOnCatalogue)
			{
				OnCatalogueUpdated();
			}
		}
		
		/// <summary>
		/// Re-enables every active sale against the refreshed catalogue, then requests product
		/// information once the store is ready. It iterates over a copy because EnableSale writes
		/// into m_activeSales.
		/// </summary>
		private void OnCatalogueUpdated() {


			List<SaleInformation> saleList = new List<SaleInformation>(m_activeSales.Values);
			
			foreach(SaleInformation sale in saleList) {
				EnableSale(sale);
			}
			
			StartCoroutine(RequestInfoForProducts());

            m_waitingOnCatalogue = false;

		}
		
		/// <summary>
		/// Polls StoreReady once per fixed update and requests product information as soon as it is
		/// true; there is no timeout.
		/// </summary>
		protected System.Collections.IEnumerator RequestInfoForProducts()
		{
			WaitForFixedUpdate wait = new WaitForFixedUpdate();
			
			while(!m_iapManager.StoreReady)
			{
				yield return wait;
			}
			
			m_iapManager.RequestInfoForProducts();			
		}
		#endregion
		
		#region Sales
		
		public ProductCatalogue Catalogue;
		private IAP.IAPManager m_iapManager;
		private Coroutine m_saleUpdater;
        private bool m_waitingOnCatalogue;
        
        
        /// <summary>
        /// Every 60 seconds, disables the sales whose Expires is earlier than the current UTC time.
        /// Expired sales are gathered into a separate list first, because DisableSale removes
        /// entries from m_activeSales, and the dictionary cannot change while it is being
        /// enumerated. Example: a sale that expires 30 seconds after a check is removed at the next
        /// check, up to a minute late.
        /// </summary>
        private System.Collections.IEnumerator UpdateSales()
		{
			while(m_activeSales.Count > 0)
			{
				List<SaleInformation> remove = new List<SaleInformation>();
				DateTime now = DateTime.UtcNow;
				
				foreach(KeyValuePair<string, SaleInformation> pair in m_activeSales) 
				{
					if(now > pair.Value.Expires)
					{
						remove.Add(pair.Value);
					}
				}
				
				foreach(SaleInformation inf in remove)
				{
					DisableSale(inf);
				}
				
				yield return new WaitForSeconds(60.0f);
			}
		}
		

        /// <summary>
        /// Detaches the sale from each of its products that still carries it, then removes the sale
        /// by name. If no sale remains, the expiry coroutine is stopped. Otherwise every remaining
        /// sale is re-enabled, so products freed by this sale take the highest-priority remaining
        /// sale that lists them.
        /// </summary>
        public void DisableSale(SaleInformation sale) {
			
			foreach(string product in sale.ProductsIdentifiers) {
				
				StoreProduct storeProduct = Catalogue[product];
				
				if(storeProduct == null) {
					continue;
				}
				
				// Only a product whose current sale is this exact object is cleared; a product
				// held by another sale keeps it.
				if(storeProduct.Sale == sale) {
					storeProduct.Sale = null;
				}
				
                if(ProductSaleUpdated != null) {
                    ProductSaleUpdated(storeProduct, false);
                }
			}
			
			m_activeSales.Remove (sale.Name);
			
			if(SaleDisabled != null) {
				SaleDisabled(sale);
			}
			
			if(m_activeSales.Count == 0) {
				if(m_saleUpdater != null) {
					StopCoroutine(m_saleUpdater);
					m_saleUpdater = null;
				}
			} else {
				List<SaleInformation> saleList = new List<SaleInformation>(m_activeSales.Values);
				
				foreach(SaleInformation invSale in saleList) {
					EnableSale(invSale);
				}
			}
		}
		
		/// <summary>
		/// Attaches the sale to each catalogue product unless the product already holds a sale of
		/// equal or higher priority. It then records the sale by name and starts the expiry
		/// coroutine if it is not running. Example: a product holding a priority 5 sale keeps it
		/// when a priority 5 or priority 3 sale is enabled, but switches to a priority 7 sale.
		/// Enabling an already active sale again raises SaleEnabled again and leaves the products
		/// that carry it unchanged.
		/// </summary>
		public void EnableSale(SaleInformation sale) {
			Log.Debug("StoreManager: Enabling Sale - {0}", sale.Name);
			
			foreach(string product in sale.ProductsIdentifiers) {
				
				StoreProduct storeProduct = Catalogue[product];
				
				if(storeProduct == null) {
					continue;
				}
				
				if(storeProduct.Sale != null && storeProduct.Sale.Priority >= sale.Priority) {
					continue;
				}
				
				storeProduct.Sale = sale;
				
				if(ProductSaleUpdated != null) {
					ProductSaleUpdated(storeProduct, true);
				}
			}
			
			// Stored even when no product took the sale, so it can still apply after a later
			// catalogue update.
			m_activeSales[sale.Name] = sale;
			
			if(SaleEnabled != null) {
				SaleEnabled(sale);
			}
			
			// Ensures only one expiry coroutine runs at a time.
			if(m_saleUpdater == null)
			{
				m_saleUpdater = StartCoroutine(UpdateSales());
			}
		}
		
		/// <summary>
		/// Live view of the active sales that changes as sales are enabled or disabled, so copy it
		/// before enabling or disabling sales while iterating.
		/// </summary>
		public Dictionary<string, SaleInformation>.ValueCollection ActiveSales {
			get { return m_activeSales.Values; }
		}
		#endregion
		
		#region Promoted products
        public void FetchProductVisibility(string productId) {
            m_iapManager.FetchPromotedProductVisibility(productId);
        }
         
        /// <summary>
        /// The cached order is emptied at once and is refilled only by a success callback.
        /// </summary>
        public void FetchPromotedProductsOrder() {
            PromotedProductOrder.Clear();
            m_iapManager.FetchPromotedProductOrder();
        }

        public void UpdatePromotedProductVisibility(PromotedProductVisibility visib) {
            m_iapManager.UpdatePromotedProductVisibility(visib);
        }

        public void UpdatePromotedProductsOrder(List<string> productIds) {
            PromotedProductOrder.Clear();
            m_iapManager.UpdatePromotedProductOrder(productIds);
        }

        private void OnUpdatePromotedProductVisibilitySuccess(PromotedProductVisibility visib) {
            if (UpdatePromotedProductVisibilitySuccess != null)
                UpdatePromotedProductVisibilitySuccess(visib);
        }

        private void OnUpdatePromotedProductVisibilityFail() {
            if (UpdatePromotedProductVisibilityFail != null)
                UpdatePromotedProductVisibilityFail();
        }

        private void OnFetchPromotedProductVisibilitySuccess(PromotedProductVisibility visib) {
            if (FetchPromotedProductVisibilitySuccess != null)
                FetchPromotedProductVisibilitySuccess(visib);
        }

        private void OnFetchPromotedProductVisibilityFail() {
            if (FetchPromotedProductVisibilityFail != null)
                FetchPromotedProductVisibilityFail();
        }

        private void OnUpdatePromotedProductOrderSuccess(IList<string> order) {
            PromotedProductOrder = new List<string>(order);

            if (UpdatePromotedProductsOrderSuccess != null)
                UpdatePromotedProductsOrderSuccess();
        }

        private void OnUpdatePromotedProductOrderFail() {
            if (UpdatePromotedProductsOrderFail != null)
                UpdatePromotedProductsOrderFail();
        }

        private void OnFetchPromotedProductOrderSuccess(IList<string> order) {
            PromotedProductOrder = new List<string>(order);

            if (FetchPromotedProductsOrderSuccess != null)
                FetchPromotedProductsOrderSuccess();
        }

        private void OnFetchPromotedProductOrderFail() {
            if (FetchPromotedProductsOrderFail != null)
                FetchPromotedProductsOrderFail();
        }

        private void OnAppStorePaymentInfoReceieved(string productId, int state) {
            if(AppStorePaymentInfoReceieved != null) {
                AppStorePaymentInfoReceieved(productId, state);
            }
        }

        public bool SupportsAppStorePromotion(){
            return false;
        }

        /// <summary>
        /// This and ContinueAppStorePurchase forward to the platform manager unchanged.
        /// </summary>
        public bool CanContinueAppStorePurchase() {
            return m_iapManager.CanContinueAppStorePurchase ();
        }

        public void ContinueAppStorePurchase() {
            m_iapManager.ContinueAppStorePurchase();
        }
		#endregion
	}
}
