using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Oddballs: hatching them, the perks they give rooms, the saved collection.</summary>
	public class OddballTests
	{
		static OddballUIResultPopup ResultPopup()
		{
			return SingletonInstance<PopupManager>.Instance.Get("OddballResultPopUp").GetComponent<OddballUIResultPopup>();
		}

		/// <summary>Taps a button of the space base screen: "Hatch" or "Collection".</summary>
		internal static void TapSpaceBase(string name)
		{
			GameCoreTests.Tap(ClickerGameController.Instance.arrowSelector.ScrollingContent.SpaceBase.transform, name);
		}

		static int Unique()
		{
			int unique, total;
			OddballManager.Instance.GetUniqueOddballCount(out unique, out total);
			return unique;
		}

		[Fact]
		public void HatchingAddsAnOddballAndShowsTheResult()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				ScreensTests.GoToSpace(game);
				var oddballs = OddballManager.Instance;
				var popup = ResultPopup();
				var gatched = new List<bool>();
				oddballs.OnOddballGatched += gatched.Add;

				// Short of gold: nothing is taken or hatched.
				game.AddGold(oddballs.GatchaCost - 1);
				TapSpaceBase("Hatch");
				Assert.Empty(gatched);
				Assert.False(popup.gameObject.activeSelf);

				// Gold for two, but a second press while the result shows is ignored.
				game.AddGold(oddballs.GatchaCost + 1);
				TapSpaceBase("Hatch");
				TapSpaceBase("Hatch");
				Engine.Run(1);
				Assert.Equal(new[] { false }, gatched);
				Assert.Equal(1, Unique());
				Assert.Equal(oddballs.GatchaCost, game.CurrentGoldTotal);
				var won = oddballs.Oddballs.Single(o => o.IsUnlocked);
				Assert.True(popup.gameObject.activeSelf);
				Assert.Equal(popup.SuccessTitle, popup.Title.text);
				Assert.Equal(won.Data.Name(), popup.Name.text);

				// A tap on the oddball shown speaks.
				Engine.MouseDown(popup.Locator.GetComponentInChildren<BoxCollider>());
				Assert.Contains("oddball_voice_random", GameCoreTests.Playing());
			});
		}

		[Fact]
		public void PerkBoughtForARoomRaisesItsIncome()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var oddballs = OddballManager.Instance;
				var popup = ResultPopup();
				game.AddCash(40);
				Engine.Run(1);
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				ScreensTests.GoToSpace(game);
				var first = GameCoreTests.Room(0).Controller;
				var second = GameCoreTests.Room(1).Controller;
				double firstValue = first.ModifiedValue, secondValue = second.ModifiedValue;

				// Hatched until the first location's three are won; the second location isn't
				// bought, so its oddball never comes up. Every later win of one is a duplicate.
				var gatched = new List<bool>();
				oddballs.OnOddballGatched += gatched.Add;
				while (!oddballs.IsAllUnlockedUpToEnvironment() && gatched.Count < 50)
				{
					game.AddGold(oddballs.GatchaCost);
					TapSpaceBase("Hatch");
					GameCoreTests.Tap(popup, "Close");
					Engine.Run(1);
				}
				Assert.Equal(new[] { true, true, true, false }, oddballs.Oddballs.Select(o => o.IsUnlocked));
				Assert.Equal(3, gatched.Count(d => !d));
				Assert.Equal(gatched.Count, oddballs.Oddballs.Sum(o => o.NumOwned));
				// Each lives in its room once the room is bought (the rooms are hidden while the space base shows).
				Assert.Equal(new[] { true, true, false }, new[] { 0, 1, 2 }.Select(i => GameCoreTests.Room(i).GetComponentInChildren<RoomOddball>(true).HasCharacter));

				// The second room's oddball doubles its output; the first room's boosts only bought perks.
				Assert.Equal(2 * secondValue, second.ModifiedValue, 1e-9);
				Assert.Equal(firstValue, first.ModifiedValue);
				var perks = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades).GetComponent<RoomPerksController>();
				game.AddCash(1000);
				perks.BuyAllButton.OnPointerClick(null);
				// The perk's +100% made +150% by the oddball.
				Assert.Equal(2.5 * firstValue, first.ModifiedValue, 1e-9);
			});
		}

		[Fact]
		public void CollectionSurvivesSaveAndLoad()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				ScreensTests.GoToSpace(game);
				game.AddGold(OddballManager.Instance.GatchaCost);
				TapSpaceBase("Hatch");
			});
			Fresh.Run(() =>
			{
				// The hatch saved at once; no pause came before the game ended.
				var game = GameCoreTests.PlayBought(dir);
				game.arrowSelector.RocketButton.OnPointerClick(null);
				Engine.Run(10);
				var won = OddballManager.Instance.Oddballs.Single(o => o.IsUnlocked);
				Assert.Equal(1, won.NumOwned);
				var collection = Object.FindObjectOfType<OddballUICollectionPopup>();
				TapSpaceBase("Collection");
				Assert.EndsWith("1/4", collection.TitleText.text);
				var item = collection.ItemContainer.GetChild((int)won.Data.Room).GetComponent<OddballUICollectionItem>();
				Assert.True(item.OwnedContainer.activeSelf);
				// Its item opens the oddball's own popup.
				item.GetComponent<UnityEngine.UI.Button>().OnPointerClick(null);
				var individual = SingletonInstance<PopupManager>.Instance.Get("OddballIndividualPopup").GetComponent<OddballUIIndividualPopup>();
				Assert.Equal(won.Data.Name(), individual.Name.text);
				GameCoreTests.Tap(individual, "Close");
				GameCoreTests.Tap(collection.Popup, "Close");
				Assert.False(individual.gameObject.activeSelf || collection.Popup.gameObject.activeSelf);
			});
		}
	}
}
