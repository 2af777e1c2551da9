using System.Linq;
using UnityEngine;
using Xunit;
using Topic = ClickerConstants.TopicType;
using Profit = ClickerConstants.UpgradeType;

namespace Tests
{
	/// <summary>Upgrades, room rarity, investors and the doomsday reset.</summary>
	public class ProgressionTests
	{
		static Room Room(int index)
		{
			return SingletonInstance<Sector>.Instance.Builder.Rooms[index];
		}

		static void Tap(Component screen, string button)
		{
			screen.transform.Find(button).GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
		}

		[Fact]
		public void BoughtUpgradeRaisesItsMultiplierAndTakesItsCost()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var generators = CurrencyGeneratorManager.Instance;
				var perks = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades).GetComponent<RoomPerksController>();
				var cells = UpgradesManager.Instance.listController.Items.Cast<DCListObjectController>().ToList();
				game.AddCash(1000);
				// A cell's Buy follows the cash a frame late.
				Engine.Run(2);

				// Upgrade1: Break Room (the first room) profits +100% for 1000.
				double cash = game.CurrentCashTotal, value = Room(0).Controller.ModifiedValue;
				cells[0].PurchaseButton.OnPointerClick(null);
				Assert.Equal(cash - 1000, game.CurrentCashTotal);
				Assert.Equal(100, generators.GetMultiplier(Topic.Game1, Profit.Profit));
				Assert.Equal(2 * value, Room(0).Controller.ModifiedValue);

				// Upgrade2 costs 10000: refused, nothing taken.
				cash = game.CurrentCashTotal;
				cells[1].PurchaseButton.OnPointerClick(null);
				Assert.Equal(cash, game.CurrentCashTotal);
				Assert.Equal(0, generators.GetMultiplier(Topic.Game2, Profit.Profit));

				// Once the cell has slid away the list shows the unbought upgrades.
				Engine.Run(5);
				Assert.Equal(new[] { "Upgrade2", "Upgrade3", "Upgrade4", "Upgrade5" }, cells.Where(c => c.gameObject.activeSelf).Select(c => c.ObjectId));

				// Buy all: Upgrade2 and Upgrade3 (110000) are affordable, Upgrade4 (1000000) is not.
				game.AddCash(110000);
				Engine.Run(1);
				cash = game.CurrentCashTotal;
				perks.BuyAllButton.OnPointerClick(null);
				Assert.Equal(cash - 110000, game.CurrentCashTotal);
				Assert.Equal(new[] { 100.0, 100, 0 }, new[] { Topic.Game2, Topic.Game3, Topic.Game4 }.Select(t => generators.GetMultiplier(t, Profit.Profit)));
			});
		}

		[Fact]
		public void RaisingTheSectorsRarityMultipliesItsRoomsIncome()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				game.AddCash(1e14);
				Engine.Run(1);
				for (int i = 1; i < 10; i++) Room(i).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.Equal(10, game.MaxUnlockedRoomsPrevious);
				// x10, then x50: each room goes from 1 to 51, the gold level (50).
				var multiBuy = GameCoreTests.MultiBuy(game);
				multiBuy.OnPointerClick(null);
				multiBuy.OnPointerClick(null);
				for (int i = 0; i < 9; i++) Room(i).RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				var list = Room(0).Controller.GeneratorList;
				Assert.Equal(ClickerConstants.Rarity.Bronze, list.EnvironmentRarity);

				// The last room turns gold, so the whole sector does: every room earns 4 times.
				double value = Room(0).Controller.ModifiedValue;
				Room(9).RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				Assert.Equal(ClickerConstants.Rarity.Gold, list.EnvironmentRarity);
				Assert.Equal(4 * value, Room(0).Controller.ModifiedValue, value * 1e-9);
				Assert.Equal(10, game.MaxGoldRoomsPrevious);
				Engine.Run(1);
				Assert.True(EnvironmentRarityPopup.Instance.GoldRarityContainer.Container.activeSelf);
				Assert.Equal("Every room here earns 100% more!", EnvironmentRarityPopup.Instance.GoldRarityContainer.BonusText.text);
			});
		}

		[Fact]
		public void StarsFollowTheLevelAsTheUpgradeClipsEndAndTheRarityPopupGivesInputBack()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				game.AddCash(1e15);
				Engine.Run(1);
				// The other nine rooms at 25, silver, by tapping at x1.
				for (int i = 1; i < 10; i++)
				{
					Room(i).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
					for (int n = 1; n < 25; n++) Room(i).RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				}
				Engine.Run(30);
				var ui = Room(0).RoomUI;
				System.Func<int> stars = () => ui.stars.Count(s => s.activeSelf);

				// A dozen buys: 13 rooms, the first star, shown with its effect once the clips have played.
				for (int n = 0; n < 12; n++) ui.purchasedBuyMoreItems.OnPointerClick(null);
				Engine.Run(30);
				Assert.Equal(1, stars());
				Assert.Equal(1, ui.stars[0].transform.Find("PipUpgradeVFXLocator").childCount);

				// A dozen more: 25, silver, and so the whole sector. The second star waits for its clip, and the
				// rarity popup blocks input until its own clip ends.
				for (int n = 0; n < 12; n++) ui.purchasedBuyMoreItems.OnPointerClick(null);
				Assert.Equal(ClickerConstants.Rarity.Silver, Room(0).Controller.GeneratorList.EnvironmentRarity);
				Assert.Equal(1, stars());
				Assert.True(game._clickerUIController.InputShield.enabled);
				Engine.Run(30);
				Assert.Equal(2, stars());
				Assert.False(EnvironmentRarityPopup.Instance.SilverRarityContainer.Container.activeSelf);
				Assert.False(game._clickerUIController.InputShield.enabled);
			});
		}

		[Fact]
		public void DoomsdayClearsTheRunAndItsSharesRaiseIncomeAfter()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var investors = InvestorManager.Instance;
				double value = Room(0).Controller.ModifiedValue;
				game.AddCash(1e15);
				Engine.Run(1);
				Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);

				// Declining the sell-shares dialog keeps the run.
				var screen = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Shares);
				Engine.Run(1);
				Tap(screen, "SellShares");
				Tap(PopupDialog.Instance.Popup, "No");
				Assert.Equal(0, game.LifeTimeResets);
				Assert.True(Room(1).Controller.IsPurchased);

				// The red button: a press opens its cover, which can be closed again; opened, the next press causes the doomsday.
				double shares = investors.InvestorsGainedOnRestart;
				Assert.InRange(shares, 1500, 1503);
				Tap(screen, "RedButton");
				Tap(screen, "CloseCover");
				Tap(screen, "RedButton");
				Assert.Equal(0, game.LifeTimeResets);
				Tap(screen, "RedButton");

				Assert.Equal(1, game.LifeTimeResets);
				Assert.Equal(0, game.CurrentCashTotal);
				Assert.False(Room(1).Controller.IsPurchased);
				Assert.Equal(1, Room(0).Controller.CurrentCount);
				Assert.Equal(shares, investors.CurrentInvestorTotal);
				// Each share adds the starting bonus, 2%.
				Assert.Equal(value * (1 + shares * 2 / 100), Room(0).Controller.ModifiedValue, value * 1e-9);

				// Input comes back once the doomsday's clips have played out.
				Assert.True(game._clickerUIController.InputShield.enabled);
				Engine.Run(50);
				Assert.False(game._clickerUIController.InputShield.enabled);
				Assert.True(game.GetComponent<CanvasGroup>().interactable);
			});
		}
	}
}
