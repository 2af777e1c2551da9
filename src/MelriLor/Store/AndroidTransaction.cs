/*
 * Extends the shared transaction type with three Android billing strings, filled through a nested
 * builder whose setters can be chained and whose Build returns the Android subtype, so code
 * holding a plain Transaction can cast it back to reach the purchase token.
 */
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.Store
{
	public class AndroidTransaction : Transaction
	{
		public AndroidTransaction( AndroidBuilder builder ) : base( builder )
		{
			Signature = builder.Signature;
			PurchaseData = builder.PurchaseData;
			PurchaseToken = builder.PurchaseToken;
		}

		public string Signature { get; private set; }
		public string PurchaseData { get; private set; }
		public string PurchaseToken { get; private set; }

		/// <summary>
		/// Adds the three Android values as extra entries on top of whatever the base dictionary
		/// holds; null values are still added as entries.
		/// </summary>
		public override Dictionary<string, object> ToDictionary()
		{
			Dictionary<string, object> dict = base.ToDictionary();
			dict.Add( "Signature", Signature );
			dict.Add( "PurchaseData", PurchaseData );
			dict.Add( "PurchaseToken", PurchaseToken );
			return dict;
		}

		#region Builder

		public class AndroidBuilder : Builder
		{
			public string Signature;
			public string PurchaseData;
			public string PurchaseToken;
			
			public AndroidBuilder SetSignature( string signature )
			{
				Signature = signature;
				return this;
			}
			
			public AndroidBuilder SetPurchaseData( string purchaseData )
			{
				PurchaseData = purchaseData;
				return this;
			}
			
			public AndroidBuilder SetPurchaseToken( string purchaseToken )
			{
				PurchaseToken = purchaseToken;
				return this;
			}
			
			public override Transaction Build()
			{
				return new AndroidTransaction( this );
			}
		}

		#endregion
	}
}
