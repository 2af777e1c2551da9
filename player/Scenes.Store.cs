// The store part of the first scene: StoreManager with the product catalogue and the Google Play
// licence key, and ProductCatalogueConfig beside the FenbeLioManager it downloads the catalogue through.
using MelriLor.Store;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		static partial void AddStore(GameObject loader)
		{
			var store = loader.AddComponent<StoreManager>();
			store.Catalogue = Resources.Load<ProductCatalogue>("ProductCatalogue");
			store.AndroidStoreKey = com.melrilor.AndroidStore.LicenseKey;
			loader.GetComponentInChildren<MelriLor.FenbeLio.FenbeLioManager>(true).gameObject.AddComponent<ProductCatalogueConfig>();
		}
	}
}
