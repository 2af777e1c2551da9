// The screens part of the "Game" scene: the first-run lessons (assets in Resources/Tutorials) and
// their popup, the permissions popup and PermissionsManager, the settings (about) screen with the
// sound and music toggles, the sign-in buttons and the hard reset that asks first, the credits, the
// rate-game popup, the arrows and swipes between the areas, and the seasonal events with the
// store's and the music's timed assets.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the screens to the Game scene, whose other parts are built already.</summary>
		static void AddScreens(Transform root, Transform popups, PopupManager manager)
		{
			var templates = root.Find("Templates");
			AddTutorials(root.GetComponentInChildren<TutorialManager>(true), popups, manager);
			AddNavigation(root, root.GetComponentInChildren<CasinoUISelector>(true));
			AddSettings(popups, manager, templates);
			AddSeasonalEvents(root, templates);
		}

		static void AddTutorials(TutorialManager tutorials, Transform popups, PopupManager manager)
		{
			tutorials.Tutorials = new List<Tutorial>(Resources.LoadAll<Tutorial>("Tutorials"));
			tutorials.gameObject.AddComponent<TutorialEventHandler>();

			// The lesson's text shows over the main screen, which stays in view.
			var lesson = tutorials.Popup;
			lesson.GetComponent<Popup>().HideMainScreen = false;
			lesson.Text = Add<Text>("Text", lesson.transform);
			lesson.EvolutionStates = new Image[0];
			lesson.ExpressionStates = new GameObject[3];
			for (int i = 0; i < lesson.ExpressionStates.Length; i++) lesson.ExpressionStates[i] = Obj(((Tutorial.ExpressionType)i).ToString(), lesson.transform);
			lesson.TapToContinueVisual = Obj("TapToContinue", lesson.transform);
			lesson.TapToContinueButton = AddButton(lesson.transform, "TapToContinueButton", lesson.OnTutorialButtonClicked).gameObject;
			lesson.TapToContinueDelay = 0.5f;

			// Lessons wait while the permissions popup is up; its Allow asks the system through PermissionsManager.
			var permissions = Add<PermissionsPopup>("Permissions", popups);
			permissions.Popup = AddPopup("PermissionsPopup", permissions.transform, manager);
			AddButton(permissions.Popup.transform, "Allow", permissions.AllowPermissions);
			AddButton(permissions.Popup.transform, "Deny", permissions.DenyPermissions);
			Add<PermissionsManager>("PermissionsManager", tutorials.transform.parent);
		}

		static void AddNavigation(Transform root, CasinoUISelector selector)
		{
			selector.PreviousButton.onClick.AddListener(selector.ShiftLeft);
			selector.NextButton.onClick.AddListener(selector.ShiftRight);
			// The rockets, shown at either end once space is unlocked, fly to the space base.
			selector.RocketButton.onClick.AddListener(selector.ShiftLeft);
			selector.RightRocketButton.onClick.AddListener(selector.ShiftRight);
			// Each swipe clip calls the scroller back halfway, to swap the areas, and at its end.
			foreach (var name in new[] { "screen_left_to_right", "screen_right_to_left" })
				selector.ScrollingContent.ScreenAnimation.AddClip(Clip(name, 0.5f, "SwapScreens", "OnAnimationComplete"), name);
			Add<SwipeManager>("SwipeManager", root).casinoSelector = selector;
		}

		static void AddSettings(Transform popups, PopupManager manager, Transform templates)
		{
			var popup = AddPopup("Settings", popups, manager);
			var about = popup.gameObject.AddComponent<AboutController>();
			var content = Obj("Content", Obj("Graphics", popup.transform).transform).transform;
			Add<Text>("Text", Obj("Title", content).transform).text = "About";
			var background = Obj("Background", content).transform;
			for (int i = 0; i < 3; i++) Obj("Layer" + i, background);
			about.SessionEarnings = Add<Text>("SessionEarnings", content);
			about.LifetimeEarnings = Add<Text>("LifetimeEarnings", content);
			about.TotalInvestors = Add<Text>("TotalInvestors", content);
			about.TotalResets = Add<Text>("TotalResets", content);
			Add<FenbeLioIDDisplay>("FenbeLioID", content).TextFormat = "ID: {0}";
			Add<AudioToggle>("SoundToggle", content).Audio = AudioToggle.AudioSelection.Sound;
			Add<AudioToggle>("MusicToggle", content).Audio = AudioToggle.AudioSelection.Music;

			var buttons = Obj("Buttons", content).transform;
			Obj("GameThing", buttons);
			Obj("BottomRow", buttons);
			AddButton(buttons, "RateGame", about.OnRateClicked);
			AddButton(buttons, "MoreGames", about.OnMoreGamesClicked);
			AddButton(buttons, "Support", about.OnSupportClicked);
			AddButton(buttons, "GooglePlay", about.OnGooglePlayClicked);
			AddButton(buttons, "SavedGames", about.OnGooglePlaySavedGamesClicked);
			// As the scene's Close, it turns the launcher off too, so its next tap opens the screen again.
			AddButton(buttons, "Close", about.OnCloseClicked).onClick.AddListener(() => popups.parent.Find("SettingsButton").GetComponent<DCToggle>().isOn = false);

			// The hard reset asks first.
			var confirm = AddPopup("HardReset", popups, manager);
			AddButton(buttons, "Reset", confirm.OpenPopup);
			AddButton(confirm.transform, "Yes", about.OnResetClicked).onClick.AddListener(confirm.ClosePopup);
			AddButton(confirm.transform, "No", confirm.ClosePopup);

			var credits = AddPopup("Credits", popups, manager);
			AddButton(buttons, "Credits", credits.OpenPopup);
			AddButton(credits.transform, "Close", credits.ClosePopup);
			var scroll = Add<Credits>("Scroll", credits.transform);
			scroll.GetComponent<ScrollRect>().content = Obj("Content", scroll.transform).AddComponent<RectTransform>();
			scroll.ScrollSpeed = 50;
			scroll.ResetOnEnable = true;
			scroll.HeaderPrefab = CreditsLine("Header", templates);
			scroll.TitlePrefab = CreditsLine("Title", templates);
			scroll.EntryPrefab = CreditsLine("Entry", templates);
			scroll.SpacePrefab = CreditsLine("Space", templates);
			scroll.FooterPrefab = CreditsLine("Footer", templates);

			var rate = Add<RateGamePopup>("RateGame", popups);
			rate.Popup = AddPopup("RateGamePopup", rate.transform, manager);
			AddButton(rate.Popup.transform, "Rate", rate.OnRateGamePressed);
			AddButton(rate.Popup.transform, "Later", rate.OnLaterPressed);
		}

		static GameObject CreditsLine(string name, Transform templates)
		{
			var line = Obj("Credits" + name, templates);
			Add<Text>("Text", line.transform);
			return line;
		}

		static void AddSeasonalEvents(Transform root, Transform templates)
		{
			root.GetComponentInChildren<TimeLockManager>(true).events = new[]
			{
				SeasonalEvent(TimedEvent.TimedEventID.CHRISTMAS, 12, 20, 1, 5, false),
				SeasonalEvent(TimedEvent.TimedEventID.HALLOWEEN, 10, 17, 11, 1, false),
				// Counted from the lunar new year's day: two weeks.
				SeasonalEvent(TimedEvent.TimedEventID.CHINESE_NEW_YEAR, 1, 1, 1, 15, true),
				SeasonalEvent(TimedEvent.TimedEventID.JULY_FOURTH, 7, 1, 7, 8, false),
			};

			// The holiday themes take the main themes' turns; silent like them.
			var music = root.GetComponentInChildren<MusicManager>(true);
			music.TimedEventMusicList = new[]
			{
				TimedMusic(TimedEvent.TimedEventID.CHRISTMAS, music.MusicList.Main0, MusicTrackType.XMasTheme0, MusicTrackType.XMasTheme1, MusicTrackType.XMasTheme2),
				TimedMusic(TimedEvent.TimedEventID.HALLOWEEN, music.MusicList.Main0, MusicTrackType.HalloweenTheme0, MusicTrackType.HalloweenTheme1, MusicTrackType.HalloweenTheme2),
			};

			// Each event's pack takes the top of the store.
			var store = root.GetComponentInChildren<IAPStoreController>(true);
			var ids = new[] { TimedEvent.TimedEventID.CHRISTMAS, TimedEvent.TimedEventID.HALLOWEEN, TimedEvent.TimedEventID.CHINESE_NEW_YEAR, TimedEvent.TimedEventID.JULY_FOURTH };
			store.TimedStoreAssets = new IAPStoreController.TimedStoreAsset[ids.Length];
			for (int i = 0; i < ids.Length; i++)
				store.TimedStoreAssets[i] = new IAPStoreController.TimedStoreAsset { TimedEventId = ids[i], HeroItemPrefab = AddStoreItem<IAPPurchaseObjectController>(ids[i] + "Pack", templates) };
		}

		static TimedEvent SeasonalEvent(TimedEvent.TimedEventID id, int startMonth, int startDay, int endMonth, int endDay, bool lunar)
		{
			return new TimedEvent
			{
				ID = id,
				startTimeInclusive = new TimedEvent.DateSpecifier { Month = startMonth, DayOfMonth = startDay },
				endTimeExclusive = new TimedEvent.DateSpecifier { Month = endMonth, DayOfMonth = endDay },
				isLunarTime = lunar,
			};
		}

		static MusicManager.TimedMusicClips TimedMusic(TimedEvent.TimedEventID id, AudioEvent track, params MusicTrackType[] types)
		{
			var clips = new MusicManager.TimedMusicClips { TimedEventId = id, TimedAudioEvents = new List<MusicManager.TimedMusicClip>() };
			foreach (var type in types) clips.TimedAudioEvents.Add(new MusicManager.TimedMusicClip { TrackType = type, AudioEvent = track });
			return clips;
		}

		static Button AddButton(Transform parent, string name, UnityAction onClick)
		{
			var button = Add<Button>(name, parent);
			// Each tap makes the button's sound (selection).
			button.onClick.AddListener(button.gameObject.AddComponent<ClickerButtonSound>().PlaySound);
			button.onClick.AddListener(onClick);
			return button;
		}
	}
}
