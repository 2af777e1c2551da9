/*
 * Runs the online services against a GameServer started on a free loopback port. It covers
 * anonymous login and its stored id, server game data replacing the bundled file, inbox rewards,
 * events, friends' public state and server time. Each Fresh.Run is a separate game run over the
 * same data folder, so a later run sees what an earlier one stored. The helpers set the port
 * before the scenes start and then require authentication after twenty frames.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using GameServer;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>The online features against the game-server stand-in (stubs/GameServer) on a free loopback port.</summary>
	public class OnlineFeaturesTests
	{
		static T Service<T>() where T : OnlineService
		{
			// Looks up the running instance of T in the core service manager.
			return CoreObjectManager.ServiceManager.GetService<T>();
		}

		static void Start(string dir, int port)
		{
			// The port is set before the start so that this start's client talks to this port.
			Player.Scenes.ServerPort = port;
			Player.Scenes.Start(dir);
		}

		/// <summary>Starts the game against the server and runs it through the login.</summary>
		static User StartLoggedIn(string dir, int port)
		{
			Start(dir, port);
			return LoggedIn();
		}

		static User LoggedIn()
		{
			// Twenty frames are allowed for the login round trip; if the user isn't authenticated
			// by then, the test fails.
			Engine.Run(20);
			Assert.True(Service<UserService>().IsCurrentUserAuthenticated);
			return Service<UserService>().CurrentUser;
		}

		[Fact]
		public void AnAnonymousUserIsCreatedAndTheNextStartLogsInWithIt()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			// Disposing the server at the end of the block stops it, after both runs.
			using (Server.Start(port))
			{
				Fresh.Run(() =>
				{
					var log = new List<string>();
					Debug.Logged += (type, text) => log.Add(text);
					var user = StartLoggedIn(dir, port);
					Assert.True(user.IsAnonymous);
					// The id is stored locally under this key, which is how the second run can log
					// in as the same user.
					Assert.True(KeyValueStorage.TryGetValue("PCUB_user_id", out long stored));
					Assert.Equal(user.FenbeLioID, stored);
					Assert.Contains(log, l => l.StartsWith("FB:FenbeLio | LoggedIn as") && l.Contains("IsAuth:True"));
					Assert.Contains("RemoteConfigService payload loaded successfully", log);
					// The Settings screen shows the ID.
					var settings = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings);
					// The only user this fresh server has created is shown as ID 1.
					Assert.Equal("ID: 1", settings.GetComponentInChildren<FenbeLioIDDisplay>().GetComponent<UnityEngine.UI.Text>().text);
				});
				Fresh.Run(() =>
				{
					var log = new List<string>();
					Debug.Logged += (type, text) => log.Add(text);
					Start(dir, port);
					Engine.Run(1);
					// After one frame the manager already holds the stored id, before any login
					// completes.
					long stored = TIRPCubedManager.Instance.FenbeLioID;
					Assert.NotEqual(0, stored);
					Assert.Equal(stored, LoggedIn().FenbeLioID);
					// No create request is logged, so the second run logs in with the stored user
					// instead of making a new one.
					Assert.DoesNotContain(log, l => l.Contains("/user/login/create"));
				});
			}
		}

		[Fact]
		public void TheServersGameDataReplacesTheBundledOneOverlappingRequestsCompleteAndAFailedDownloadKeepsIt()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			var gameData = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "game_data.json")));
			// Adds a "ServerOnly" entry to a copy of the bundled data. The server serves this
			// copy, so the key appears only when the server's data was loaded.
			gameData["results"].AsArray().Add(new JsonObject { ["name"] = "ServerOnly", ["pattern"] = new JsonArray(new JsonArray("Key"), new JsonArray("x")) });
			var file = Path.Combine(dir, "server_game_data.json");
			File.WriteAllText(file, gameData.ToJsonString());
			using (Server.Start(port, file))
			{
				Fresh.Run(() =>
				{
					StartLoggedIn(dir, port);
					Assert.True(GameLoader.Instance.GameConfigData.ContainsKey("ServerOnly"));
					var remoteConfig = Service<RemoteConfigService>();
					// Both requests are made before any frame runs, so they overlap; each must
					// still succeed.
					var first = remoteConfig.RequestLatestConfig(false);
					var second = remoteConfig.RequestLatestConfig(false);
					Engine.Run(2);
					Assert.True(first.IsSuccessful && second.IsSuccessful);
				});
			}
			// This run is outside the using block, so the server is gone and the download fails.
			Fresh.Run(() =>
			{
				var log = new List<string>();
				Debug.Logged += (type, text) => log.Add(text);
				Start(dir, port);
				Engine.Run(200);
				Assert.Contains("RemoteConfigService failed to load config from cache", log);
				// With the download failed and the cache unreadable, the bundled data is used,
				// which has no "ServerOnly" entry.
				Assert.False(GameLoader.Instance.GameConfigData.ContainsKey("ServerOnly"));
			});
		}

		/// <summary>DCInboxHandler pays and marks read only with ClickerGameController: the mark is made here.</summary>
		/// <summary>A reward sent while playing is fetched on resume and shown; closing its popup pays it
		/// once and marks it read, so the next resume fetches nothing. Two resumes in a row start two
		/// polls of the inbox: the message is still shown and paid once.</summary>
		[Fact]
		public void AnInboxRewardIsFetchedOnResumeShownAndPaidOnceClosed()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				using (var server = Server.Start(port))
				{
					Player.Scenes.ServerPort = port;
					var game = GameCoreTests.Play(dir);
					// The reward is sent once login has given the user's id.
					server.SendMessage(LoggedIn().FenbeLioID, "CurrencyReward", new JsonObject { ["title"] = "Gift", ["text"] = "For you", ["PC"] = 25 });
					var inbox = Service<MessagingService>();
					Assert.Empty(inbox.AllMessages);
					// Two pause and resume pairs start two inbox polls.
					foreach (bool paused in new[] { true, false, true, false }) Engine.SendApplicationMessage("OnApplicationPause", paused);
					Engine.Run(5);
					// Even with two polls there is only one message, shown in one popup.
					Assert.Equal("CurrencyReward", Assert.Single(inbox.AllMessages).Subtype);
					var popup = UnityEngine.Object.FindObjectOfType<DCInboxPopup>();
					Assert.Equal(("Gift", "For you", "25"), (popup.TitleText.text, popup.MessageText.text, popup.PremiumCurrencyText.text));
					// Nothing is paid while the popup is still open.
					Assert.Equal(0, game.CurrentGoldTotal);

					GameCoreTests.Tap(popup.Popup, "Close");
					Engine.Run(5);
					Assert.False(popup.Popup.gameObject.activeSelf);
					Assert.Equal(25, game.CurrentGoldTotal);
					// Another resume polls again; the message was marked read on close, so nothing
					// comes back.
					Engine.SendApplicationMessage("OnApplicationPause", false);
					Engine.Run(5);
					Assert.Empty(inbox.AllMessages);
				}
			});
		}

		[Fact]
		public void TheInboxEventTakesAScoreAndReadsBackItsRankAndReward()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				using (var server = Server.Start(port))
				{
					var user = StartLoggedIn(dir, port);
					// One reward tier covers ranks 1 to 10 and pays 100 of item type 1.
					var rewards = new JsonArray(new JsonObject { ["lb_min_rank"] = 1, ["lb_max_rank"] = 10, ["items"] = new JsonArray(new JsonObject { ["type"] = 1, ["amount"] = 100 }) });
					// The event began a day ago and ends in six days, so it is current now.
					long id = server.AddEvent(new JsonObject { ["name"] = "Spring" }, DateTime.UtcNow.AddDays(-1), DateTime.UtcNow.AddDays(6), rewards);
					// The message carries the event id, which is how the inbox refresh finds the
					// event.
					server.SendMessage(user.FenbeLioID, null, new JsonObject(), id);
					Service<MessagingService>().RefreshMessages();
					Engine.Run(2);
					var events = Service<LimitedTimeEventService>();
					events.RefreshInboxEvents();
					Engine.Run(2);
					var lte = Assert.Single(events.CurrentEvents.Values);
					Assert.Equal("Spring", lte.Data["name"]);

					events.SubmitScoreForEvent(lte, 500);
					Engine.Run(2);
					var lower = events.SubmitScoreForEvent(lte, 300);
					Engine.Run(2);
					// The lower 300 doesn't replace the 500: it isn't a high score, the highest
					// stays 500, and the only entrant ranks 1.
					var kept = lower.Data.Submissions.Single();
					Assert.False(kept.IsHighScore);
					Assert.Equal(500, kept.HighestScore);
					Assert.Equal(1, kept.Rank);

					var ranked = events.GetRankedRewardData(lte);
					Engine.Run(2);
					Assert.Equal(1, ranked.Data.Rank);
					// Rank 1 falls in the 1 to 10 tier, so the reward is the 100 set above.
					Assert.Equal(100, ranked.Data.Reward.Items.Single().Quantity);
				}
			});
		}

		[Fact]
		public void AFriendsPublicStateIsFetched()
		{
			var friendDir = Fresh.NewDataFolder();
			var dir = Fresh.NewDataFolder();
			// The runs are separate, so the friend's id is passed to the second run through a file
			// in the friend's folder.
			var idFile = Path.Combine(friendDir, "id");
			int port = Fresh.FreePort();
			using (Server.Start(port))
			{
				Fresh.Run(() =>
				{
					var friend = StartLoggedIn(friendDir, port);
					var sent = Service<PublicUserStateService>().SetCurrentUserState("{\"capsule\":3}");
					Engine.Run(2);
					Assert.True(sent.Data);
					File.WriteAllText(idFile, friend.FenbeLioID.ToString());
				});
				Fresh.Run(() =>
				{
					StartLoggedIn(dir, port);
					long friendId = long.Parse(File.ReadAllText(idFile));
					var fetched = Service<PublicUserStateService>().FetchStates(new List<long> { friendId });
					Engine.Run(2);
					var state = Assert.Single(fetched.Data);
					Assert.Equal(friendId, state.UserID);
					Assert.Equal("{\"capsule\":3}", state.State);
				});
			}
		}

		[Fact]
		public void TheServerTimeIsTakenAtStart()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				using (Server.Start(port))
				{
					// Taken before the start, so the server's time must fall between this and the
					// check below.
					long before = DateTimeOffset.UtcNow.ToUnixTimeSeconds();
					StartLoggedIn(dir, port);
					var time = Service<TimeService>();
					Assert.Equal(TimeService.Reliability.TimeReliable, time.ServerTimeReliability);
					Assert.InRange(time.LastServerTimeRaw, before, DateTimeOffset.UtcNow.ToUnixTimeSeconds());
				}
			});
		}
	}
}
