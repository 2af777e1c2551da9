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
			for (int i = 0; i < 300 && missions.Missions.Count == 0; i++) Engine.RunFrame();
			Assert.Contains(missions.Missions, m => m.Category == MissionType.MissionCategory.Humanitarian);
			return missions;
		}

		[Fact]
		public void MissionCompletesFromItsEventsAndPaysOnce()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				var missions = Offered();
				var mission = missions.Missions.First(m => m.Category == MissionType.MissionCategory.Humanitarian);
				double gold = game.CurrentGoldTotal;
				missions.CollectMission(mission);
				Assert.Equal(gold, game.CurrentGoldTotal);

				// A second room: the humans a restart gives pass the target.
				game.AddCash(1000);
				Engine.Run(1);
				Room(1).RoomUI.unpurchasedBuyItems.onClick.Invoke();
				Assert.True(mission.Complete);
				Assert.True(missions.DoCTA);
				Assert.Equal(gold, game.CurrentGoldTotal);

				missions.CollectMission(mission);
				missions.CollectMission(mission);
				Assert.Equal(gold + mission.GoldReward, game.CurrentGoldTotal);
				Assert.DoesNotContain(mission, missions.Missions);
				Assert.Equal(missions.Missions.Any(m => m.Complete), missions.DoCTA);
			});
		}

		[Fact]
		public void ActiveMissionsSurviveSaveAndLoad()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				Offered();
				game.AddCash(1000);
				Engine.Run(1);
				Room(1).RoomUI.unpurchasedBuyItems.onClick.Invoke();
				// The next offer adds Room to Move, which the room bought allows.
				Engine.Run(60);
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

				// The loaded missions go on counting, and the completed one still pays.
				game.AddCash(10000);
				Engine.Run(1);
				Room(2).RoomUI.unpurchasedBuyItems.onClick.Invoke();
				Assert.StartsWith("1 / ", roomToMove.GetProgress());
				double gold = game.CurrentGoldTotal;
				MissionManager.Instance.CollectMission(done);
				Assert.Equal(gold + done.GoldReward, game.CurrentGoldTotal);
			});
		}

		[Fact]
		public void AchievementMetIsReportedOnceWithItsId()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = PlayBought(dir);
				game.DoSocialSignIn(false, null);
				var reports = new List<string>();
				Debug.Logged += (type, text) => { if (text.Contains("achievement " + GPGSIds.achievement_share_seller)) reports.Add(text); };
				// The doomsday reset, twice: the first meets the one reset asked for.
				game.SharesSold();
				game.SharesSold();
				Assert.Equal(new[] { "PlayGamesPlatform: achievement " + GPGSIds.achievement_share_seller + " unlocked" }, reports);
				Assert.Equal(100, GooglePlayGames.PlayGamesPlatform.Instance.Reported[GPGSIds.achievement_share_seller]);
			});
		}
	}
}
