/*
 * Base for a store purchasing backend that holds a product catalogue and exposes results as
 * events. Its operations are virtual and by default do nothing. A store subclass overrides them
 * and reports outcomes through the protected On* methods, which raise the matching event.
 * GetStoreIdentifiers turns the catalogue into the list of store product ids. Store reports Google
 * Play unless overridden, and the App Store promotion hooks do nothing or return false by default.
 */
using System;
using System.Collections.Generic;

namespace MelriLor.Store.IAP
{
	public class IAPManager
	{
		/// <summary>
		/// The store starts not ready and not restoring; only a subclass can change StoreReady.
		/// </summary>
		public IAPManager(ProductCatalogue products)
		{
			Catalogue 	= products;
			StoreReady 	= false;
			m_restoringPurchases = false;
		}

		public event Action ProductInformationRequestSucceeded;
		public event Action<string> ProductInformationRequestFailed;
	
		public event Action<Transaction> PurchaseSucceeded;
		public event Action<Transaction> PurchaseFinished;
		public event Action<string> PurchaseFailed;
	
		public event Action RestorePurchasesFinished;
		public event Action<string> RestorePurchasesFailed;

		public ProductCatalogue 	Catalogue { get; set; }

		public virtual bool			StoreReady 	{ get; protected set; }
		public virtual StoreType	Store 		{ get { return StoreType.GooglePlay; } }
		protected bool 				m_restoringPurchases;

		
		public virtual void Init()
		{
		}
		
		/// <summary>
		/// By default these do nothing, and PurchaseProduct returns true without buying anything,
		/// so a backend must override them to reach a real store.
		/// </summary>
		public virtual void 	RequestInfoForProducts() {}
		public virtual bool 	PurchaseProduct(StoreProduct product, Purchasing purchasing) { return true; }
		public virtual void 	RestorePurchases() {}
		public virtual void		FinishTransaction(Transaction transaction) {}

		/// <summary>
		/// Flattens each purchasing entry of each catalogue product into one list of ids, keeping
		/// duplicates. For example, products with two entries and one entry give three ids. A null
		/// Catalogue throws here.
		/// </summary>
		protected List<string> GetStoreIdentifiers()
		{
			List<string> identifiers	= new List<string>();
			
			foreach(StoreProduct p in Catalogue.Products)
			{
				identifiers.AddRange(p.ProductPurchasing.ConvertAll<string>(delegate(Purchasing x) { return x.ProductIdentifier; }));
			}
			
			return identifiers;
		}
		
		/// <summary>
		/// Each On* method raises its event only when it has subscribers, so subclasses can report
		/// results without checking for null.
		/// </summary>
		protected virtual void OnProductInformationRequestSucceeded()
		{
			if(ProductInformationRequestSucceeded != null)
			{
				ProductInformationRequestSucceeded();
			}
		}
		
		protected virtual void OnProductInformationRequestFailed(string error)
		{
			if(ProductInformationRequestFailed != null)
			{
				ProductInformationRequestFailed(error);
			}
		}
		protected virtual void OnPurchaseSucceeded(Transaction transaction)
		{
			if(PurchaseSucceeded != null)
			{
				PurchaseSucceeded(transaction);
			}
		}
		
		protected virtual void OnPurchaseFinished(Transaction transaction)
		{
			if(PurchaseFinished != null)
			{
				PurchaseFinished(transaction);
			}
		}
		
		protected virtual void OnPurchaseFailed(string error)
		{
			if(PurchaseFailed != null)
			{
				PurchaseFailed(error);
			}
		}
		
		protected virtual void OnRestorePurchasesFinished()
		{
			if(RestorePurchasesFinished != null)
			{
				RestorePurchasesFinished();
			}
		}
		
		protected virtual void OnRestorePurchasesFailed(string error)
		{
			if(RestorePurchasesFailed != null)
			{
				RestorePurchasesFailed(error);
			}
		}


        //=============================================================
        // IOS APP STORE SPECIFIC FUNCTIONS
        public virtual void FetchPromotedProductVisibility(string productId) {}
		/// <summary>
		/// App Store promotion hooks do nothing here. CanContinueAppStorePurchase and
		/// SupportsAppStorePromotion return false unless a subclass overrides them.
		/// </summary>
		public virtual void UpdatePromotedProductVisibility(PromotedProductVisibility productVisibility) {}
		
		public virtual void FetchPromotedProductOrder() {}
		public virtual void UpdatePromotedProductOrder(List<string> productIdList) {}

		public virtual void ContinueAppStorePurchase() {}
		public virtual bool CanContinueAppStorePurchase() { return false; }

		public virtual bool SupportsAppStorePromotion() { return false; }
	}
}
