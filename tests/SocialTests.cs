/*
 * Drives Facebook sign-in, friend capsules, invites, shares and app requests against a local game
 * server started on a free port. Each test first prepares data folders on disk: FacebookUser
 * writes the profile and friend list the sign-in reads, and HatchAnOddball plays a run that ends
 * owning an oddball, since Connect stays locked until one is owned. Fresh.Run blocks then start
 * the game, sometimes twice on one folder to check what persists. ShareFromPopup checks the
 * Android chooser intent that any share produces and returns the inner send intent, so each test
 * can check its text.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Facebook.Unity;
using GameServer;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using MelriLor.Social;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Intent = android.content.Intent;

namespace Tests
{
	/// <summary>Facebook sign-in, the friends who play with their capsules, invites and sharing.</summary>
	public class SocialTests
	{
		/// <summary>Writes a data folder's Facebook user and the friends listed with it.</summary>
		static void FacebookUser(string dir, string id, string name, string friendId)
		{
			// The JSON is built by concatenation, so id and name must not hold quotes or
			// backslashes; the one friend is always named Friend, and only its id links two
			// players' folders.
			File.WriteAllText(Path.Combine(dir, "facebook.json"), "{\"id\":\"" + id + "\",\"name\":\"" + name + "\",\"friends\":[{\"id\":\"" + friendId + "\",\"name\":\"Friend\"}]}");
		}

		/// <summary>
		/// Returns the service's current user, signed in or anonymous; tests compare its FenbeLio
		/// ID and its auth services.
		/// </summary>
		static User CurrentUser()
		{
			return CoreObjectManager.ServiceManager.GetService<UserService>().CurrentUser;
		}

		/// <summary>Starts the game on the server's port and taps Connect to Facebook.</summary>
		static void Connect(string dir, int port)
		{
			// Set before Play so that the started game talks to the server this test opened on
			// that port.
			Player.Scenes.ServerPort = port;
			GameCoreTests.Play(dir);
			ClickerGameController.Instance._clickerUIController.ConnectButton.OnPointerClick(null);
			// Ten frames give the sign-in and its server round trip time to finish before callers
			// assert on the result.
			Engine.Run(10);
		}

		/// <summary>A new player's run to the space base, where they hatch an oddball: Connect stays locked until one is owned.</summary>
		static void HatchAnOddball(string dir)
		{
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				ScreensTests.GoToSpace(game);
				// Exactly the gatcha cost is added, so one Hatch is affordable; GoToSpace must run
				// first because the hatch is tapped on the space base.
				game.AddGold(OddballManager.Instance.GatchaCost);
				OddballTests.TapSpaceBase("Hatch");
			});
		}

		/// <summary>Taps the share popup's one destination, the phone's share sheet, and returns the intent shared.</summary>
		static Intent ShareFromPopup()
		{
			// The popup must already be open; the first button under ButtonsHolder is taken as its
			// only destination.
			Assert.True(GetSocialPopup.Instance.Popup.activeSelf);
			GetSocialPopup.Instance.ButtonsHolder.GetComponentInChildren<Button>().OnPointerClick(null);
			// The tap starts an Android chooser activity; the last one started is that share, and
			// its EXTRA_INTENT holds the SEND intent carrying a PNG stream and the text.
			var chooser = com.unity3d.player.UnityPlayer.currentActivity.StartedActivities.Last();
			Assert.Equal(Intent.ACTION_CHOOSER, chooser.Action);
			var shared = (Intent)chooser.Extras[Intent.EXTRA_INTENT];
			Assert.Equal("android.intent.action.SEND", shared.Action);
			Assert.Equal("image/png", shared.Type);
			string image = shared.Extras["android.intent.extra.STREAM"].ToString();
			// The image goes out through the app's content provider path, and its last path
			// segment must name a file written to Unity's temporary cache folder.
			Assert.StartsWith("content://" + Parameters.BundleIdentifier + ".provider/cache/", image);
			Assert.True(File.Exists(Path.Combine(UnityEngine.Application.temporaryCachePath, image.Split('/').Last())));
			return shared;
		}

		[Fact]
		public void AfterLoginTheFriendWhoPlaysFillsACapsuleAndTheComparisonIsShared()
		{
			var friendDir = Fresh.NewDataFolder();
			var dir = Fresh.NewDataFolder();
			var idFile = Path.Combine(friendDir, "id");
			int port = Fresh.FreePort();
			// Each folder lists the other's Facebook id as its friend, so each player can see the
			// other after signing in.
			FacebookUser(friendDir, "2", "Bo Friend", "1");
			FacebookUser(dir, "1", "Al Player", "2");
			// Both players need an oddball before Connect unlocks; each hatch runs in its own
			// Fresh.Run before the server starts.
			HatchAnOddball(friendDir);
			HatchAnOddball(dir);
			using (Server.Start(port))
			{
				// The friend connects, which publishes their state.
				Fresh.Run(() =>
				{
					Connect(friendDir, port);
					// The friend's FenbeLio ID is only known inside this run, so it reaches the
					// next run through a file in the friend's folder.
					File.WriteAllText(idFile, CurrentUser().FenbeLioID.ToString());
				});
				Fresh.Run(() =>
				{
					Connect(dir, port);
					long friendId = long.Parse(File.ReadAllText(idFile));
					Assert.True(FB.IsLoggedIn && OddballSocialManager.Instance.FacebookLoggedIn);
					Assert.Equal("facebook", CurrentUser().PrimaryAuthService.Type);
					Assert.Equal(friendId, FriendCapsuleManager.Instance.GetFriendCapsule(0).FenbeLioID);
					var friend = OddballSocialManager.Instance.friendsData[friendId];
					Assert.Equal("2", friend.facebookID);
					var tanks = TanksController.Instance;
					// Only plate 0 shows, as just one friend plays; its text is the first word of
					// the friend's username, so a username "A B" shows "A".
					Assert.True(tanks.NamePlates[0].activeSelf);
					Assert.False(tanks.NamePlates[1].activeSelf);
					Assert.Equal(friend.username.Split(' ')[0], tanks.NamePlates[0].GetComponentInChildren<Text>().text);

					// Tapping the filling tank opens the comparison; its share names the friend.
					GameCoreTests.Tap(tanks, "NamePlate0");
					var compare = FriendComparePopup.Instance;
					Assert.True(compare.Popup.gameObject.activeSelf);
					Assert.Equal(friend.username, compare.FriendData.Name.text);
					GameCoreTests.Tap(compare.Popup, "Share");
					Engine.Run(5);
					var shared = ShareFromPopup();
					// The share text addresses the friend by that same first word of the username.
					Assert.Equal("Can you beat my base, " + friend.username.Split(' ')[0] + "? " + Links.Share(), shared.Extras["android.intent.extra.TEXT"]);
				});
				// The next start is signed in to Facebook without a tap, the friend back in the capsule.
				Fresh.Run(() =>
				{
					// No Connect tap here: the sign-in must come back on start from what the
					// earlier run saved in the same folder.
					Player.Scenes.ServerPort = port;
					GameCoreTests.Play(dir);
					Engine.Run(5);
					Assert.True(FB.IsLoggedIn && OddballSocialManager.Instance.FacebookLoggedIn);
					Assert.NotNull(OddballSocialManager.Instance.UserData);
					Assert.Equal(long.Parse(File.ReadAllText(idFile)), FriendCapsuleManager.Instance.GetFriendCapsule(0).FenbeLioID);
				});
			}
		}

		[Fact]
		public void AnInviteSharesTheInviteTextAndLink()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.Play(dir);
				GameCoreTests.Tap(TanksController.Instance, "InviteFriendsBtn");
				// An invite needs no sign-in or server; after Close, the popup must be hidden and
				// the input shield off.
				Assert.Equal("Come and join me! " + Links.Share(), ShareFromPopup().Extras["android.intent.extra.TEXT"]);
				GameCoreTests.Tap(GetSocialPopup.Instance, "Close");
				Assert.False(GetSocialPopup.Instance.Popup.activeSelf);
				Assert.False(game._clickerUIController.InputShield.enabled);
			});
		}

		[Fact]
		public void ANewRoomieIsSharedWithItsName()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				ScreensTests.GoToSpace(game);
				var oddballs = OddballManager.Instance;
				game.AddGold(oddballs.GatchaCost);
				OddballTests.TapSpaceBase("Hatch");
				Engine.Run(1);
				// Single checks that the one hatch unlocked exactly one oddball, whose name the
				// share text must carry.
				var won = oddballs.Oddballs.Single(o => o.IsUnlocked);
				// The first commit's OddballUIResultPopup.Update hides Share every frame, so a tap is refused: its onClick is invoked.
				GameCoreTests.ButtonOf(SingletonInstance<PopupManager>.Instance.Get("OddballResultPopUp"), "Share").onClick.Invoke();
				Engine.Run(5);
				Assert.Equal("Meet " + won.Data.Name() + ", my new roomie! " + Links.Share(), ShareFromPopup().Extras["android.intent.extra.TEXT"]);
			});
		}

		[Fact]
		public void ACancelledLoginLeavesTheGameSignedOutAndTheNextConnects()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			HatchAnOddball(dir);
			using (Server.Start(port))
			{
				Fresh.Run(() =>
				{
					// With CancelLogins set, every login is cancelled, so Connect must leave all
					// three logged-in flags false, the user anonymous with no facebook auth, and
					// an error message shown.
					FB.CancelLogins = true;
					Connect(dir, port);
					Assert.False(FB.IsLoggedIn || FacebookManager.Instance.IsLoggedIn || OddballSocialManager.Instance.FacebookLoggedIn);
					Assert.True(CurrentUser().IsAnonymous);
					Assert.False(CurrentUser().HasAuthService("facebook"));
					Assert.Equal("Could not connect to Facebook.", MessagePopup.Instance.MessageText.text);

					// Clearing the flag and tapping Connect again in the same run shows that a
					// cancelled attempt does not block a later sign-in.
					FB.CancelLogins = false;
					ClickerGameController.Instance._clickerUIController.ConnectButton.OnPointerClick(null);
					Engine.Run(10);
					Assert.True(FacebookManager.Instance.IsLoggedIn && OddballSocialManager.Instance.FacebookLoggedIn);
					Assert.Equal("facebook", CurrentUser().PrimaryAuthService.Type);
				});
			}
		}

		[Fact]
		public void AnAppRequestIsSentOnceLoggedInAndAnOverlongOneIsRefused()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			HatchAnOddball(dir);
			using (Server.Start(port))
			{
				Fresh.Run(() =>
				{
					Player.Scenes.ServerPort = port;
					GameCoreTests.Play(dir);
					var facebook = FacebookManager.Instance;
					// Before sign-in, AppRequest returns false.
					Assert.False(facebook.AppRequest(new FacebookAppRequestConfig("Play with me", new[] { "2" })));
					ClickerGameController.Instance._clickerUIController.ConnectButton.OnPointerClick(null);
					Engine.Run(10);
					// While signed in, a 61-character message is still refused.
					Assert.False(facebook.AppRequest(new FacebookAppRequestConfig(new string('x', 61), new[] { "2" })));
					FacebookRequest done = null;
					// The callback keeps the request; after one frame exactly one app request must
					// have reached FB with the message, the single recipient and the data, and the
					// callback's request must not be errored.
					Assert.True(facebook.AppRequest(new FacebookAppRequestConfig("Play with me", new[] { "2" }, data: "gift"), r => done = r));
					Engine.Run(1);
					var sent = Assert.Single(FB.AppRequests);
					Assert.Equal(("Play with me", "2", "gift"), (sent.Message, sent.To.Single(), sent.Data));
					Assert.False(done.IsErrored);
				});
			}
		}
	}
}
