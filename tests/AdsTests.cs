using System;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Rewarded videos: the ad boost wheel and the welcome back's double up.</summary>
	public class AdsTests
	{
		static double Income()
		{
			return CurrencyGeneratorManager.Instance.TotalValuePerSecond();
		}

		[Fact]
		public void AWatchedVideoSpinsTheWheelAndItsBoostMultipliesIncomeUntilItExpires()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				// The shop unlocked, the wheel shows its upgrade.
				ShopTests.PlayWithShopUnlocked(dir);
				var boost = AdBoostManager.Instance;
				double income = Income();
				var wheel = GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost).GetComponent<AdBoostController>();
				// The first spin is free and lands on 4x, once.
				int spins = 0;
				boost.WheelSpun += m => spins++;
				wheel.SpinButton.OnPointerClick(null);
				Engine.Run(46);
				Assert.Equal(1, spins);
				Assert.Equal(4, boost.CurrentMultiplier);
				Assert.Equal(4 * income, Income(), 1e-9);
				Assert.Equal("4<size=40>x</size>", UnityEngine.Object.FindObjectOfType<AdBoostMultiplier>().CurrentMultiplierText.text);

				// The boost's time passes: it ends.
				Assert.InRange(boost.EndingStamp, DateTime.Now.AddMinutes(239.9), DateTime.Now.AddMinutes(240));
				boost.EndingStamp = DateTime.Now.AddSeconds(-1);
				Engine.Run(1);
				Assert.Equal(1, boost.CurrentMultiplier);
				Assert.Equal(income, Income(), 1e-9);

				// From then on a spin takes a video; once watched, the wheel spins.
				Engine.Run(20);
				// Tapped off and on again, the launcher closes and reopens the wheel.
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost);
				Assert.False(wheel.gameObject.activeSelf);
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost);
				Assert.False(wheel.SpinButton.gameObject.activeSelf);
				Assert.True(wheel.WatchAdButton.gameObject.activeSelf);
				wheel.WatchAdButton.OnPointerClick(null);
				Engine.Run(1);
				Assert.True(wheel.IsSpinning);
				Engine.Run(45);
				int multiplier = wheel.PressureGauge.ChosenZone.Multiplier;
				Assert.Equal(multiplier, boost.CurrentMultiplier);
				Assert.Equal(multiplier * income, Income(), 1e-9);

				// The upgrade to the 4x wheel is sold in the boosts store.
				wheel.UpgradeButton.OnPointerClick(null);
				Assert.True(SingletonInstance<PopupManager>.Instance.Get("IAPStore").gameObject.activeSelf);
			});
		}

		[Fact]
		public void SecondStartShowsTheTimeAwayEarningsAndAWatchedVideoPaysThemOnceMore()
		{
			var dir = Fresh.NewDataFolder();
			LeaveAfterTheFirstDoomsday(dir);
			Fresh.Run(() =>
			{
				// An hour away.
				var left = DateTime.Now.AddHours(-1);
				double saved = 0;
				var welcome = ComeBack(dir, profile =>
				{
					profile["TimeStamp"] = left;
					saved = Convert.ToDouble(profile["CurrentCashTotal"]);
				});

				var game = ClickerGameController.Instance;
				double earned = game.CurrentCashLerpTotal - saved;
				Assert.InRange(earned, 3600 * Income(), ((DateTime.Now - left).TotalSeconds + 2) * Income());
				Assert.Equal(ClickerHelpers.PrettyPrintDouble(earned), welcome.earnedAmountLabel.text);

				welcome.DoubleUpButton.OnPointerClick(null);
				double before = game.CurrentCashLerpTotal;
				Engine.Run(1);
				// Paid once more, give or take a room's payout in that frame.
				Assert.InRange(game.CurrentCashLerpTotal, before + earned, before + earned + Income());
				Assert.True(welcome.gameObject.activeSelf);
				Assert.Equal(ClickerHelpers.PrettyPrintDouble(2 * earned), welcome.earnedAmountLabel.text);
				// The offer is gone: the double up is paid once.
				Assert.False(welcome.DoubleUpButton.transform.parent.gameObject.activeSelf);
				Assert.True(game.WelcomeBackVideoNextAvailable > DateTime.Now.AddMinutes(59));
				welcome.ContinueButton.OnPointerClick(null);
				Assert.False(welcome.gameObject.activeSelf);
			});
		}

		[Fact]
		public void AReturnWithinTheDoubleUpsCooldownOffersNoDoubleUp()
		{
			var dir = Fresh.NewDataFolder();
			LeaveAfterTheFirstDoomsday(dir);
			Fresh.Run(() =>
			{
				// An hour away, with the double up paid half an hour before leaving.
				var welcome = ComeBack(dir, profile =>
				{
					profile["TimeStamp"] = DateTime.Now.AddHours(-1);
					profile["WelcomeBackVideoNextAvailable"] = DateTime.Now.AddMinutes(30);
				});
				Assert.False(welcome.DoubleUpButton.transform.parent.gameObject.activeSelf);
			});
		}

		/// <summary>The welcome back waits for a player past the doomsday lessons.</summary>
		static void LeaveAfterTheFirstDoomsday(string dir)
		{
			Fresh.Run(() =>
			{
				ScreensTests.PlayFirstDoomsday(GameCoreTests.PlayBought(dir));
				Engine.SendApplicationMessage("OnApplicationPause", true);
			});
		}

		/// <summary>Starts again with the saved profile changed by <paramref name="away"/> and waits for the welcome back.</summary>
		static WelcomeBackController ComeBack(string dir, Action<Dictionary<string, object>> away)
		{
			Engine.Start(dir);
			var profile = GameCoreTests.SavedProfile();
			away(profile);
			KeyValueStorage.SetValue("Profile", JSON.Serialise(profile));
			KeyValueStorage.Flush();

			Player.Scenes.Start(dir);
			for (int i = 0; i < 600 && TutorialManager.Instance == null; i++) Engine.RunFrame();
			var welcome = TutorialManager.Instance.ClickerUIController.WelcomeBackObject;
			for (int i = 0; i < 600 && !welcome.gameObject.activeSelf; i++) Engine.RunFrame();
			Assert.True(welcome.gameObject.activeSelf);
			return welcome;
		}
	}
}
