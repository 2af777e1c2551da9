using System.Collections.Generic;
using System.Linq;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;
using static Tests.GameCoreTests;

namespace Tests
{
	/// <summary>Missions offered, counted, paid and saved; achievements reported.</summary>
	public class MissionsTests
	{
		/// <summary>Runs frames until missions are on offer, Humanitarian among them.</summary>
		static MissionManager Offered()
		{
			var missions = MissionManager.Instance;
			for (int i = 0; i < 300 && !missions.Missions.Exists(m => m.Category == MissionType.MissionCategory.Humanitarian); i++) Engine.RunFrame();
			Assert.Contains(missions.Missions, m => m.Category == MissionType.MissionCategory.Humanitarian);
			return missions;
		}

		/// <summary>The missions button, shown once its lesson is read, opens the missions on offer; a
		/// mission completed by play is collected by its row's button, once.</summary>
		[Fact]
		public void TheMissionsScreenShowsTheOfferAndItsButtonPaysACompletedMissionOnce()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				ScreensTests.PlayFirstDoomsday(game);
				var button = game.arrowSelector.MonkeyMissionsButton;
				game.LifeTimeUpgrades = 700;
				ScreensTests.ReadLessonsUntil(Tutorial.TutorialType.UnlockEnvironment);
				Assert.False(button.gameObject.activeInHierarchy);
				ScreensTests.ReadLessonsUntil(Tutorial.TutorialType.Missions);
				Assert.True(button.gameObject.activeInHierarchy);

				var missions = Offered();
				button.OnPointerClick(null);
				var screen = SingletonInstance<PopupManager>.Instance.Get("MonkeyMissionsPopup").GetComponent<MissionPopup>();
				Assert.True(screen.gameObject.activeSelf);
				int index = missions.Missions.FindIndex(m => m.Category == MissionType.MissionCategory.Humanitarian);
				var mission = missions.Missions[index];
				var row = screen.Rows[index];
				Assert.Equal(("Humanitarian", mission.GetDescription(), "0 / 1", mission.GoldReward.ToString()), (row.Title.text, row.Description.text, row.Progress.text, row.Reward.text));
				Assert.False(row.CollectButton.gameObject.activeSelf);

				// A second room: the humans a restart gives pass the target.
				game.AddCash(1000);
				Engine.Run(1);
				Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.Equal("1 / 1", row.Progress.text);
				Assert.True(row.CollectButton.gameObject.activeSelf);
				double gold = game.CurrentGoldTotal;
				row.CollectButton.OnPointerClick(null);
				row.CollectButton.OnPointerClick(null);
				Assert.Equal(gold + mission.GoldReward, game.CurrentGoldTotal);
				Assert.DoesNotContain(mission, missions.Missions);
			});
		}

		[Fact]
		public void ActiveMissionsSurviveSaveAndLoad()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				game.AddCash(1000);
				Engine.Run(1);
				Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				// The room bought allows Room to Move; a third room completes Humanitarian.
				Offered();
				Engine.Run(60);
				game.AddCash(10000);
				Engine.Run(1);
				Room(2).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Engine.SendApplicationMessage("OnApplicationPause", true);
			});
			Fresh.Run(() =>
			{
				Engine.Start(dir);
				var saved = (List<object>)((Dictionary<string, object>)SavedProfile()["Missions"])["Missions"];

				var game = PlayBought(dir);
				var missions = MissionManager.Instance.Missions;
				var roomToMove = missions.First(m => m.Category == MissionType.MissionCategory.RoomToMove);
				var done = missions.First(m => m.Category == MissionType.MissionCategory.Humanitarian);
				Assert.Equal(saved.Select(m => JSON.Serialise(m)), missions.Take(saved.Count).Select(m => JSON.Serialise(m.ToDictionary())));
				Assert.True(MissionManager.Instance.DoCTA);

				// The loaded missions go on counting, and the completed one stays complete.
				game.AddCash(100000);
				Engine.Run(1);
				int counted = int.Parse(roomToMove.GetProgress().Split(' ')[0]);
				Room(3).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.StartsWith(counted + 1 + " / ", roomToMove.GetProgress());
				Assert.True(done.Complete);
			});
		}

		[Fact]
		public void AchievementMetIsReportedOnceWithItsId()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				var settings = Open(ClickerUIController.ClickerButtonType.Settings);
				Tap(settings, "GooglePlay");
				Tap(settings, "Close");
				var reports = new List<string>();
				Debug.Logged += (type, text) => { if (text.Contains("achievement " + GPGSIds.achievement_share_seller)) reports.Add(text); };
				// The doomsday, twice by the red button (a press opens its cover, the next causes it): the first meets the one reset asked for.
				// Its share panel then covers the button: the screen is closed by its launcher and opened again.
				for (int i = 0; i < 2; i++)
				{
					var screen = Open(ClickerUIController.ClickerButtonType.Shares);
					Engine.Run(1);
					Tap(screen, "RedButton");
					Tap(screen, "RedButton");
					Engine.Run(50);
					Open(ClickerUIController.ClickerButtonType.Shares);
				}
				Assert.Equal(2, game.LifeTimeResets);
				Assert.Equal(new[] { "PlayGamesPlatform: achievement " + GPGSIds.achievement_share_seller + " unlocked" }, reports);
				Assert.Equal(100, GooglePlayGames.PlayGamesPlatform.Instance.Reported[GPGSIds.achievement_share_seller]);
			});
		}
	}
}
