using System.Collections.Generic;
using System.Linq;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The boost store, the piggy bank and the dog companion.</summary>
	public class ShopTests
	{
		/// <summary>Opens the store by its launcher and taps its BoostsTab.</summary>
		static BoostShopItem OpenBoost(int index)
		{
			GameCoreTests.Open(ClickerUIController.ClickerButtonType.IAP);
			ShopManager.Instance.iapController.BoostsStoreToggle.OnPointerClick(null);
			Engine.Run(2);
			return Object.FindObjectOfType<BoostStoreController>().BoostItems[index];
		}

		/// <summary>Starts from a save of a player with three resets behind them and the shop screen unlocked.</summary>
		internal static ClickerGameController PlayWithShopUnlocked(string dir)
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

		/// <summary>Buys the first upgrade, which puts 100 gold in the piggy bank, on the Upgrades screen it leaves open.</summary>
		static Popup FillPiggybank(ClickerGameController game)
		{
			game.AddCash(1000);
			Engine.Run(1);
			var upgrades = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades);
			// A cell's Buy follows the cash a frame late.
			Engine.Run(2);
			((DCListObjectController)UpgradesManager.Instance.listController.Items.Find(i => i.ObjectId == "Upgrade1")).PurchaseButton.OnPointerClick(null);
			Assert.Equal(101, SingletonInstance<PiggybankManager>.Instance.Gold);
			return upgrades;
		}

		[Fact]
		public void CoinClonerBoughtWithGoldMultipliesIncomeAndIsRefusedWhenUnaffordable()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var store = ShopManager.Instance.iapController;
				var cloner = OpenBoost(0);
				game.AddGold(299);
				GameCoreTests.Tap(cloner, "Buy");
				Assert.Equal(299, game.CurrentGoldTotal);
				Assert.Equal(1, ShopManager.Instance.CoinClonerMultiplier);
				// Refused: the store switches to its IAP tab, which lists the store's gold packs.
				Assert.True(store.IAPStore.activeSelf);
				Assert.False(store.BoostStore.activeSelf);
				Assert.Equal("$0.99", store.StoreItems[0].Price.text);

				// The store still open, its BoostsTab goes back to the boosts.
				store.BoostsStoreToggle.OnPointerClick(null);
				Engine.Run(2);
				game.AddGold(1301);
				var room = SingletonInstance<Sector>.Instance.Builder.Rooms[0].Controller;
				double value = room.ModifiedValue;
				var icon = cloner.GetComponentInChildren<MultiplierBoostIcon>();
				Assert.Equal("<size=56>x</size>1", icon.GetComponent<UnityEngine.UI.Text>().text);
				GameCoreTests.Tap(cloner, "Buy");
				Assert.Equal(1300, game.CurrentGoldTotal);
				// The main screen's gold balance and the item's multiplier, which pulses, follow.
				Assert.Equal("1,300", Object.FindObjectOfType<GoldDisplay>().GoldText.text);
				Assert.Equal("<size=56>x</size>3", icon.GetComponent<UnityEngine.UI.Text>().text);
				Assert.True(icon.GetComponent<Animation>().isPlaying);
				Assert.Equal(3 * value, room.ModifiedValue, 1e-9);
				Assert.Equal(600, cloner.Cost);
			});
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				Assert.Equal(3, ShopManager.Instance.CoinClonerMultiplier);
				Assert.Equal(600, OpenBoost(0).Cost);
			});
		}

		[Fact]
		public void DaySkipBoughtWithGoldPaysAWeekOfEarnings()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var skip = OpenBoost(1);
				game.AddGold(200);
				double cash = game.CurrentCashTotal, week = game.EarningsInTimePeriod(604800);
				GameCoreTests.Tap(skip, "Buy");
				Assert.Equal(0, game.CurrentGoldTotal);
				Assert.Equal(cash + week, game.CurrentCashTotal, week * 1e-9);
			});
		}

		[Fact]
		public void TheOfferwallsVideoGivesFreeGold()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.IAP);
				Engine.Run(5);
				GameCoreTests.Tap(ShopManager.Instance.iapController, "Offerwall");
				Engine.Run(2);
				Assert.Equal(2, game.CurrentGoldTotal);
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
				FillPiggybank(game);
				// Tapped again, the Upgrades launcher closes its screen.
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades);
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.IAP);
				Engine.Run(5);
				// The store's top item sells the piggy bank. The first commit's IAPStoreController.Update hides it every
				// frame, so a tap is refused: its Buy's onClick is invoked.
				var buy = GameCoreTests.ButtonOf(ShopManager.Instance.iapController.TopStoreItem, "Buy");
				buy.onClick.Invoke();
				Engine.Run(10);
				Assert.Equal(101, piggybank.Gold);
				Assert.Equal(0, game.CurrentGoldTotal);

				com.melrilor.AndroidStore.Pay = true;
				buy.onClick.Invoke();
				Engine.Run(10);
				Assert.Equal(101, game.CurrentGoldTotal);
				Assert.Equal(PiggybankManager.DefaultGoldAmount, piggybank.Gold);
			});
		}

		[Fact]
		public void PiggybankPopupsBuyBreaksTheBankForAWatchedVideo()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayWithShopUnlocked(dir);
				var piggybank = SingletonInstance<PiggybankManager>.Instance;
				// The Upgrades screen's slideout opens the piggy bank popup; its Buy plays a rewarded video.
				var popup = SingletonInstance<PiggybankPopup>.Instance;
				var slideout = FillPiggybank(game).GetComponentInChildren<PiggybankSlideout>();
				// The gold clip's end brings its label and Break up to the bank.
				Engine.Run(10);
				Assert.Equal("101", slideout.GoldLabel.text);
				slideout.BreakButton.OnPointerClick(null);
				Engine.Run(2);
				Assert.True(popup.Popup.gameObject.activeSelf);
				GameCoreTests.Tap(popup.Popup, "Buy");
				Engine.Run(2);
				Assert.Equal(101, game.CurrentGoldTotal);
				Assert.Equal(PiggybankManager.DefaultGoldAmount, piggybank.Gold);
				Assert.False(popup.Popup.gameObject.activeSelf);
				Assert.Equal(101, MobileAnalyticsManager.RecordedEvents.Last(e => e.EventType == "PiggyBankBroken").Metrics["GoldInBank"]);
				// The purchase popup holds the input until it is closed.
				GameCoreTests.Tap(SingletonInstance<PurchasePopup>.Instance.Popup, "Close");
				Engine.Run(10);
				Assert.False(game._clickerUIController.InputShield.enabled);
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
				GameCoreTests.Tap(dog, "DogHouse");
				Engine.Run(2);
				Assert.True(popup.Popup.gameObject.activeSelf);
				GameCoreTests.Tap(popup.Popup, "Close");
				Engine.Run(1);
				Assert.False(popup.Popup.gameObject.activeSelf);
				GameCoreTests.Tap(dog, "DogHouse");
				Engine.Run(2);
				GameCoreTests.Tap(popup.Popup, "Buy");
				Engine.Run(10);
				Assert.False(SingletonInstance<DogCompanionManager>.Instance.IsPuchased);
				Assert.False(dog.DogContainer.activeSelf);

				com.melrilor.AndroidStore.Pay = true;
				GameCoreTests.Tap(popup.Popup, "Buy");
				Engine.Run(10);
				Assert.True(SingletonInstance<DogCompanionManager>.Instance.IsPuchased);
				Assert.True(dog.DogContainer.activeSelf);
				Assert.False(popup.Popup.gameObject.activeSelf);
			});
		}
	}
}
