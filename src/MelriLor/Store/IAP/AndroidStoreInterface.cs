/*
 * Bridges callbacks from a Java billing object into C# static events. Each public callback takes
 * no arguments; when invoked, it pulls its payload back out of the Java interface object, converts
 * Java string arrays and JSON text into C# objects, and raises one event. SetStoreObject must run
 * before any callback, since every payload read goes through the interface object it stores. The
 * events are static, so subscribers need no reference to this component.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.Store.IAP
{
	public class AndroidStoreInterface : MonoBehaviour
	{
		#region Events

		/// <summary>
		/// These four capability events carry no data; the Android manager turns them into its two
		/// billing-supported flags.
		/// </summary>
		public static event Action iapSupportedEvent;

		public static event Action subsSupportedEvent;

		public static event Action iapNotSupportedEvent;

		public static event Action subsNotSupportedEvent;

		public static event Action<IList<AndroidSkuInfo>> queryIapSuccess;

		public static event Action<string> queryIapFail;

		public static event Action<AndroidPurchase> purchaseIapSuccess;

		public static event Action<string> purchaseIapFailed;

		public static event Action<List<AndroidPurchase>> queryPurchaseSuccess;

		public static event Action<string> queryPurchaseFailed;

		public static event Action<string> consumeFailed;

		public static event Action<Transaction> consumeSuccess;

		#endregion

		#region Member Variables

		/// <summary>
		/// Root Java store object and the interface object obtained from it; all callback payloads
		/// are read from the interface object.
		/// </summary>
		AndroidJavaObject m_storeObject = null;
		AndroidJavaObject m_storeInterfaceObject = null;

		#endregion

		#region Set-up

		public void SetStoreObject( AndroidJavaObject storeObject )
		{
			m_storeObject = storeObject;
			m_storeInterfaceObject = m_storeObject.Call<AndroidJavaObject>( "GetInterface" );
		}
		
		/// <summary>
		/// Reads a Java string array from the holder, parses each string as JSON and appends one
		/// AndroidSkuInfo per entry, so the list follows the Java array order.
		/// </summary>
		private void AddToList( List<AndroidSkuInfo> list, AndroidJavaObject arrayHolder )
		{
			AndroidJavaObject nativeArray = arrayHolder.Call<AndroidJavaObject>( "GetStrings" );
			string[] array1 = AndroidJNIHelper.ConvertFromJNIArray< string[] >( nativeArray.GetRawObject() );

			foreach( string item in array1 )
			{
				Dictionary<string, object> dict = JSON.Deserialise( item ) as Dictionary<string, object>;
				list.Add( new AndroidSkuInfo( dict ) );
			}
		}
		#endregion
		
		#region Request Info Callbacks

		/// <summary>
		/// Merges in-app and subscription results into one list, in-app entries first, and raises a
		/// single success event for both.
		/// </summary>
		public void RequestProductInfoReceived()
		{
			AndroidJavaObject productResult = m_storeInterfaceObject.Call<AndroidJavaObject>( "GetProductInfo" );
			AndroidJavaObject iap = productResult.Call<AndroidJavaObject>( "GetIap" );
			AndroidJavaObject sub = productResult.Call<AndroidJavaObject>( "GetSubs" );

			var productsInfo = new List<AndroidSkuInfo>();
			AddToList( productsInfo, iap );
			AddToList( productsInfo, sub );

			queryIapSuccess( productsInfo );
		}

		public void RequestProductInfoFailed()
		{
			string message = m_storeInterfaceObject.Call<string>( "GetProductInfoFailedMessage" );
			queryIapFail( message );
		}

		#endregion

		#region Purchase Callbacks

		public void RequestPurchaseFailed()
		{
			string message = m_storeInterfaceObject.Call<string>( "GetPurchaseFailedMessage" );
			purchaseIapFailed( message );
		}

		public void RequestPurchaseSuccess()
		{
			AndroidJavaObject purchaseObject = m_storeInterfaceObject.Call<AndroidJavaObject>( "GetSinglePurchaseData" );
			string purchaseData = purchaseObject.Call<string>( "GetPurchaseData" );
			string purchaseDataSignature = purchaseObject.Call<string>( "GetDataSignature" );

			// The raw purchaseData text is passed along with the parsed dictionary so later
			// verification uses the exact string that was signed.
			var dict = JSON.Deserialise( purchaseData ) as Dictionary<string, object>;
			var purchase = new AndroidPurchase( dict, purchaseData, purchaseDataSignature );
			purchaseIapSuccess( purchase );
		}

		public void RequestOnIAPSupported()
		{
			iapSupportedEvent();
		}

		public void RequestOnSubsSupported()
		{
			subsSupportedEvent();
		}

		public void RequestOnIAPNotSupported()
		{
			iapNotSupportedEvent();
		}

		public void RequestOnSubsNotSupported()
		{
			subsNotSupportedEvent();
		}

		#endregion

		#region Purchase Info Callbacks

		public void RequestPurchaseInfoReceived()
		{
			AndroidJavaObject purchasesInfo = m_storeInterfaceObject.Call<AndroidJavaObject>( "GetPurchasesInfo" );
			AndroidJavaObject purchaseDataList = purchasesInfo.Call<AndroidJavaObject>( "GetPurchaseDataList" );
			AndroidJavaObject purchaseSignatureList = purchasesInfo.Call<AndroidJavaObject>( "GetPurchaseSignatureList" );

			AndroidJavaObject nativeDataArray = purchaseDataList.Call<AndroidJavaObject>( "GetStrings" );
			string[] purchaseDataArray = AndroidJNIHelper.ConvertFromJNIArray< string[] >( nativeDataArray.GetRawObject() );
			AndroidJavaObject nativeSignatureArray = purchaseSignatureList.Call<AndroidJavaObject>( "GetStrings" );
			string[] purchaseSignatureArray = AndroidJNIHelper.ConvertFromJNIArray< string[] >( nativeSignatureArray.GetRawObject() );

			var purchases = new List<AndroidPurchase>();
			// Data and signature arrays are paired by index: entry i of the data array is parsed
			// and given signature i.
			for( int i = 0; i < purchaseDataArray.Length; i++ )
			{
				var dict = JSON.Deserialise( purchaseDataArray[i] ) as Dictionary<string, object>;
				AndroidPurchase purchase = new AndroidPurchase( dict, purchaseDataArray[i], purchaseSignatureArray[i] );
				purchases.Add( purchase );
			}

			queryPurchaseSuccess( purchases );
		}

		public void RequestPurchaseInfoFailed()
		{
			string message = m_storeInterfaceObject.Call<string>( "GetPurchaseInfoFailedMessage" );
			queryPurchaseFailed( message );
		}

		#endregion

		#region Consume Callbacks

		public void RequestConsumeFailed()
		{
			string message = m_storeInterfaceObject.Call<string>( "GetConsumeFailedMessage" );
			consumeFailed( message );
		}

		public void RequestConsumeSuccess()
		{
			AndroidJavaObject consumeObject = m_storeInterfaceObject.Call<AndroidJavaObject>( "GetConsumeData" );
			string purchaseToken = consumeObject.Call<string>( "GetPurchaseToken" );
			string productId = consumeObject.Call<string>( "GetProductId" );
			string tranactionId = consumeObject.Call<string>( "GetTransactionId" );

			// Resolves the product through the StoreManager singleton; the transaction built here
			// is a plain Transaction, not an AndroidTransaction, and stores the purchase token as
			// its receipt.
			StoreProduct product = StoreManager.Instance.Catalogue.GetProductFromPurchaseProductIdentifier( productId );

			var builder = new Transaction.Builder();
			var transaction = builder.SetProduct( product )
				.SetProductIdentifier( productId )
				.SetReceipt( purchaseToken )
				.SetTransactionId( tranactionId )
				.Build();

			consumeSuccess( transaction );
		}

		#endregion
	}
}
