using System;
using System.Collections.Generic;
using System.Linq;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The game core: rooms earning, buying and levelling rooms, the saved profile.</summary>
	public partial class GameCoreTests
	{
		/// <summary>Starts the game and runs frames until the controller is playing.</summary>
		internal static ClickerGameController Play(string dir)
		{
			Player.Scenes.Start(dir);
			for (int i = 0; i < 600 && GameLoader.Instance.LoadPhase != GameLoader.GameLoadPhase.GameReady; i++) Engine.RunFrame();
			Assert.Equal(GameLoader.GameLoadPhase.GameReady, GameLoader.Instance.LoadPhase);
			return ClickerGameController.Instance;
		}

		/// <summary>Starts the game as Play does, with the first room bought as the first lesson has it.</summary>
		internal static ClickerGameController PlayBought(string dir)
		{
			var game = Play(dir);
			if (!Room(0).Controller.IsPurchased) Room(0).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
			return game;
		}

		/// <summary>Taps a main-screen launcher and returns its popup. A launcher stays locked until its
		/// lesson, which these tests don't play: the one tapped is unlocked first.</summary>
		internal static Popup Open(ClickerUIController.ClickerButtonType button)
		{
			var launcher = ClickerGameController.Instance._clickerUIController.Buttons[(int)button];
			launcher.Button.interactable = true;
			launcher.Button.OnPointerClick(null);
			return launcher.GetPopup();
		}

		/// <summary>The profile the last save left in storage.</summary>
		internal static Dictionary<string, object> SavedProfile()
		{
			string json;
			Assert.True(KeyValueStorage.TryGetValue("Profile", out json));
			return (Dictionary<string, object>)JSON.Deserialise(json);
		}

		internal static Room Room(int index)
		{
			return SingletonInstance<Sector>.Instance.Builder.Rooms[index];
		}

		/// <summary>The multi-buy button, unlocked as its lesson (320 upgrades, not played here) does.</summary>
		internal static UnityEngine.UI.Button MultiBuy(ClickerGameController game)
		{
			TutorialManager.Instance.Unlock(TutorialManager.Unlockable.MultiBuyButton);
			game._clickerUIController.RefreshButtons();
			return game._clickerUIController.buyMultiplierButton.multibuyButton;
		}

		/// <summary>The button of that name under parent.</summary>
		internal static UnityEngine.UI.Button ButtonOf(Component parent, string name)
		{
			return parent.GetComponentsInChildren<UnityEngine.UI.Button>(true).First(b => b.name == name);
		}

		/// <summary>Taps the button of that name under parent, as the user does: a hidden or locked one refuses.</summary>
		internal static void Tap(Component parent, string name)
		{
			ButtonOf(parent, name).OnPointerClick(null);
		}

		/// <summary>The names of the clips that SoundManager plays now.</summary>
		internal static string[] Playing()
		{
			return SoundManager.Instance.gameObject.GetComponents<AudioSource>().Where(s => s.isPlaying).Select(s => s.clip.name).ToArray();
		}

		[Fact]
		public void FirstRoomEarnsCashOverTime()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir);
				var first = Room(0).Controller;
				Room(0).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.True(first.IsPurchased);
				// Its unlock effect shows the human it gives.
				Assert.Equal("1 Human", Room(0).RoomUI.effectLocator.GetComponentInChildren<UnityEngine.UI.Text>().text);
				double before = game.CurrentCashTotal;
				Engine.Run(100);
				// Ten seconds at the room's rate, give or take the cycle in progress.
				Assert.InRange(game.CurrentCashTotal - before, 10 * first.ValuePerSecond - first.ModifiedValue, 10 * first.ValuePerSecond + first.ModifiedValue);
			});
		}

		[Fact]
		public void BuyingAndLevellingARoomTakesItsPrice()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir);
				var room = Room(1);
				var multiplier = MultiBuy(game);
				game.AddCash(20000);
				Engine.Run(1);

				double cash = game.CurrentCashTotal;
				double price = room.Controller.Price;
				room.RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.True(room.Controller.IsPurchased);
				Assert.Equal(cash - price, game.CurrentCashTotal);

				// x10 and then the most at once (x50): each unit costs 1.1 times the one before.
				foreach (int units in new[] { 10, 50 })
				{
					multiplier.OnPointerClick(null);
					Assert.Equal(units, game.PurchaseMulitplier);
					double count = room.Controller.CurrentCount;
					double unit = 40 * Math.Pow(1.1, count - 1), expected = 0;
					for (int i = 0; i < units; i++) expected += unit *= 1.1;
					Assert.Equal(expected, room.Controller.Price, expected * 1e-9);
					cash = game.CurrentCashTotal;
					price = room.Controller.Price;
					// Fifty are more than the cash left: the buy changes nothing until it is there.
					Assert.Equal(units == 50, price > cash);
					if (price > cash)
					{
						room.RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
						Assert.Equal(count, room.Controller.CurrentCount);
						Assert.Equal(cash, game.CurrentCashTotal);
						game.AddCash(price - cash);
						cash = game.CurrentCashTotal;
					}
					room.RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
					Assert.Equal(count + units, room.Controller.CurrentCount);
					Assert.Equal(cash - price, game.CurrentCashTotal, price * 1e-9);
				}
				// 61 rooms: the level whose threshold is 50.
				Assert.Equal(3, room.Controller.CurrentLevel.Level);
			});
		}

		[Fact]
		public void SecondStartLoadsTheSaveAndCreditsTheTimeAway()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir);
				game.AddCash(1000);
				Engine.Run(1);
				Room(0).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Room(2).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				MultiBuy(game).OnPointerClick(null);
				Room(0).RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				Engine.Run(30);
				Engine.SendApplicationMessage("OnApplicationPause", true);
			});
			Fresh.Run(() =>
			{
				// An hour away: the save is moved an hour back before the game starts.
				Engine.Start(dir);
				var profile = SavedProfile();
				profile["TimeStamp"] = DateTime.Now.AddHours(-1);
				KeyValueStorage.SetValue("Profile", JSON.Serialise(profile));
				KeyValueStorage.Flush();
				double saved = Convert.ToDouble(profile["CurrentCashTotal"]);

				var game = Play(dir);
				Assert.Equal(new[] { 11.0, 1, 1, 0 }, new[] { 0, 1, 2, 3 }.Select(i => Room(i).Controller.CurrentCount));
				Assert.Equal(1, Room(0).Controller.CurrentLevel.Level);
				double perSecond = CurrencyGeneratorManager.Instance.TotalValuePerSecond();
				Engine.Run(100);
				// The hour's earnings, plus what the rooms made while the game ran and the real seconds
				// the load took (time away is measured on the real clock).
				Assert.InRange(game.CurrentCashTotal - saved, 3600 * perSecond, 3640 * perSecond);
			});
			Fresh.Run(() =>
			{
				// Started again at once: the hour was credited and saved, so it is not paid twice.
				Engine.Start(dir);
				double saved = Convert.ToDouble(SavedProfile()["CurrentCashTotal"]);
				var game = Play(dir);
				Assert.InRange(game.CurrentCashLerpTotal - saved, 0, 60 * CurrencyGeneratorManager.Instance.TotalValuePerSecond());
			});
		}

		/// <summary>The multiplier is written when the player ends (its quit disables the button), and the
		/// cash earned since the last save is saved as the activity pauses on its way out.</summary>
		[Fact]
		public void TheBuyMultiplierAndTheCashAreKeptOverARestart()
		{
			var dir = Fresh.NewDataFolder();
			double cash = 0;
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				MultiBuy(game).OnPointerClick(null);
				Assert.Equal(10, game.PurchaseMulitplier);
				Engine.Run(100);
				cash = game.CurrentCashTotal;
				Engine.Quit();
			});
			Fresh.Run(() =>
			{
				var game = Play(dir);
				Engine.Run(1);
				Assert.Equal(10, game.PurchaseMulitplier);
				Assert.True(game.CurrentCashTotal >= cash, game.CurrentCashTotal + " < " + cash);
			});
		}
	}
}
