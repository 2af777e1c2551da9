using System.Collections;

namespace MelriLor.Store
{
	/// <summary>
	/// Fetches the product catalogue definition and hands it to ProductCatalogue.Load.
	/// </summary>
	public interface IProductCatalogueDownloader
	{
		/// <summary>
		/// Run as a coroutine on the StoreManager.
		/// </summary>
		IEnumerator Download();
	}
}
