/*
 * Drives the game's first-run lessons, settings screen, audio toggles, popups and area arrows
 * through simulated taps and frame steps, and checks what each one changes. The helpers build on
 * one another: TapLesson waits for the lesson's continue button and taps it, ReadLessonsUntil
 * repeats that until a given lesson is complete, PlayFirstDoomsday uses both to reach the first
 * doomsday, and GoToSpace goes on from there to the space base. Each test starts from a new data
 * folder, and the tests that call Fresh.Run twice on the same folder check what a second start
 * reads back from the first. Taps go straight to OnPointerClick with a null event, and time moves
 * only through Engine.Run or Engine.RunFrame.
 */
using System.Linq;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The first-run lessons, the settings (about) screen, sound and music, moving between the areas.</summary>
	public class ScreensTests
	{
		/// <summary>Taps the lesson's text on, once its button shows and can be tapped.</summary>
		static void TapLesson()
		{
			var button = TutorialManager.Instance.Popup.TapToContinueButton.GetComponent<Button>();
			// Waits at most 20 frames for the button to become tappable, then taps whatever its
			// state; Unity's Button ignores a click while not interactable, so a missed tap
			// surfaces in the caller's later assertions.
			for (int i = 0; i < 20 && !button.IsInteractable(); i++) Engine.RunFrame();
			button.OnPointerClick(null);
		}

		/// <summary>Taps the lessons on until the one of this type is read.</summary>
		internal static void ReadLessonsUntil(Tutorial.TutorialType type)
		{
			// Capped at ten taps so that a lesson which never completes fails the assertion below
			// instead of looping forever; earlier lessons in the queue are read on the way, one
			// line per tap.
			for (int i = 0; i < 10 && !TutorialManager.Instance.IsComplete(type); i++) TapLesson();
			Assert.True(TutorialManager.Instance.IsComplete(type));
		}

		/// <summary>Plays the lessons to the first doomsday: the red button's tap on the screen the
		/// CauseDoomsday lesson opens, then the clips that end it and bring on DoomsdayIntro, read too.</summary>
		internal static void PlayFirstDoomsday(ClickerGameController game)
		{
			var lessons = TutorialManager.Instance;
			// Lifts the lifetime upgrade count to at least 280 before reading on to
			// UnlockDoomsday; Math.Max leaves a higher count alone, so 300 stays 300 while 12
			// becomes 280.
			game.LifeTimeUpgrades = System.Math.Max(game.LifeTimeUpgrades, 280);
			ReadLessonsUntil(Tutorial.TutorialType.UnlockDoomsday);
			// Five frames let CauseDoomsday become the current lesson and its doomsday screen
			// open.
			Engine.Run(5);
			Assert.Equal(Tutorial.TutorialType.CauseDoomsday, lessons.CurrentTutorial.Type);
			var screen = Object.FindObjectOfType<DoomsdayScreenController>();
			Assert.True(screen.NUFEvent);

			// Its two lines read, the lesson opens the cover; the red button's tap is the first doomsday.
			TapLesson();
			TapLesson();
			Engine.Run(5);
			// The red button is picked by name from the screen's buttons; First throws if none has
			// that name.
			screen.GetComponentsInChildren<Button>().First(b => b.name == "RedButton").OnPointerClick(null);
			// Straight after the tap the game's CanvasGroup no longer takes input, and it must be
			// interactable again by the end of this helper.
			Assert.False(game.GetComponent<CanvasGroup>().interactable);
			// The lesson's own doomsday keeps the run; the doomsday's clips then end it and start DoomsdayIntro.
			Assert.Equal(0, game.LifeTimeResets);
			// Allows up to 300 frames for the doomsday clips to finish and DoomsdayIntro to start,
			// after which CauseDoomsday must count as complete.
			for (int i = 0; i < 300 && !lessons.IsInProgress(Tutorial.TutorialType.DoomsdayIntro); i++) Engine.RunFrame();
			Assert.True(lessons.IsComplete(Tutorial.TutorialType.CauseDoomsday));
			ReadLessonsUntil(Tutorial.TutorialType.DoomsdayIntro);
			Engine.Run(5);
			Assert.True(game.GetComponent<CanvasGroup>().interactable);
		}

		/// <summary>Plays the lessons to the rocket, as a new game does, takes it to the space base and reads its lesson.</summary>
		internal static void GoToSpace(ClickerGameController game)
		{
			PlayFirstDoomsday(game);
			// Sets the count to exactly 450 rather than taking a maximum, then reads on to
			// UnlockSpace; ten frames after the rocket tap give the move time to play before the
			// GoToSpace lesson is read.
			game.LifeTimeUpgrades = 450;
			ReadLessonsUntil(Tutorial.TutorialType.UnlockSpace);
			game.arrowSelector.RocketButton.OnPointerClick(null);
			Engine.Run(10);
			ReadLessonsUntil(Tutorial.TutorialType.GoToSpace);
		}

		static Button SettingsButton(Popup screen, string name)
		{
			// Passing true also searches inactive children, so buttons on hidden parts of a popup
			// are found; First takes the earliest match in hierarchy order.
			return screen.GetComponentsInChildren<Button>(true).First(b => b.name == name);
		}

		[Fact]
		public void FirstLessonStartsOnANewGameEndsWhenTheFirstRoomIsBoughtAndStaysDone()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				// Play rather than PlayBought, so room 0 starts unbought, which this lesson
				// checks.
				GameCoreTests.Play(dir);
				Engine.Run(5);
				var lessons = TutorialManager.Instance;
				Assert.Equal(Tutorial.TutorialType.FirstRoom, lessons.CurrentTutorial.Type);
				Assert.True(lessons.Popup.gameObject.activeSelf);
				Assert.False(GameCoreTests.Room(0).Controller.IsPurchased);

				// Its two lines read, the lesson waits for the room.
				TapLesson();
				TapLesson();
				Engine.Run(1);
				Assert.False(lessons.Popup.gameObject.activeSelf);
				Assert.False(lessons.IsComplete(Tutorial.TutorialType.FirstRoom));

				// Buying room 0 is what completes FirstRoom; one frame later no lesson is current.
				GameCoreTests.Room(0).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Engine.Run(1);
				Assert.True(lessons.IsComplete(Tutorial.TutorialType.FirstRoom));
				Assert.Null(lessons.CurrentTutorial);
			});
			Fresh.Run(() =>
			{
				// The second start on the same folder shows the completed lesson was saved: it is
				// still complete and its popup stays closed.
				GameCoreTests.Play(dir);
				Engine.Run(3);
				Assert.True(TutorialManager.Instance.IsComplete(Tutorial.TutorialType.FirstRoom));
				Assert.Null(TutorialManager.Instance.CurrentTutorial);
				Assert.False(TutorialManager.Instance.Popup.gameObject.activeSelf);
			});
		}

		[Fact]
		public void ThreeRoomsBoughtOpenTheBoostScreen()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.Play(dir);
				// With 500 cash on a new game, the three rooms bought below are all affordable, as
				// the count of three unlocked generators confirms.
				game.AddCash(500);
				Engine.Run(1);
				for (int i = 0; i < 3; i++) GameCoreTests.Room(i).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				Assert.Equal(3, CurrencyGeneratorManager.Instance.NumGeneratorsUnlocked);
				// Once UnlockPressureGauge has been read, the launcher at index 1 must be enabled.
				ReadLessonsUntil(Tutorial.TutorialType.UnlockPressureGauge);
				Assert.True(game._clickerUIController.Buttons[1].Button.interactable);
			});
		}

		[Fact]
		public void TheDoomsdayLessonsLeadToTheFirstDoomsdayAndOpenTheSettings()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				// The settings launcher is found by casting its button type to an index into
				// Buttons; it stays disabled until the first doomsday.
				var settings = game._clickerUIController.Buttons[(int)ClickerUIController.ClickerButtonType.Settings].Button;
				Assert.False(settings.interactable);
				PlayFirstDoomsday(game);
				Assert.True(settings.interactable);
			});
		}

		[Fact]
		public void ReadingTheSpaceLessonShowsTheRocketToTheSpaceBaseAndItsLesson()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				GoToSpace(game);
				Assert.Equal(ClickerGameController.GameMainState.SpaceBase, game.MainState);
				Assert.True(game.arrowSelector.ScrollingContent.SpaceBase.activeSelf);

				// An incident breaks out in room 0 while the player stays there; back by the Next arrow, it is
				// tapped down and the room plays on.
				for (int i = 0; i < 250 && IncidentsManager.Instance.Incidents.Count == 0; i++) Engine.RunFrame();
				// Assert.Single fails if no incident or more than one broke out within the 250
				// frames.
				var incident = Assert.Single(IncidentsManager.Instance.Incidents);
				// The Next arrow takes the player from the space base back to Earth, which ten
				// frames later is the main state.
				game.arrowSelector.NextButton.OnPointerClick(null);
				Engine.Run(10);
				Assert.Equal(ClickerGameController.GameMainState.Earth, game.MainState);
				var room = GameCoreTests.Room(0);
				Assert.True(room.RoomIncident.Active);
				var trigger = room.GetComponentInChildren<RoomIncidentTrigger>().GetComponent<Button>();
				// MaxHealth taps bring the incident down, so the room takes buys again; the single
				// buy below must then add exactly one lifetime upgrade.
				for (int i = 0; i < incident.MaxHealth; i++) trigger.OnPointerClick(null);
				game.AddCash(1e6);
				int upgrades = game.LifeTimeUpgrades;
				Assert.True(room.RoomUI.purchasedBuyMoreItems.gameObject.activeInHierarchy);
				room.RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				Assert.Equal(upgrades + 1, game.LifeTimeUpgrades);
			});
		}

		[Fact]
		public void ALauncherOpensItsPopupAgainWithOneTapAfterThePopupsOwnClose()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				GameCoreTests.Play(dir);
				// The same open, close and reopen check runs for each of the three launchers.
				foreach (var button in new[] { ClickerUIController.ClickerButtonType.Settings, ClickerUIController.ClickerButtonType.IAP, ClickerUIController.ClickerButtonType.AdBoost })
				{
					var popup = GameCoreTests.Open(button);
					// Opening a popup plays toggleSoundList and its Close plays selection, as seen
					// through Playing().
					Assert.Contains("toggleSoundList", GameCoreTests.Playing());
					GameCoreTests.Tap(popup, "Close");
					Assert.Contains("selection", GameCoreTests.Playing());
					Assert.False(popup.gameObject.activeSelf);
					// A single Open after the popup's own Close must show it again, so the
					// launcher's state has to follow that close.
					Assert.True(GameCoreTests.Open(button).gameObject.activeSelf);
				}
			});
		}

		[Fact]
		public void SoundAndMusicSettingsSurviveARestart()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				// A room's first star plays its sound; with sound off its next stars play nothing.
				var game = GameCoreTests.PlayBought(dir);
				game.AddCash(10000);
				Engine.Run(1);
				var buyMore = GameCoreTests.Room(0).RoomUI.purchasedBuyMoreItems;
				// One tap on the multi-buy button changes the amount before the buy below; the ten
				// frames that follow let the first star's clip play its levelUpSmall sound.
				GameCoreTests.MultiBuy(game).OnPointerClick(null);
				buyMore.OnPointerClick(null);
				Engine.Run(10);
				Assert.Contains("levelUpSmall", GameCoreTests.Playing());
				var settings = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings);
				var toggles = settings.GetComponentsInChildren<AudioToggle>().Select(t => t.GetComponent<Toggle>()).ToArray();
				Assert.True(toggles.All(t => t.isOn));
				// Every toggle starts on, so one tap each turns sound and music off together.
				foreach (var toggle in toggles) toggle.OnPointerClick(null);
				Assert.False(SoundManager.Instance.IsSoundEnabled());
				Assert.True(MusicManager.Instance.CurrentPlayingEvent.Source.mute);
				GameCoreTests.Tap(settings, "Close");
				Engine.Run(10);
				// Two more buys reach the second star, and with sound off nothing at all is
				// playing after twenty frames.
				buyMore.OnPointerClick(null);
				buyMore.OnPointerClick(null);
				Engine.Run(20);
				Assert.Equal(2, GameCoreTests.Room(0).Controller.CurrentLevel.StarCount);
				Assert.Empty(GameCoreTests.Playing());
			});
			Fresh.Run(() =>
			{
				// The second start reads both settings back as off; tapping each toggle again
				// turns them on.
				GameCoreTests.Play(dir);
				var settings = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings);
				Assert.False(SoundManager.Instance.IsSoundEnabled());
				Assert.True(MusicManager.Instance.CurrentPlayingEvent.Source.mute);
				var toggles = settings.GetComponentsInChildren<AudioToggle>().Select(t => t.GetComponent<Toggle>()).ToArray();
				Assert.True(toggles.All(t => !t.isOn));

				foreach (var toggle in toggles) toggle.OnPointerClick(null);
				Assert.True(SoundManager.Instance.IsSoundEnabled());
				Assert.False(MusicManager.Instance.CurrentPlayingEvent.Source.mute);
			});
		}

		[Fact]
		public void SwitchingSoundOffSilencesALoopingSound()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				// The drone's flight loops until it goes.
				GameCoreTests.PlayBought(dir);
				// Lowering MinUnlocksForIviDrone to 1 lets the drone appear within one frame of a
				// game with one room bought, and its looping flight sound starts.
				FairieManager.Instance.MinUnlocksForIviDrone = 1;
				Engine.Run(1);
				Assert.Contains("droneFlying", GameCoreTests.Playing());
				var settings = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings);
				// Only the Sound toggle is tapped; one frame later the looping sound is gone from
				// Playing().
				settings.GetComponentsInChildren<AudioToggle>().First(t => t.Audio == AudioToggle.AudioSelection.Sound).GetComponent<Toggle>().OnPointerClick(null);
				Engine.Run(1);
				Assert.DoesNotContain("droneFlying", GameCoreTests.Playing());
			});
		}

		[Fact]
		public void AboutScreenShowsTheEarningsAndTheHardResetAsksFirstAndStartsANewProfileThatStays()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				// An amount with cents makes the about screen's formatting checkable: 1234.5 shows
				// as "1,234.50" in both the session and lifetime fields.
				game.AddCash(1234.5);
				Engine.Run(1);
				GameCoreTests.Room(1).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				GameCoreTests.MultiBuy(game).OnPointerClick(null);
				GameCoreTests.Room(0).RoomUI.purchasedBuyMoreItems.OnPointerClick(null);
				string guid = game.ProfileGUID;
				var settings = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Settings);
				Engine.Run(1);
				var about = settings.GetComponent<AboutController>();
				Assert.Equal("1,234.50", about.SessionEarnings.text);
				Assert.Equal("1,234.50", about.LifetimeEarnings.text);
				Assert.Equal("1", about.TotalResets.text);

				// The confirm popup is fetched before Reset is tapped, so that it can be seen to
				// open and to close.
				var confirm = SingletonInstance<PopupManager>.Instance.Get("HardReset");
				SettingsButton(settings, "Reset").OnPointerClick(null);
				Assert.True(confirm.gameObject.activeSelf);
				// No closes the confirm popup and leaves lifetime earnings at 1234.5.
				SettingsButton(confirm, "No").OnPointerClick(null);
				Assert.False(confirm.gameObject.activeSelf);
				Assert.Equal(1234.5, game.LifeTimeEarnings);

				SettingsButton(settings, "Reset").OnPointerClick(null);
				// Yes resets the profile at once, before any frame runs, with a new ProfileGUID;
				// the confirm popup is gone after the next frame.
				SettingsButton(confirm, "Yes").OnPointerClick(null);
				// A new profile: the run, the multiplier and the rooms start over.
				Assert.Equal(0, game.CurrentCashTotal);
				Assert.Equal(0, game.LifeTimeEarnings);
				Assert.Equal(1, game.PurchaseMulitplier);
				Assert.Equal(1, GameCoreTests.Room(0).Controller.CurrentCount);
				Assert.False(GameCoreTests.Room(1).Controller.IsPurchased);
				Assert.NotEqual(guid, game.ProfileGUID);
				Engine.Run(1);
				Assert.False(confirm.gameObject.activeSelf);
				Assert.Equal("0.00", about.LifetimeEarnings.text);
			});
			Fresh.Run(() =>
			{
				// It stays after a second start.
				var game = GameCoreTests.Play(dir);
				Assert.Equal(1, GameCoreTests.Room(0).Controller.CurrentCount);
				Assert.Equal(0, GameCoreTests.Room(0).Controller.CurrentLevel.Level);
				Assert.False(GameCoreTests.Room(1).Controller.IsPurchased);
				// Lifetime earnings may be anywhere from 0 to 5, since the reset profile's first
				// room can earn while the game starts.
				Assert.InRange(game.LifeTimeEarnings, 0, 5);
			});
		}

		[Fact]
		public void ALauncherOpensItsPopupHomeClosesItAndTheBackKeyAsksToQuit()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var launcher = GameCoreTests.PlayBought(dir)._clickerUIController.Buttons[(int)ClickerUIController.ClickerButtonType.Upgrades];
				var upgrades = GameCoreTests.Open(ClickerUIController.ClickerButtonType.Upgrades);
				Assert.True(upgrades.gameObject.activeSelf);
				// Home closes the open popup and also turns the launcher's toggle off.
				Object.FindObjectOfType<HomeButton>().GetComponent<Button>().OnPointerClick(null);
				Assert.False(upgrades.gameObject.activeSelf);
				Assert.False(launcher.Button.isOn);

				// With nothing open, the phone's back key asks whether to quit; its Yes quits.
				Input.PressKey(KeyCode.Escape);
				Engine.Run(2);
				Assert.False(Engine.QuitRequested);
				Assert.True(MessagePopup.Instance.Popup.gameObject.activeSelf);
				MessagePopup.Instance.YesButton.GetComponent<Button>().OnPointerClick(null);
				Engine.Run(2);
				Assert.True(Engine.QuitRequested);
			});
		}

		[Fact]
		public void ArrowsShiftRightThenLeftBackToTheFirstArea()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.Play(dir);
				GameCoreTests.Room(0).RoomUI.unpurchasedBuyItems.OnPointerClick(null);
				// Room 0 is bought before the doomsday lessons start, then the count is set to 400
				// before UnlockEnvironment is read.
				PlayFirstDoomsday(game);
				// The arrows show once the lesson that this many rooms bought brings on is read.
				game.LifeTimeUpgrades = 400;
				ReadLessonsUntil(Tutorial.TutorialType.UnlockEnvironment);
				var selector = game.arrowSelector;
				Assert.True(selector.gameObject.activeInHierarchy);

				var sector = SingletonInstance<Sector>.Instance;
				// Next moves to sector 1 and shows the Previous arrow; Previous comes back to
				// sector 0 at the scroll content's default index, with the input shield off again.
				selector.NextButton.OnPointerClick(null);
				Engine.Run(10);
				Assert.Equal(1, sector.SectorIndex);
				Assert.True(selector.PreviousButton.gameObject.activeSelf);

				selector.PreviousButton.OnPointerClick(null);
				Engine.Run(10);
				Assert.Equal(0, sector.SectorIndex);
				Assert.Equal(selector.ScrollingContent.DefaultIndex, selector.ScrollingContent.CurrentIndex);
				Assert.False(game._clickerUIController.InputShield.enabled);
			});
		}
	}
}
