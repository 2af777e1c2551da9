/*
 * Store manager that needs no platform store: it is always ready, reports product info at once,
 * grants every purchase immediately with a transaction holding only product and bundle name, and
 * finishes restores with nothing restored.
 */
namespace MelriLor.Store.IAP
{
	public class IAPManager_Stub : IAPManager
	{
		public IAPManager_Stub( ProductCatalogue products ) : base( products )
		{
		}

		public override bool StoreReady
		{
			get { return true; }
		}
		
		public override void RequestInfoForProducts()
		{
			OnProductInformationRequestSucceeded();
		}

		public override bool PurchaseProduct( StoreProduct product, Purchasing purchasing = null )
		{
			// The bundle name comes from the chosen purchasing option, or from the product's
			// default one when none is given.
			string bundleName = purchasing != null ? purchasing.Name : product.PurchaseInformation.Name;
			Transaction.Builder builder = new Transaction.Builder();
			Transaction transaction = builder.SetProduct( product ).SetBundleName( bundleName ).Build();

			OnPurchaseSucceeded( transaction );

			return true;
		}

		public override void RestorePurchases()
		{
			OnRestorePurchasesFinished();
		}
		
	}
}
