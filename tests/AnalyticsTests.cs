/*
 * Three tests, each run in a fresh game over a new data folder, check what the game reports to
 * analytics and crash providers. The first buys the second room and taps the ad wheel's WatchAd,
 * then reads the last events that MobileAnalyticsManager and AppsFlyer recorded. The second checks
 * AppsFlyer's conversion data two frames after the start. The third saves on pause, cuts the
 * storage journal short between two runs, and expects the second start to report the damage to
 * Crashlytics.
 */
using System.IO;
using System.Linq;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Fabric.Crashlytics;
using MelriLor.Core;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class AnalyticsTests
	{
		[Fact]
		public void GameEventsReachBothProvidersWithTheirAttributes()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.Play(dir);
				game.AddCash(1000);
				Engine.Run(1);
				// The second room of the first location: its purchase handler reports it.
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				// Last picks the newest matching event, so any funnel events recorded earlier in
				// the start don't affect the check.
				var amazon = MobileAnalyticsManager.RecordedEvents.Last(e => e.EventType == "funnel.room");
				var appsFlyer = AppsFlyer.TrackedEvents.Last(e => e.Name == "funnel.room");
				// Amazon keeps numbers as metrics and strings as attributes, while AppsFlyer keeps
				// every value as a string, so one progression of 1 reads as 1.0 and "1".
				Assert.Equal((1.0, 1.0), (amazon.Metrics["Progression"], amazon.Metrics["ov:WorldProgress"]));
				Assert.Equal("0", amazon.Attributes["ov:PurchaseCount"]);
				Assert.Equal(("1", "1", "0"), (appsFlyer.Values["Progression"], appsFlyer.Values["ov:PlayerProgress"], appsFlyer.Values["ov:PurchaseCount"]));

				// A call to action carries the common segmentation parameters: the wheel's WatchAd, shown once
				// its free spin is used and the wheel opened again.
				var wheel = GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost).GetComponent<AdBoostController>();
				wheel.SpinButton.OnPointerClick(null);
				Engine.Run(46);
				// The spin's 46 frames use the free spin; the two taps close and reopen the wheel,
				// which then shows WatchAd.
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost);
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost);
				wheel.WatchAdButton.OnPointerClick(null);
				// Last is unfiltered here: the WatchAd tap must be the newest event for both
				// providers.
				amazon = MobileAnalyticsManager.RecordedEvents.Last();
				appsFlyer = AppsFlyer.TrackedEvents.Last();
				Assert.Equal(("Wheel IVI", "Wheel IVI"), (amazon.Attributes["ImpressionName"], appsFlyer.Values["ImpressionName"]));
				Assert.Equal("Conversion", amazon.Attributes["CountType"]);
				Assert.Equal(("0", "0"), (amazon.Attributes["FenbeLioID"], appsFlyer.Values["FenbeLioID"]));
				Assert.Equal(ClickerAnalytics.Instance.SessionCount, amazon.Metrics["ov:Sessions"]);
				Assert.True(appsFlyer.Values.ContainsKey("ov:Cohort"));
			});
		}

		[Fact]
		public void AppsFlyerStartsWithItsConfigAndHearsTheConversionData()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(2);
				Assert.Equal("{\"af_status\":\"Organic\"}", Singleton<MelriLor.AppsFlyerCore.AppsFlyerManager>.Instance.ConversionData);
			});
		}

		[Fact]
		public void ADamagedSaveIsReportedToCrashlytics()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Singleton<TIRPCubedManager>.Instance.RegisterForPushNotifications();
				Engine.Run(1);
				// The pause saves the game; no custom exception yet shows that a clean save
				// reports nothing.
				Engine.SendApplicationMessage("OnApplicationPause", true);
				Assert.Empty(Crashlytics.CustomExceptions);
			});
			// The last write was cut short.
			var journal = Directory.GetFiles(dir, "KeyValueStorage.journal", SearchOption.AllDirectories).Single();
			// Dropping the final byte leaves the last journal command unfinished, which the next
			// start's read must detect.
			using (var file = File.Open(journal, FileMode.Open)) file.SetLength(file.Length - 1);

			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Assert.NotNull(Singleton<TIRPCubedManager>.Instance); // the first scene's, once built there
				Engine.Run(1);
				var report = Crashlytics.CustomExceptions.First(e => e.Name == "ReadCommandsEndStateFailure");
				Assert.Contains("EndedInsideCommand", report.Reason);
			});
		}
	}
}
