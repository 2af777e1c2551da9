using System.Collections.Generic;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>Presents (pests) and the drone over the rooms, and room incidents.</summary>
	public class PresentsTests
	{
		/// <summary>Runs frames until FairieManager has spawned a pest in the first sector (SpawnSeconds, 10).</summary>
		static FairiePresent WaitForPresent()
		{
			FairiePresent present = null;
			for (int i = 0; i < 150 && present == null; i++)
			{
				Engine.RunFrame();
				present = FairieManager.Instance.GetEarliestSpawnedFairy(0);
			}
			Assert.NotNull(present);
			return present;
		}

		/// <summary>Runs frames until IncidentsManager has broken out an incident (SpawnSeconds, 20).</summary>
		static Incident WaitForIncident()
		{
			var incidents = IncidentsManager.Instance;
			for (int i = 0; i < 250 && incidents.Incidents.Count == 0; i++) Engine.RunFrame();
			Assert.NotEmpty(incidents.Incidents);
			return incidents.Incidents[0];
		}

		/// <summary>Taps the element a present or an incident's trigger carries.</summary>
		static void Tap(Component tapped)
		{
			tapped.GetComponent<Button>().OnPointerClick(null);
		}

		static Room RoomOf(Incident incident)
		{
			return SingletonInstance<Sector>.Instance.Builder.Rooms[incident.Room];
		}

		[Fact]
		public void TappedPresentPaysItsRewardAndIsRemoved()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var present = WaitForPresent();
				bool gold = present.prizeType == ClickerConstants.Prize.Gold;
				double cashBefore = game.CurrentCashLerpTotal, goldBefore = game.CurrentGoldTotal;
				Tap(present);
				// A cash pest pays CashSeconds (30) of the rooms' earnings, a gold pest its amount.
				Assert.Equal(gold ? 0 : game.EarningsInTimePeriod(30), game.CurrentCashLerpTotal - cashBefore, 1e-6);
				Assert.Equal(goldBefore + (gold ? present.prizeAmount : 0), game.CurrentGoldTotal);
				Assert.Null(FairieManager.Instance.GetEarliestSpawnedFairy(0));
				// Gone once its death clip has played.
				Engine.Run(15);
				Assert.True(present == null);
			});
		}

		[Fact]
		public void OnlyASquashedPestCountsForTheMissions()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var squashed = new List<string>();
				FairieManager.Instance.PestDestroyed += (type, sector) => squashed.Add(type + " in " + sector);
				var first = WaitForPresent();
				double gold = game.CurrentGoldTotal;
				// Left alone for its AliveSeconds (20), it walks off unpaid.
				Engine.Run(215);
				Assert.True(first == null);
				Assert.Empty(squashed);
				Assert.Equal(gold, game.CurrentGoldTotal);

				var next = FairieManager.Instance.GetEarliestSpawnedFairy(0);
				Tap(next);
				Assert.Equal(new[] { next.name + " in 0" }, squashed);
			});
		}

		/// <summary>The server's SpecialEnemy resource names the template and its inbox message gives the
		/// frequency: the special enemy comes on it, takes its taps (each hit pays, the last through its
		/// death clip, three times), pays once, and its popup opens.</summary>
		[Fact]
		public void SpecialEnemyFromTheServerSpawnsOnItsFrequencyIsTappedToDeathPaysOnceAndOpensItsPopup()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				using (var server = GameServer.Server.Start(port))
				{
					server.SendAppMessage("SpecialEnemy", new JsonObject { ["frequency_timer"] = 0.5 }, 60);
					Player.Scenes.ServerPort = port;
					var game = GameCoreTests.PlayBought(dir);
					// Its template and frequency are in once the game is ready; it comes 30 s after.
					SpecialEnemy enemy = null;
					int frames = 0;
					for (; frames < 320 && enemy == null; frames++)
					{
						Engine.RunFrame();
						enemy = Object.FindObjectOfType<SpecialEnemy>();
					}
					Assert.InRange(frames, 295, 310);
					Assert.Equal(0, FairieManager.Instance.SpecialEnemySector);

					// Two hits pay its 1 gold each; the third tap's death clip pays it three times, once.
					double gold = game.CurrentGoldTotal;
					for (int i = 0; i < 4; i++) Tap(enemy);
					Assert.Equal(gold + 2, game.CurrentGoldTotal);
					Engine.Run(20);
					Assert.True(enemy == null);
					Assert.Equal(gold + 5, game.CurrentGoldTotal);
					Assert.Equal(-1, FairieManager.Instance.SpecialEnemySector);

					var popup = SingletonInstance<SpecialEnemyPopup>.Instance;
					Assert.True(popup.Popup.gameObject.activeSelf);
					Assert.Equal("A guest monster came by!", popup.Text.text);
					GameCoreTests.Tap(popup.Popup, "Confirm");
					Engine.Run(1);
					Assert.False(popup.Popup.gameObject.activeSelf);
				}
			});
		}

		[Fact]
		public void TappedDownIncidentEndsAndPaysItsPrize()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				var incident = WaitForIncident();
				var config = IncidentsManager.Instance.GetIncidentForLocation(incident.Environment);
				var room = RoomOf(incident);
				// The room earns nothing while the incident runs.
				Assert.False(room.Controller.IsActive);
				Assert.True(room.RoomIncident.Active);
				var trigger = room.GetComponentInChildren<RoomIncidentTrigger>();
				var prize = room.GetComponentInChildren<RoomIncidentPrize>();
				for (int i = 1; i < incident.MaxHealth; i++) Tap(trigger);
				Assert.Equal(1, incident.Health);

				double cashBefore = game.CurrentCashLerpTotal, goldBefore = game.CurrentGoldTotal;
				Tap(trigger);
				Assert.Equal(Incident.State.Ended, incident.CurrentState);
				Assert.Empty(IncidentsManager.Instance.Incidents);
				Assert.True(room.Controller.IsActive);
				Assert.False(room.RoomIncident.Active);
				// A cash prize is Amount seconds of the rooms' earnings, counting the room set free.
				bool cash = config.Prize == ClickerConstants.Prize.Cash;
				double expected = cash ? game.EarningsInTimePeriod(config.Amount) : config.Amount;
				Assert.Equal(expected, cash ? game.CurrentCashLerpTotal - cashBefore : game.CurrentGoldTotal - goldBefore, 1e-6);
				Assert.Equal(ClickerHelpers.PrettyPrintDouble(expected), (cash ? prize.CashText : prize.GoldText).text);
				Assert.True((cash ? prize.CashContainer : prize.GoldContainer).activeSelf);
				// The prize shows for a moment, then the incident's view goes.
				Engine.Run(25);
				Assert.True(prize == null);
			});
		}

		[Fact]
		public void RunningIncidentIsKeptOverASecondStart()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				GameCoreTests.PlayBought(dir);
				var incident = WaitForIncident();
				Tap(RoomOf(incident).GetComponentInChildren<RoomIncidentTrigger>());
				Engine.SendApplicationMessage("OnApplicationPause", true);
			});
			Fresh.Run(() =>
			{
				GameCoreTests.PlayBought(dir);
				var incident = Assert.Single(IncidentsManager.Instance.Incidents);
				Assert.Equal(incident.MaxHealth - 1, incident.Health);
				var room = RoomOf(incident);
				Assert.False(room.Controller.IsActive);
				Assert.True(room.RoomIncident.Active);
				Assert.NotNull(room.GetComponentInChildren<RoomIncidentTrigger>());
			});
		}

		[Fact]
		public void DestroyedDroneStartsItsMultiplierForItsDurationAndItEndsAfter()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				GameCoreTests.PlayBought(dir);
				var fairies = FairieManager.Instance;
				fairies.MinUnlocksForIviDrone = 1;
				fairies.IVIDroneMultiplierDuration = 1;
				Engine.Run(1);
				var drone = SingletonInstance<Sector>.Instance.IviLocator.GetComponentInChildren<IVIPresent>();
				Assert.NotNull(drone);
				// Tapped, it offers its video; watched, the ad network reports it.
				Tap(drone);
				var offer = SingletonInstance<IviPopup>.Instance;
				Assert.True(offer.Popup.gameObject.activeSelf);
				offer.Buttons.transform.Find("Watch").GetComponent<Button>().OnPointerClick(null);
				Engine.Run(1);
				var boost = AdBoostManager.Instance;
				Assert.Equal(fairies.IVIDroneMultiplierValue, boost.ExtraMultiplier);
				Assert.InRange(boost.ExtraBoostTimeRemaining, 0.5, 1);
				// It blows up and is gone once its death clip has played.
				Engine.Run(15);
				Assert.True(drone == null);
				Assert.Equal(fairies.IVIDroneMultiplierValue, boost.ExtraMultiplier);
				Thread.Sleep(1000);
				Engine.Run(1);
				Assert.Equal(1, boost.ExtraMultiplier);
			});
		}
	}
}
