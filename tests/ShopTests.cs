using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The boost store, the piggy bank and the dog companion.</summary>
	public class ShopTests
	{
		static BoostShopItem OpenBoost(ClickerGameController game, int index)
		{
			game._clickerUIController.OpenBoostsStore();
			Engine.Run(2);
			return Object.FindObjectOfType<BoostStoreController>().BoostItems[index];
		}

		/// <summary>Starts from a save of a player with three resets behind them and the shop screen unlocked.</summary>
		static ClickerGameController PlayWithShopUnlocked(string dir)
		{
			Engine.Start(dir);
			var profile = new Dictionary<string, object>
			{
				{ "LifeTimeResets", 3 }, { "TimeStamp", System.DateTime.Now },
				{ "Tutorials", new Dictionary<string, object> { { "Unlockables", new List<object> { "ShopScreen" } } } },
			};
			KeyValueStorage.SetValue("Profile", JSON.Serialise(profile));
			KeyValueStorage.Flush();
			return GameCoreTests.PlayBought(dir);
		}

		[Fact]
		public void CoinClonerBoughtWithGoldMultipliesIncomeAndIsRefusedWhenUnaffordable()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var store = ShopManager.Instance.iapController;
				var cloner = OpenBoost(game, 0);
				game.AddGold(299);
				cloner.Purchase();
				Assert.Equal(299, game.CurrentGoldTotal);
				Assert.Equal(1, ShopManager.Instance.CoinClonerMultiplier);
				// Refused: the store switches to its IAP tab, which lists the store's gold packs.
				Assert.True(store.IAPStore.activeSelf);
				Assert.False(store.BoostStore.activeSelf);
				Assert.Equal("$0.99", store.StoreItems[0].Price.text);

				cloner = OpenBoost(game, 0);
				game.AddGold(301);
				var room = SingletonInstance<Sector>.Instance.Builder.Rooms[0].Controller;
				double value = room.ModifiedValue;
				cloner.Purchase();
				Assert.Equal(300, game.CurrentGoldTotal);
				Assert.Equal(3 * value, room.ModifiedValue, 1e-9);
				Assert.Equal(600, cloner.Cost);
			});
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				Assert.Equal(3, ShopManager.Instance.CoinClonerMultiplier);
				Assert.Equal(600, OpenBoost(game, 0).Cost);
			});
		}

		[Fact]
		public void DaySkipBoughtWithGoldPaysAWeekOfEarnings()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var skip = OpenBoost(game, 1);
				game.AddGold(200);
				double cash = game.CurrentCashTotal, week = game.EarningsInTimePeriod(604800);
				skip.Purchase();
				Assert.Equal(0, game.CurrentGoldTotal);
				Assert.Equal(cash + week, game.CurrentCashTotal, week * 1e-9);
			});
		}

		[Fact]
		public void PiggybankFillsWithUpgradesAndBreaksOnlyThroughAPaidStorePurchase()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayWithShopUnlocked(dir);
				var piggybank = SingletonInstance<PiggybankManager>.Instance;
				game.AddCash(1000);
				Engine.Run(1);
				// The first upgrade carries piggy bank gold; its cell is on the Upgrades screen.
				var upgrades = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades);
				Engine.Run(1);
				var upgrade = (DCUpgradeObjectController)UpgradesManager.Instance.listController.Items.Find(i => i.ObjectId == "Upgrade1");
				upgrade.PurchaseButton.onClick.Invoke();
				Assert.Equal(101, piggybank.Gold);
				upgrades.ClosePopup();

				game._clickerUIController.OpenIAPStore();
				Engine.Run(5);
				// The store's top item sells the piggy bank.
				var item = ShopManager.Instance.iapController.TopStoreItem;
				item.OnPurchase();
				Engine.Run(10);
				Assert.Equal(101, piggybank.Gold);
				Assert.Equal(0, game.CurrentGoldTotal);

				com.melrilor.AndroidStore.Pay = true;
				item.OnPurchase();
				Engine.Run(10);
				Assert.Equal(101, game.CurrentGoldTotal);
				Assert.Equal(PiggybankManager.DefaultGoldAmount, piggybank.Gold);
			});
		}

		[Fact]
		public void DogCompanionFromTheDogHouseIsOwnedOnlyOncePaid()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				PlayWithShopUnlocked(dir);
				var dog = SingletonInstance<Sector>.Instance.DogIAPController;
				var popup = SingletonInstance<DogCompanionPopup>.Instance;
				dog.OpenDoghousePopup();
				Engine.Run(2);
				Assert.True(popup.Popup.gameObject.activeSelf);
				popup.Buy();
				Engine.Run(10);
				Assert.False(SingletonInstance<DogCompanionManager>.Instance.IsPuchased);
				Assert.False(dog.DogContainer.activeSelf);

				com.melrilor.AndroidStore.Pay = true;
				popup.Buy();
				Engine.Run(10);
				Assert.True(SingletonInstance<DogCompanionManager>.Instance.IsPuchased);
				Assert.True(dog.DogContainer.activeSelf);
				Assert.False(popup.Popup.gameObject.activeSelf);
			});
		}
	}
}
