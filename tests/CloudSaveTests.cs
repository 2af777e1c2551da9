using System.Linq;
using System.Text;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using MelriLor.Core.Storage;
using UnityEngine;
using Xunit;

namespace Tests
{
	/// <summary>Google Play sign-in, the cloud save shared by two phones, its conflict popup, achievements.</summary>
	public class CloudSaveTests
	{
		/// <summary>Starts the game on a phone whose saved games live in cloud.</summary>
		static ClickerGameController Play(string dir, string cloud)
		{
			PlayGamesPlatform.CloudFolder = cloud;
			return GameCoreTests.Play(dir);
		}

		/// <summary>Taps Settings and returns the screen's controller.</summary>
		static AboutController OpenSettings(ClickerGameController game)
		{
			return GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings).GetComponent<AboutController>();
		}

		/// <summary>The profile in the cloud save, read as the game reads it.</summary>
		static string CloudProfile()
		{
			string profile = null;
			var client = PlayGamesPlatform.Instance.SavedGame;
			client.OpenWithManualConflictResolution("DoomsdayClickerSaveFile", DataSource.ReadCacheOrNetwork, true, null,
				(status, metadata) => client.ReadBinaryData(metadata, (s, data) => profile = Encoding.UTF8.GetString(data)));
			return profile;
		}

		[Fact]
		public void GooglePlayButtonSignsIn()
		{
			string dir = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Assert.False(game._clickerUIController.InputShield.enabled);
			});
		}

		[Fact]
		public void CloudSaveLoadsOnANewPhone()
		{
			string phone = Fresh.NewDataFolder(), newPhone = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(phone, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				game.AddCash(1000);
				Engine.Run(1);
				// Buying a room saves, to the cloud too.
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Engine.Run(3);
			});
			Fresh.Run(() =>
			{
				var game = Play(newPhone, cloud);
				string guid = game.ProfileGUID;
				GameCoreTests.Tap(OpenSettings(game), "SavedGames");
				Engine.Run(3);
				var popup = CloudConflictResolutionPopup.Instance;
				Assert.True(popup.Popup.gameObject.activeSelf);
				GameCoreTests.Tap(popup.Popup.transform.Find("Server"), "Keep");
				Engine.Run(3);
				Assert.NotEqual(guid, game.ProfileGUID);
				Assert.True(GameCoreTests.Room(1).Controller.IsPurchased);
				Assert.True(game.LifeTimeEarnings >= 1000);
				string json;
				KeyValueStorage.TryGetValue("Profile", out json);
				Assert.Contains(game.ProfileGUID, json);
			});
		}

		[Fact]
		public void BuyingASectorUnlocksItsAchievementOnGooglePlayAndAsksForARating()
		{
			string dir = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(dir, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				// A player past the tutorial that opens the other locations, with the price of the next.
				TutorialManager.Instance.Unlock(TutorialManager.Unlockable.Enviroments);
				game._clickerUIController.RefreshButtons();
				game.AddCash(1e13);
				// To the next location: the swipe's animation events swap the screens and end it.
				game.arrowSelector.NextButton.OnPointerClick(null);
				Engine.Run(10);
				Assert.Equal(1, SingletonInstance<Sector>.Instance.SectorIndex);
				SingletonInstance<Sector>.Instance.SectorUI.PurchaseButton.OnPointerClick(null);
				Engine.Run(3);
				Assert.Equal(new[] { "ACHIEVEMENT_ID_ENVIRONMENT_1" }, PlayGamesPlatform.Instance.Reported.Keys.ToArray());
				Assert.Equal(100, PlayGamesPlatform.Instance.Reported["ACHIEVEMENT_ID_ENVIRONMENT_1"]);
				// Two seconds after the first sector bought, the game asks for a rating.
				var rate = SingletonInstance<RateGamePopup>.Instance.Popup;
				Assert.False(rate.gameObject.activeSelf);
				Engine.Run(20);
				Assert.True(rate.gameObject.activeSelf);
			});
		}

		/// <summary>Lifetime earnings are checked ten seconds after the start (a start against the
		/// server is ready before then): the player who signed in from Settings before is signed in
		/// silently by then.</summary>
		[Fact]
		public void AfterASignInAndARestartLifetimeEarningsAreReported()
		{
			string dir = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			Fresh.Run(() =>
			{
				var game = Play(dir, cloud);
				game.AddCash(2e6);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Engine.Quit();
			});
			using (GameServer.Server.Start(port))
			{
				Fresh.Run(() =>
				{
					Player.Scenes.ServerPort = port;
					Play(dir, cloud);
					Engine.Run(100);
					Assert.Equal(100, PlayGamesPlatform.Instance.Reported[GPGSIds.achievement_garage]);
				});
			}
		}

		[Fact]
		public void TwoPhonesWritingTheSavedGameAskWhichToKeep()
		{
			string phone = Fresh.NewDataFolder(), otherPhone = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(phone, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Engine.Run(3);
				// While this phone has the saved game open, the other phone, further on, saves to it.
				Fresh.Run(() =>
				{
					var other = Play(otherPhone, cloud);
					GameCoreTests.Tap(OpenSettings(other), "GooglePlay");
					other.AddCash(5000);
					Engine.Run(1);
					GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
					GameCoreTests.Room(2).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
					Engine.Run(3);
				});
				string guid = game.ProfileGUID;
				game.AddCash(1000);
				Engine.Run(1);
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Engine.Run(3);
				// The next save opens the saved game again and finds both versions.
				Engine.SendApplicationMessage("OnApplicationPause", true);
				Engine.Run(3);
				var popup = CloudConflictResolutionPopup.Instance;
				Assert.True(popup.Popup.gameObject.activeSelf);
				Assert.True(popup.ServerProfile.Profile.LifetimeEarnings > popup.LocalProfile.Profile.LifetimeEarnings);
				GameCoreTests.Tap(popup.Popup.transform.Find("Local"), "Keep");
				Engine.Run(3);
				Assert.Equal(guid, game.ProfileGUID);
				Assert.False(GameCoreTests.Room(2).Controller.IsPurchased);
				string json;
				KeyValueStorage.TryGetValue("Profile", out json);
				Assert.Contains(guid, json);
			});
		}

		[Fact]
		public void CloudSaveBehindThePhoneIsOverwrittenNotOffered()
		{
			string phone = Fresh.NewDataFolder(), newPhone = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = Play(phone, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Engine.Run(3);
				Engine.SendApplicationMessage("OnApplicationPause", true);
				Engine.Run(3);
			});
			Fresh.Run(() =>
			{
				var game = Play(newPhone, cloud);
				game.AddCash(5000);
				Engine.Run(1);
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Engine.Run(3);
				Engine.SendApplicationMessage("OnApplicationPause", true);
				Engine.Run(3);
				Assert.False(CloudConflictResolutionPopup.Instance.Popup.gameObject.activeSelf);
				Assert.Contains(game.ProfileGUID, CloudProfile());
			});
		}

		[Fact]
		public void QuitWaitsForTheCloudSave()
		{
			string dir = Fresh.NewDataFolder(), cloud = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				// Signed out, nothing holds the quit.
				var game = Play(dir, cloud);
				game._clickerUIController.OnQuitConfirmed();
				Engine.Run(2);
				Assert.True(Engine.QuitRequested);
			});
			Fresh.Run(() =>
			{
				var game = Play(dir, cloud);
				GameCoreTests.Tap(OpenSettings(game), "GooglePlay");
				Engine.Run(3);
				game._clickerUIController.OnQuitConfirmed();
				Engine.Run(3);
				Assert.True(Engine.QuitRequested);
				Assert.Contains(game.ProfileGUID, CloudProfile());
			});
		}
	}
}
