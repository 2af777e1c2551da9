/*
 * Checks the store catalogue and purchase verification. StartStore starts the game, optionally
 * replaces the Android store key before any frame runs, then calls UpdateCatalogue and waits
 * frames for the catalogue to load. One test reads the loaded products and the gold packs' prices;
 * the other makes a paid purchase under an unrelated key and expects the failure event and no
 * success.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using MelriLor.Store;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class StoreTests
	{
		/// <summary>Starts the game and updates the catalogue as GameLoader does after the online step.</summary>
		static StoreManager StartStore(string dir, string storeKey = null)
		{
			Player.Scenes.Start(dir);
			// Set right after Start and before Engine.Run, so the key is in place before any frame
			// can use it.
			if (storeKey != null) StoreManager.Instance.AndroidStoreKey = storeKey;
			Engine.Run(2);
			StoreManager.Instance.UpdateCatalogue(true);
			Engine.Run(5);
			return StoreManager.Instance;
		}

		[Fact]
		public void UpdateCatalogueMakesTheStoreReadyWithTheCataloguesProducts()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var store = StartStore(dir);
				Assert.True(store.StoreReady);
				Assert.True(store.Catalogue.ContainsProduct(PiggybankManager.PiggybankProductID));
				Assert.True(store.Catalogue.ContainsProduct(DogCompanionManager.DogCompanionProductID));
				var gold = store.Catalogue.GetPremiumCurrencyStoreProducts();
				Assert.Equal(5, gold.Count);
				Assert.Equal(100, gold[0].GetRegularAmount());
				var price = gold[0].PurchaseInformation.Pricing;
				Assert.Equal("$0.99", price.GetLocalisedPrice());
				Assert.Equal(0.99, price.GetPrice(), 6);
				Assert.All(store.Catalogue.Products, p => Assert.NotNull(p.PurchaseInformation.Pricing));
			});
		}

		[Fact]
		public void APaidPurchaseSignedForAnotherKeyFailsVerification()
		{
			var dir = Fresh.NewDataFolder();
			// A freshly made 1024-bit RSA public key, Base64 encoded, unrelated to the key that
			// signs the purchases, so verification must reject them.
			var otherKey = Convert.ToBase64String(RSA.Create(1024).ExportSubjectPublicKeyInfo());
			Fresh.Run(() =>
			{
				var store = StartStore(dir, otherKey);
				var failed = new List<string>();
				var succeeded = new List<Transaction>();
				// Both events are static, so the handlers are attached before the purchase and the
				// lists gather every event raised in this run.
				StoreManager.PurchaseFailed += failed.Add;
				StoreManager.PurchaseSucceeded += succeeded.Add;
				com.melrilor.AndroidStore.Pay = true;

				store.PurchaseProduct(store.Catalogue.GetPremiumCurrencyStoreProducts()[0]);
				Engine.Run(2);
				Assert.Equal("Purchase failed to verify", Assert.Single(failed));
				Assert.Empty(succeeded);
			});
		}
	}
}
