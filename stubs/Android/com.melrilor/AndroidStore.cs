// Stand-in for com.melrilor.AndroidStore, the game's Java helper for Google Play in-app billing:
// the calls AndroidStoreInterface and IAPManager_AndroidNative make. Billing is supported, product
// info comes with the Play listing's prices, and every purchase ends in the purchase-failed
// callback (unpaid) unless a test has set Pay. A paid purchase is signed with the Play key, whose
// public half is LicenseKey, and stays owned until consumed. Answers reach the game as Java's
// UnitySendMessage does: on the next frame, to the object named in Init.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using UnityEngine;

namespace com.melrilor
{
	public class AndroidStore
	{
		/// <summary>Set only by a test's own call: purchases are paid. Otherwise none is.</summary>
		public static bool Pay;

		/// <summary>The Play listing: each in-app product's price in millionths of a US dollar.</summary>
		static readonly Dictionary<string, long> s_prices = new Dictionary<string, long>
		{
			{ "gold_pack_xsmall", 990000 }, { "gold_pack_small", 4990000 }, { "gold_pack_medium", 9990000 },
			{ "gold_pack_large", 19990000 }, { "gold_pack_xlarge", 49990000 },
			{ "piggy_bank", 2990000 }, { "dog_companion", 3990000 },
		};

		static readonly RSA s_playKey = RSA.Create(1024);

		/// <summary>The app's licence key as the Play Console shows it: the public key, base64.</summary>
		public static readonly string LicenseKey = Convert.ToBase64String(s_playKey.ExportSubjectPublicKeyInfo());

		readonly Interface m_interface = new Interface();
		readonly List<PurchaseData> m_owned = new List<PurchaseData>();
		string m_messageObject;
		int m_orders;

		public void Init(bool isVrDevice, string messageObject)
		{
			m_messageObject = messageObject;
			Debug.Log("AndroidStore: billing set up, in-app products and subscriptions supported");
			Send("RequestOnIAPSupported");
			Send("RequestOnSubsSupported");
		}

		public Interface GetInterface() { return m_interface; }

		/// <summary>Details of the listed products among the ids; unlisted ones are left out.</summary>
		public void RequestProductInfo(string[] iap, string[] subs)
		{
			m_interface.ProductInfo = new ProductInfo { Iap = Details(iap, "inapp"), Subs = Details(subs, "subs") };
			Debug.Log("AndroidStore: product info: " + string.Join(", ", iap.Concat(subs).Where(s_prices.ContainsKey).Select(id => id + " " + Price(id))));
			Send("RequestProductInfoReceived");
		}

		public void Purchase(string productId, bool subscription)
		{
			string failure = !s_prices.ContainsKey(productId) ? "Item unavailable"
				: m_owned.Any(p => p.ProductId == productId) ? "Item already owned"
				: !Pay ? "Payment declined" : null;
			if (failure != null)
			{
				m_interface.PurchaseFailedMessage = failure;
				Send("RequestPurchaseFailed");
				return;
			}
			m_orders++;
			var token = Guid.NewGuid().ToString("N");
			var json = JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "orderId", "GPA.0000-" + m_orders.ToString("D4") }, { "productId", productId },
				{ "purchaseTime", DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() }, { "purchaseState", 0 },
				{ "purchaseToken", token },
			});
			var signature = Convert.ToBase64String(s_playKey.SignData(Encoding.UTF8.GetBytes(json), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1));
			var purchase = new PurchaseData { Json = json, Signature = signature, ProductId = productId, Token = token };
			m_owned.Add(purchase);
			m_interface.SinglePurchase = purchase;
			Send("RequestPurchaseSuccess");
		}

		/// <summary>The purchases owned and not yet consumed.</summary>
		public void QueryPurchases()
		{
			m_interface.PurchasesInfo = new PurchasesInfo
			{
				Data = new Strings { Items = m_owned.Select(p => p.Json).ToArray() },
				Signatures = new Strings { Items = m_owned.Select(p => p.Signature).ToArray() },
			};
			Send("RequestPurchaseInfoReceived");
		}

		public void Consume(string purchaseToken, string productId, string transactionId)
		{
			var owned = m_owned.FirstOrDefault(p => p.Token == purchaseToken);
			if (owned == null)
			{
				m_interface.ConsumeFailedMessage = "Item not owned";
				Send("RequestConsumeFailed");
				return;
			}
			m_owned.Remove(owned);
			m_interface.ConsumeData = new ConsumeData { PurchaseToken = purchaseToken, ProductId = productId, TransactionId = transactionId };
			Send("RequestConsumeSuccess");
		}

		/// <summary>True when the signature is the purchase data's, signed with the key's private half.</summary>
		public bool Verify(string purchaseData, string signature, string licenseKey)
		{
			try
			{
				using (var key = RSA.Create())
				{
					key.ImportSubjectPublicKeyInfo(Convert.FromBase64String(licenseKey), out _);
					return key.VerifyData(Encoding.UTF8.GetBytes(purchaseData), Convert.FromBase64String(signature), HashAlgorithmName.SHA1, RSASignaturePadding.Pkcs1);
				}
			}
			catch (Exception) { return false; }
		}

		Strings Details(string[] ids, string type)
		{
			var items = ids.Where(s_prices.ContainsKey).Select(id => JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "productId", id }, { "type", type }, { "price", Price(id) },
				{ "price_amount_micros", s_prices[id] }, { "price_currency_code", "USD" },
			}));
			return new Strings { Items = items.ToArray() };
		}

		static string Price(string id)
		{
			return "$" + (s_prices[id] / 1e6).ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
		}

		void Send(string method)
		{
			var target = m_messageObject;
			new AsyncOperation(() => GameObject.Find(target).SendMessage(method, ""));
		}

		/// <summary>The results the game reads back after each callback.</summary>
		public class Interface
		{
			internal ProductInfo ProductInfo;
			internal PurchaseData SinglePurchase;
			internal PurchasesInfo PurchasesInfo;
			internal ConsumeData ConsumeData;
			internal string PurchaseFailedMessage, ConsumeFailedMessage;

			public ProductInfo GetProductInfo() { return ProductInfo; }
			public string GetPurchaseFailedMessage() { return PurchaseFailedMessage; }
			public PurchaseData GetSinglePurchaseData() { return SinglePurchase; }
			public PurchasesInfo GetPurchasesInfo() { return PurchasesInfo; }
			public string GetConsumeFailedMessage() { return ConsumeFailedMessage; }
			public ConsumeData GetConsumeData() { return ConsumeData; }
		}

		public class Strings
		{
			internal string[] Items;
			public string[] GetStrings() { return Items; }
		}

		public class ProductInfo
		{
			internal Strings Iap, Subs;
			public Strings GetIap() { return Iap; }
			public Strings GetSubs() { return Subs; }
		}

		public class PurchaseData
		{
			internal string Json, Signature, ProductId, Token;
			public string GetPurchaseData() { return Json; }
			public string GetDataSignature() { return Signature; }
		}

		public class PurchasesInfo
		{
			internal Strings Data, Signatures;
			public Strings GetPurchaseDataList() { return Data; }
			public Strings GetPurchaseSignatureList() { return Signatures; }
		}

		public class ConsumeData
		{
			internal string PurchaseToken, ProductId, TransactionId;
			public string GetPurchaseToken() { return PurchaseToken; }
			public string GetProductId() { return ProductId; }
			public string GetTransactionId() { return TransactionId; }
		}
	}
}
