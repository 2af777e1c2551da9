/*
 * Google Play implementation of the store manager. The constructor creates the Java store object
 * and a persistent message GameObject and subscribes to every AndroidStoreInterface event; Init
 * then starts the Java side and attaches the interface component. Billing-support callbacks set
 * two flags that gate product queries, purchases and restores. Product info arriving triggers an
 * automatic restore, and each returned or restored purchase is checked for state and optionally
 * verified before being reported; consumables are consumed in Java before their transaction is
 * reported finished.
 */
using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.Store.IAP
{
	public class IAPManager_AndroidNative : IAPManager
	{
		// Store java object
		private const string AndroidStoreMessageObjectName = "AndroidStoreMessageObject";
		/// <summary>
		/// Shared across instances: once set, later constructors return early, so only the first
		/// instance creates the Java object and subscribes to the events.
		/// </summary>
		static GameObject s_storeInterfaceGameObject = null;

		private AndroidJavaObject m_storeObject = null;
		private string storeKey = null;

		private bool m_iapBillingSupported = false;
		private bool m_subsBillingSupported = false;

		public IAPManager_AndroidNative( ProductCatalogue products, string androidStoreKey ) : base( products )
		{
			// Do nothing if we already exist
			if( s_storeInterfaceGameObject != null )
			{
				return;
			}
			storeKey = androidStoreKey;
			m_storeObject = new AndroidJavaObject( "com.melrilor.AndroidStore" );
			s_storeInterfaceGameObject = new GameObject( AndroidStoreMessageObjectName );
			// Kept across scene loads so the object that will carry the interface component is not
			// destroyed with a scene.
			Object.DontDestroyOnLoad( s_storeInterfaceGameObject );

			// Register observers
			AndroidStoreInterface.iapSupportedEvent += OnBillingSupported;
			AndroidStoreInterface.iapNotSupportedEvent += OnBillingNotSupported;
			AndroidStoreInterface.subsSupportedEvent += OnSubsBillingSupported;
			AndroidStoreInterface.subsNotSupportedEvent += OnSubsBillingNotSupported;

			AndroidStoreInterface.purchaseIapSuccess += OnPurchaseSucceeded;
			AndroidStoreInterface.purchaseIapFailed += OnPurchaseFailed;

			AndroidStoreInterface.consumeSuccess += OnConsumePurchaseSucceeded;
			AndroidStoreInterface.consumeFailed += OnConsumePurchaseFailed;

			// Info results
			AndroidStoreInterface.queryIapSuccess += OnProductInfoReceived;
			AndroidStoreInterface.queryIapFail += OnProductInfoRequestFailed;

			AndroidStoreInterface.queryPurchaseSuccess += OnIapPurchaseInfoReceived;
			AndroidStoreInterface.queryPurchaseFailed += OnIapPurchaseInfoFailed;
		}

		public override bool StoreReady
		{
			// True when either in-app or subscription billing was reported supported; both flags
			// start false, so the store is not ready until a supported callback arrives.
			get { return m_iapBillingSupported || m_subsBillingSupported; }
		}

		public override StoreType Store
		{
			get { return StoreType.GooglePlay; }
		}

		public override void Init()
		{
			bool isVrDevice = false;
			isVrDevice = false;
			// Passes the GameObject name to the Java side; the component is attached right after
			// and given the store object, which it needs before any callback can read data.
			m_storeObject.Call( "Init", isVrDevice, AndroidStoreMessageObjectName );
			AndroidStoreInterface storeInterface = s_storeInterfaceGameObject.AddComponent<AndroidStoreInterface>();
			storeInterface.SetStoreObject( m_storeObject );
		}

		public override void RequestInfoForProducts()
		{
			if( StoreReady )
			{
				List<string> productIds = new List<string>();
				List<string> subs = new List<string>();
				// Every purchasing identifier of a product goes into one of two arrays chosen by
				// its Subscription flag; e.g. a subscription with two identifiers adds both to
				// subs.
				foreach( StoreProduct product in Catalogue.Products )
				{
					if( product.Subscription )
					{
						subs.AddRange( product.ProductPurchasing.ConvertAll<string>( x => x.ProductIdentifier ) );
					}
					else
					{
						productIds.AddRange( product.ProductPurchasing.ConvertAll<string>( x => x.ProductIdentifier ) );
					}
				}
				m_storeObject.Call( "RequestProductInfo", productIds.ToArray(), subs.ToArray() );
			}
			else
			{
				OnProductInformationRequestFailed( "Store is currently unavailable." );
			}
		}

		public override bool PurchaseProduct( StoreProduct product, Purchasing purchasing = null )
		{
			// Requires the billing type matching the product; e.g. with only subscriptions
			// supported, a non-subscription purchase takes the failure branch.
			if( ( m_iapBillingSupported && !product.Subscription ) || ( m_subsBillingSupported && product.Subscription ) )
			{
				if( purchasing == null )
				{
					// Without a specific purchasing option, the product's default identifier is
					// bought.
					m_storeObject.Call( "Purchase", product.PurchaseInformation.ProductIdentifier, product.Subscription );
				}
				else
				{
					m_storeObject.Call( "Purchase", purchasing.ProductIdentifier,  product.Subscription );
				}
			}
			else
			{
				OnPurchaseFailed( "Store is currently unavailable." );
			}
			// Returns StoreReady rather than whether a purchase was requested, so the failed
			// non-subscription case above still returns true.
			return StoreReady;
		}

		/// <summary>
		/// Stays true until a restore is requested while the store is ready; while true, each
		/// product-info success starts a restore.
		/// </summary>
		bool m_shouldRestorePurchases = true;
		public override void RestorePurchases()
		{
			if( StoreReady )
			{
				// Marks restoring until the query result arrives in OnIapPurchaseInfoReceived.
				m_restoringPurchases = true;
				m_shouldRestorePurchases = false;
				m_storeObject.Call( "QueryPurchases" );
			}
			else
			{
				OnRestorePurchasesFailed( "Store is currently unavailable." );
			}
		}

		public override void FinishTransaction( Transaction transaction )
		{
			// Consume consumables
			AndroidTransaction androidTransaction = transaction as AndroidTransaction;
			if( androidTransaction != null )
			{
				// Consumables are consumed in Java first, and the finish is reported later from
				// OnConsumePurchaseSucceeded; a consumable whose product has no
				// PurchaseInformation is neither consumed nor finished here.
				if( androidTransaction.Product.Consumable )
				{
					if( androidTransaction.Product.PurchaseInformation != null )
					{
						m_storeObject.Call( "Consume", androidTransaction.PurchaseToken, transaction.ProductIdentifier, transaction.TransactionId );
					}
				}
				else
				{
					OnPurchaseFinished( transaction );
				}
			}
			else
			{
				// Transactions that are not AndroidTransaction, such as those built by the
				// interface's consume callback, finish immediately.
				OnPurchaseFinished( transaction );
			}
		}

		#region Failure Handling

		private void OnBillingSupported()
		{
			m_iapBillingSupported = true;
		}

		private void OnBillingNotSupported()
		{
			m_iapBillingSupported = false;
		}

		private void OnSubsBillingSupported()
		{
			m_subsBillingSupported = true;
		}

		private void OnSubsBillingNotSupported()
		{
			m_subsBillingSupported = false;
		}

		#endregion

		#region Information Request Handling

		private void OnProductInfoReceived( IList<AndroidSkuInfo> skus )
		{
			foreach( AndroidSkuInfo info in skus )
			{
				// Several catalogue identifiers can share one product id, so each match receives
				// the same pricing info.
				var purchases = Catalogue.StoreIdentifiers.FindAll( s => s.ProductIdentifier == info.ProductId );
				foreach( var purchase in purchases )
				{
					purchase.Pricing = info;
				}
			}
			// Success is reported before the automatic restore, which runs only while
			// m_shouldRestorePurchases is still set.
			OnProductInformationRequestSucceeded();

			// Automatically restore
			if( m_shouldRestorePurchases )
			{
				RestorePurchases();
			}
		}

		private void OnIapPurchaseInfoReceived( IList<AndroidPurchase> purchases )
		{
			foreach( AndroidPurchase purchase in purchases )
			{
				// Check if its valid
				StoreProduct product = Catalogue.GetProductFromPurchaseProductIdentifier( purchase.ProductId );
				if( product != null )
				{
					OnPurchaseSucceeded( purchase );
				}
			}

			// Trigger watchers
			m_restoringPurchases = false;
			// The restoring flag is cleared before the finished notification is raised.
			OnRestorePurchasesFinished();
		}

		private void OnProductInfoRequestFailed( string error )
		{
			OnProductInformationRequestFailed( error );
		}

		#endregion

		#region Purchase Handling

		private void OnPurchaseSucceeded( AndroidPurchase purchase )
		{
			Transaction transaction = TransactionForAndroidPurchase( purchase );
			if( transaction.Product != null )
			{
				// Only the Purchased state is granted; Canceled and Refunded records are reported
				// as failures.
				if( purchase.PurchaseState != AndroidPurchase.AndroidPurchaseState.Purchased )
				{
					Log.Error( "IAPManager: Purchase of product " + purchase.ProductId + " is in state " + purchase.PurchaseState + " and was not granted." );
					OnPurchaseFailed( "Purchase of product " + purchase.ProductId + " is not in a purchased state" );
				}
				else if( Catalogue.VerifyPurchases )
				{
					// Verification runs synchronously on the Java object using the raw JSON, its
					// signature and the key given to the constructor.
					bool verified = m_storeObject.Call<bool>( "Verify", purchase.Json, purchase.Signature, storeKey );
					if( verified )
					{
						OnPurchaseSucceeded( transaction );
					}
					else
					{
						OnPurchaseFailed( "Purchase failed to verify" );
						// A transaction that fails verification is still passed to
						// FinishTransaction, so a consumable is consumed without being granted.
						FinishTransaction( transaction );
					}
				}
				else
				{
					OnPurchaseSucceeded( transaction );
				}
			}
			else
			{
				Log.Error( "IAPManager: Purchase succeeded but product " + purchase.ProductId + " not found in dictionary!" );
				OnPurchaseFailed( "Purchase succeeded but product " + purchase.ProductId + " not found in dictionary!" );
				FinishTransaction( transaction );
			}
		}

		private void OnConsumePurchaseSucceeded( Transaction transaction )
		{
			OnPurchaseFinished( transaction );
		}

		private void OnConsumePurchaseFailed( string error )
		{
			Log.Error( "IAPManager: Consume purchase Failed! error: " + error );
		}

		private void OnPurchaseAwaitingVerification( string purchaseData, string signature )
		{
			Log.Debug( "MelriLor Store: Purchase awaiting verification for purchase " + purchaseData );
		}

		private void OnIapPurchaseInfoFailed( string message )
		{
			OnRestorePurchasesFailed( message );
		}

		#endregion
		
		#region Helper Methods

		private Transaction TransactionForAndroidPurchase( AndroidPurchase purchase )
		{
			var builder = new AndroidTransaction.AndroidBuilder();
			// The Android setters come first in the chain, followed by the shared ones; the raw
			// JSON serves as both purchase data and receipt, and the order id becomes the
			// transaction id.
			var transaction = builder.SetSignature( purchase.Signature )
				.SetPurchaseData( purchase.Json )
				.SetPurchaseToken( purchase.PurchaseToken )
				.SetProduct( Catalogue.GetProductFromPurchaseProductIdentifier( purchase.ProductId ) )
				.SetTransactionId( purchase.OrderId )
				.SetReceipt( purchase.Json )
				.SetProductIdentifier( purchase.ProductId )
				.SetBundleName( Catalogue.GetBundleNameFromPurchaseProductIdentifier( purchase.ProductId ) )
				.Build();
			return transaction;
		}

		#endregion
	}
}
