using System.Collections.Generic;
using System.Linq;

using UnityEngine;

using MelriLor.Core;
using MelriLor.Core.Storage;

namespace MelriLor.Store
{
	/// <summary>
	/// Record of a completed store purchase. It is built through Builder and cannot change after
	/// construction.
	/// </summary>
	public class Transaction
	{
		public Transaction(Builder builder)
		{
			Product 			= builder.Product;

			Receipt 			= builder.Receipt;

			TransactionId 		= builder.TransactionIdentifier;

			ProductIdentifier 	= builder.ProductIdentifier;

			BundleName 			= builder.BundleName;
		}

		/// <summary>
		/// Gets the product being purchased
		/// </summary>
		public StoreProduct Product { get; private set; }

		/// <summary>
		/// Gets the receipt containing information on the purchase.  Which contain detailed information on the product purchased.
		/// </summary>
		/// <value>The receipt.</value>
		public string Receipt { get; private set; }

		/// <summary>
		/// Gets the id assigned to this transaction.  Identifies this particular production purchase.  Stored to don't credit user twice.
		/// </summary>
		public string TransactionId { get; private set; }

		/// <summary>
		/// Gets the product identifier purchased from the corresponding store
		/// </summary>
		public string ProductIdentifier { get; private set; }

		/// <summary>
		/// The name of the bundle (if any) that was purchased.
		/// </summary>
		public string BundleName { get; private set; }

		/// <summary>
		/// Product is added as the StoreProduct reference itself, not as its identifier.
		/// </summary>
		public virtual Dictionary<string, object> ToDictionary()
		{
			var saveData = new Dictionary<string, object>();

			saveData.Add("Product", Product);
			saveData.Add("Receipt", Receipt);
			saveData.Add("TransactionId", TransactionId);
			saveData.Add("ProductIdentifier", ProductIdentifier);
			saveData.Add("BundleName", BundleName);

			return saveData;
		}

		/// <summary>
		/// Fluent builder. Each setter returns the same instance so calls can be chained, and any
		/// field left unset stays null.
		/// </summary>
		public class Builder
		{
			public StoreProduct		Product;
			public string 			Receipt;
			public string 			TransactionIdentifier;
			public string 			ProductIdentifier;
			public string 			BundleName;

			public Builder()
			{
			}

			/// <summary>
			/// Sets the bundle name.
			/// </summary>
			/// <returns>The bundle name.</returns>
			/// <param name="bundleName">Bundle name.</param>
			public Builder SetBundleName(string bundleName)
			{
				BundleName = bundleName;

				return this;
			}

			/// <summary>
			/// Sets the product.
			/// </summary>
			/// <returns>The product.</returns>
			/// <param name="product">Product.</param>
			public Builder SetProduct(StoreProduct product)
			{
				Product = product;

				return this;
			}

			/// <summary>
			/// Sets the receipt.
			/// </summary>
			/// <returns>The receipt.</returns>
			/// <param name="receipt">Receipt.</param>
			public Builder SetReceipt(string receipt)
			{
				Receipt = receipt;

				return this;
			}

			/// <summary>
			/// Sets the transaction identifier.
			/// </summary>
			/// <returns>The transaction identifier.</returns>
			/// <param name="transactionId">Transaction.</param>
			public Builder SetTransactionId(string transactionId)
			{
				TransactionIdentifier = transactionId;

				return this;
			}

			/// <summary>
			/// Sets the product identifier.
			/// </summary>
			/// <returns>The product identifier.</returns>
			/// <param name="productIdentifier">Product identifier.</param>
			public Builder SetProductIdentifier(string productIdentifier)
			{
				ProductIdentifier = productIdentifier;

				return this;
			}

			/// <summary>
			/// Copies the current values. Changing the builder afterwards does not affect
			/// transactions already built.
			/// </summary>
			public virtual Transaction Build()
			{
				return new Transaction(this);
			}
		}
	}
}
