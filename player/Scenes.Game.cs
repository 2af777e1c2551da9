// The scene "Game": the game controller and its managers, the sector with its ten rooms, the main
// screen UI and the popups the code opens by name. Built under one inactive root that is switched
// on at the end, so every Awake finds the whole scene with its fields set, as a scene file loads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>
		/// Sets how many rooms AddSector makes (Room0 to Room9) and the length of both room
		/// template arrays, so room index i and template slot i always line up.
		/// </summary>
		const int RoomsPerSector = 10;

		/// <summary>
		/// Order matters in the body: the PopupManager must exist before the first AddPopup,
		/// AddClickerUI must run before the ConnectButton listener, before AddAds reads
		/// ui.WelcomeBackObject and before AddScreens, and AddArrowSelector must run before
		/// AddSector, which looks up the "Environment" object it makes under the canvas.
		/// </summary>
		static partial void AddGame()
		{
			var root = new GameObject("Game");
			// Children made below are active themselves but inactive in the hierarchy, so none of
			// their Awake or OnEnable calls run while their fields are still being filled in.
			root.SetActive(false);
			var canvas = Obj("Canvas", root.transform);
			canvas.AddComponent<RectTransform>();
			canvas.AddComponent<Canvas>();
			var popups = Obj("Popups", canvas.transform);
			var templates = Obj("Templates", root.transform);
			// Unlike the root, this object is never switched back on, so the effect, particle, art
			// and star objects placed under it stay out of the running scene.
			templates.SetActive(false);

			var game = Add<ClickerGameController>("ClickerGameController", root.transform);
			Add<CurrencyGeneratorManager>("CurrencyGeneratorManager", root.transform);
			var settings = Add<SettingsManager>("SettingsManager", root.transform);
			// These three tuning values are set here because SettingsManager gets no other values
			// in this scene.
			settings.StartingInvestorBonus = 2;
			settings.WelcomeBackVideoCooldown = 3600;
			settings.AdBoostExpirationMinutes = 240;

			// AddPopup registers every popup in this manager's Popups list, so the manager has to
			// be created before any popup.
			var popupManager = Add<PopupManager>("PopupManager", popups.transform);
			var ui = AddClickerUI(canvas.transform, popups.transform, popupManager);
			// The UI built just above is handed to the controller directly instead of being found
			// at run time.
			game._clickerUIController = ui;
			game.arrowSelector = AddArrowSelector(canvas.transform);

			var upgrades = Add<UpgradesManager>("UpgradesManager", root.transform);
			// Five upgrade cells and three investor cells. At the end of a run, Program logs which
			// of these cells are shown.
			upgrades.listController = AddList<DCUpgradeObjectController>("UpgradesList", canvas.transform, 5);
			var investors = Add<InvestorManager>("InvestorManager", root.transform);
			investors.listController = AddList<DCInvestorObjectController>("InvestorsList", canvas.transform, 3);
			AddProgression(root.transform, canvas.transform, popups.transform, popupManager);
			Add<PiggybankManager>("PiggybankManager", root.transform);
			// The particle template sits under Templates, so it stays inactive.
			Add<FriendCapsuleManager>("FriendCapsuleManager", root.transform).FriendCapsuleParticlesTemplate = Obj("FriendCapsuleParticles", templates.transform);
			var social = Add<OddballSocialManager>("OddballSocialManager", root.transform);
			// Starts with no valid friend IDs.
			social.ValidFriendFenbeLioID = new List<long>();
			// ConnectButton is made inside AddClickerUI, so this line depends on that call having
			// already run.
			ui.ConnectButton.onClick.AddListener(social.OnFBConnectPressed);

			var tutorials = Add<TutorialManager>("TutorialManager", root.transform);
			tutorials.Tutorials = new List<Tutorial>();
			tutorials.ClickerUIController = ui;
			// The TutorialPopupController sits on the same object as its Popup, which AddPopup
			// left inactive.
			tutorials.Popup = AddPopup("TutorialPopup", popups.transform, popupManager).gameObject.AddComponent<TutorialPopupController>();

			Add<OddballManager>("OddballManager", root.transform);
			Add<IncidentsManager>("IncidentsManager", root.transform);
			Add<AdBoostManager>("AdBoostManager", root.transform);
			// AddAds needs ui because the wheel takes ui.WelcomeBackObject, which AddClickerUI
			// set.
			AddAds(root.transform, canvas.transform, popups.transform, popupManager, ui);
			Add<DogCompanionManager>("DogCompanionManager", root.transform);
			Add<FairieManager>("FairieManager", root.transform);
			AddAnalytics(root);
			var achievements = Add<Achievements.AchievementManager>("AchievementManager", root.transform);
			achievements.Enabled = true;
			AddMissions(root, achievements, popups.transform, popupManager);
			AddSounds(root.transform);
			var shop = Add<ShopManager>("ShopManager", root.transform);
			// The shop and the main UI share one IAPStoreController instance.
			shop.iapController = ui.iAPStoreController = AddIAPStore(popups.transform, popupManager);
			AddShop(shop, popups.transform, popupManager);
			AddMessagePopups(popups.transform, popupManager);
			Add<CloudSaveManagerInstancer>("CloudSaveManager", root.transform);
			AddCloudSave(popups.transform, popupManager);
			Add<TimeLockManager>("TimeLockManager", root.transform).events = new TimedEvent[0];
			AddMusic(root.transform);

			// Two blank effects: the unlock effect's tap clip tells the room it has unlocked and destroys the
			// effect; the upgrade effect (every rarity) tells it the level-up shows, or on a new rarity starts the
			// rarity clip that tells it then, and goes back to the pool at the end.
			var effects = Add<UpgradeEffectsPool>("UpgradeEffectsPool", root.transform);
			// The pool keeps what it holds directly under its own object.
			effects.Container = effects.transform;
			var unlock = Add<RoomPurchaseEffect>("UnlockEffect", templates.transform);
			unlock.RootNode = unlock.transform;
			unlock.gameObject.AddComponent<Animator>().AddClip(Clip("unlock", 1, "OnUnlockEvent", "OnDestroyEvent"), "tap");
			// It shows the humans the room gives.
			Add<HumanCountAttaboy>("HumanCount", unlock.transform);
			effects.UnlockEffect = unlock.gameObject;
			var upgrade = Add<RoomPurchaseEffect>("UpgradeEffect", templates.transform);
			upgrade.RootNode = upgrade.transform;
			var upgradeAnimator = upgrade.gameObject.AddComponent<Animator>();
			upgradeAnimator.AddClip(Clip("upgrade", 1, "OnUpgradeEvent", "OnFinishEvent"), "tap");
			upgradeAnimator.AddClip(Clip("upgrade_rarity", 1, "OnRarityChangeEvent", "OnFinishEvent"), "upgrade_rarity");
			// The same upgrade effect object is used for all four rarities. A rarity change is
			// told apart only by the "upgrade_rarity" clip.
			effects.BronzeUpgradeEffect = effects.SilverUpgradeEffect = effects.GoldUpgradeEffect = effects.PlatinumUpgradeEffect = upgrade.gameObject;

			// AddSector looks up "Environment" under the canvas, so it has to come after
			// AddArrowSelector.
			AddSector(canvas.transform, templates.transform);
			AddPresents(root.transform, popups.transform, popupManager, templates.transform);
			AddOddballs(root, canvas.transform, popups.transform, popupManager, templates.transform);
			AddScreens(root.transform, popups.transform, popupManager);
			AddSocial(root.transform, canvas.transform, popups.transform, popupManager);

			// Switching the root on is the last step, after every other Add call has wired its
			// fields.
			root.SetActive(true);
		}

		/// <summary>
		/// Builds the main screen UI and its launcher toggles. It also builds the WelcomeBack
		/// popup, whose controller ends up in ui.WelcomeBackObject for AddAds to use.
		/// </summary>
		static ClickerUIController AddClickerUI(Transform canvas, Transform popups, PopupManager popupManager)
		{
			var ui = Add<ClickerUIController>("ClickerUI", canvas);
			// ClickerUIController.Update reaches two children by index: 3/0/0/7/2 (a Text) and 4/0/4.
			for (int i = 0; i < 5; i++) Obj("Panel" + i, ui.transform);
			// Tracing 3/0/0/7/2: Panel3 (3), then Top (0), then Row (0), then Item7 (7), then
			// Label2 (2), which gets the Text on the line after the loops.
			var row = Obj("Row", Obj("Top", ui.transform.GetChild(3)).transform);
			for (int i = 0; i < 8; i++) Obj("Item" + i, row.transform);
			for (int i = 0; i < 3; i++) Obj("Label" + i, row.transform.GetChild(7));
			row.transform.GetChild(7).GetChild(2).gameObject.AddComponent<Text>();
			// Tracing 4/0/4: Panel4 (4), then Bottom (0), then Item4 (4) from the loop below.
			var bottom = Obj("Bottom", ui.transform.GetChild(4));
			for (int i = 0; i < 5; i++) Obj("Item" + i, bottom.transform);

			ui.mainCashLabel = Add<Text>("Cash", canvas);
			ui.mainCashLabel.gameObject.AddComponent<RectTransform>();
			ui.suffixCashLabel = Add<Text>("CashSuffix", canvas);
			// The gold balance beside the cash.
			var gold = Add<GoldDisplay>("Gold", canvas);
			gold.GoldText = gold.gameObject.AddComponent<Text>();
			ui.cashAnimation = Add<Animation>("CashAnimation", canvas);
			ui.InputShield = Add<Touchable>("InputShield", canvas);
			// The input shield starts switched off.
			ui.InputShield.enabled = false;
			ui.ConnectButton = Add<DCButton>("ConnectButton", canvas);
			ui.MainScreenAnimation = Add<MainScreenAnimation>("MainScreen", canvas);
			ui.MainScreenAnimation.Content = Obj("Content", ui.MainScreenAnimation.transform);
			ui.MainScreenAnimation.Curve = AnimationCurve.Linear(0, 0, 1, 1);
			ui.MainScreenAnimation.MaxTime = 0.3f;
			ui.MainScreenAnimation.Distance = 1000;
			ui.Buttons = new List<PopupLauncher>();
			// Each launcher is named NAME + "Button". The Close buttons of the AdBoost and
			// IAPStore popups find "AdBoostButton" and "IAPStoreButton" under the canvas by these
			// names to switch the toggle off.
			foreach (var name in new[] { "Settings", "AdBoost", "Upgrades", "Shares", "IAPStore" })
			{
				// Only AdBoost gets the AdBoostPopupLauncher type. The other four names use the
				// plain PopupLauncher.
				PopupLauncher launcher = name == "AdBoost" ? Add<AdBoostPopupLauncher>(name + "Button", canvas) : Add<PopupLauncher>(name + "Button", canvas);
				// PopupName has to match the name passed to AddPopup for the popup this launcher
				// opens.
				launcher.PopupName = name;
				launcher.Button = launcher.gameObject.AddComponent<DCToggle>();
				// Turned on, the toggle opens its popup; turned off, it closes it.
				launcher.Button.onValueChanged.AddListener(launcher.ShowPopup);
				var sound = launcher.gameObject.AddComponent<ClickerButtonSound>();
				sound.sound = ClickerSound.toggle;
				launcher.Button.onValueChanged.AddListener(sound.PlaySoundWhenToggled);
				ui.Buttons.Add(launcher);
			}
			var home = Add<HomeButton>("HomeButton", canvas);
			// The home button uses a plain Button, not a DCButton.
			home.gameObject.AddComponent<Button>().onClick.AddListener(home.OnHomePressed);

			var multiplier = Add<BuyMultiplierButton>("BuyMultiplierButton", canvas);
			multiplier.MultiplierLabel = Add<Text>("Label", multiplier.transform);
			multiplier.multibuyButton = multiplier.gameObject.AddComponent<DCButton>();
			multiplier.multibuyButton.onClick.AddListener(multiplier.OnClick);
			ui.buyMultiplierButton = multiplier;

			var welcome = AddPopup("WelcomeBack", popups, popupManager);
			var welcomeBack = welcome.gameObject.AddComponent<WelcomeBackController>();
			// Continue closes the popup through the Popup component, not through
			// WelcomeBackController.
			welcomeBack.ContinueButton = AddButton(welcome.transform, "Continue", welcome.ClosePopup);
			welcomeBack.offlineTimeLabel = Add<Text>("OfflineTime", welcome.transform);
			welcomeBack.earnedAmountLabel = Add<Text>("Earned", welcome.transform);
			// The DoubleUp button sits one level down, inside its holder.
			welcomeBack.DoubleUpButton = Add<DCButton>("DoubleUp", Obj("DoubleUpHolder", welcome.transform).transform);
			welcomeBack.DoubleUpButton.onClick.AddListener(welcomeBack.OnDoubleUpClicked);
			ui.WelcomeBackObject = welcomeBack;
			return ui;
		}

		/// <summary>
		/// Along with the selector, this makes SpaceBase and Environment directly under the canvas.
		/// The sector is later placed inside Environment.
		/// </summary>
		static CasinoUISelector AddArrowSelector(Transform canvas)
		{
			var selector = Add<CasinoUISelector>("ArrowSelector", canvas);
			var scroll = Add<ItemScrollAnimation>("ScrollingContent", canvas);
			scroll.ScreenAnimation = scroll.gameObject.AddComponent<Animation>();
			scroll.SpaceBase = Obj("SpaceBase", canvas);
			scroll.Environment = Obj("Environment", canvas);
			selector.ScrollingContent = scroll;
			selector.PreviousButton = Add<DCButton>("Previous", selector.transform);
			selector.NextButton = Add<DCButton>("Next", selector.transform);
			selector.RocketButton = Add<DCButton>("Rocket", selector.transform);
			selector.RightRocketButton = Add<DCButton>("RightRocket", selector.transform);
			selector.MonkeyMissionsButton = Add<DCButton>("MonkeyMissions", selector.transform);
			return selector;
		}

		/// <summary>
		/// Makes CELLS cells of type TCell under the list, each with the same labels and a Buy
		/// button. Cells whose type is DCInvestorObjectController also get the locked and unlocked
		/// parts.
		/// </summary>
		static DCListController AddList<TCell>(string name, Transform canvas, int cells) where TCell : DCListObjectController
		{
			var list = Add<DCListController>(name, canvas);
			// The list lays its cells out under its own object.
			list.grid = list.transform;
			for (int i = 0; i < cells; i++)
			{
				var cell = Add<TCell>("Cell" + i, list.transform);
				cell.NameLabel = Add<Text>("Name", cell.transform);
				cell.DescriptionLabel = Add<Text>("Description", cell.transform);
				cell.CostLabels = new[] { Add<Text>("Cost", cell.transform) };
				cell.PurchaseButton = Add<Button>("Buy", cell.transform);
				cell.PiggybankGoldIcon = Obj("PiggybankGold", cell.transform);
				// For upgrade cells the cast gives null, so those cells skip the lock objects.
				var investor = cell as DCInvestorObjectController;
				if (investor != null)
				{
					investor.Locked = Obj("Locked", cell.transform);
					investor.Unlocked = Obj("Unlocked", cell.transform);
					investor.LockedCost = Add<Text>("LockedCost", cell.transform);
				}
			}
			return list;
		}

		static void AddSector(Transform canvas, Transform templates)
		{
			// If AddArrowSelector has not run, this Find returns null and the sector has no
			// Environment object to go into.
			var environment = canvas.Find("Environment");
			var sector = Add<Sector>("Sector", environment);
			// SectorUI is fetched, not added, so it has to be on the object already once Sector is
			// added. The two then get references to each other.
			var sectorUI = sector.GetComponent<SectorUI>();
			sector.SectorUI = sectorUI;
			sectorUI.Sector = sector;
			sectorUI.Animation = sector.gameObject.AddComponent<Animation>();
			sectorUI.PurchasedContainer = Obj("Purchased", sector.transform);
			sectorUI.PurchasableVisibleContainer = Obj("PurchasableVisible", sector.transform);
			sectorUI.PurchasableInvisibleContainer = Obj("PurchasableInvisible", sector.transform);
			sectorUI.PurchaseButton = AddButton(sectorUI.PurchasableVisibleContainer.transform, "BuySector", sectorUI.OnPurchaseButtonClicked);
			sectorUI.Costs = new[] { Add<Text>("Cost", sectorUI.PurchasableVisibleContainer.transform) };
			sectorUI.Names = new[] { Add<Text>("Name", sectorUI.PurchasableVisibleContainer.transform) };
			sectorUI.PurchasableInvisibleName = Add<Text>("Name", sectorUI.PurchasableInvisibleContainer.transform);
			sectorUI.Description = Add<Text>("Description", sectorUI.PurchasableVisibleContainer.transform);
			sectorUI.IncidentAlertBorder = Obj("IncidentAlertBorder", sector.transform);

			sector.ScrollRect = Add<SproingyScrollRect>("Scroll", sector.transform);
			// Six regular present spots. The special present gets its own spot.
			sector.PresentLocators = new Transform[6];
			for (int i = 0; i < sector.PresentLocators.Length; i++) sector.PresentLocators[i] = Obj("PresentLocator" + i, sector.transform).transform;
			sector.SpecialPresentLocator = Obj("SpecialPresentLocator", sector.transform).transform;
			sector.PresentParticlesContainer = Obj("PresentParticles", sector.transform).transform;
			sector.IviLocator = Obj("IviLocator", sector.transform).transform;

			var trophies = Add<RarityTrophyController>("Trophies", sector.transform);
			trophies.silverTrophy = Obj("Silver", trophies.transform);
			trophies.goldTrophy = Obj("Gold", trophies.transform);
			trophies.platinumTrophy = Obj("Platinum", trophies.transform);
			trophies.dirt = Add<Image>("Dirt", trophies.transform);
			// One colour per dirt level, six in all, all white.
			trophies.dirt_colors = new[] { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
			sector.trophyController = trophies;

			var dog = Add<DogIAPController>("Dog", sector.transform);
			dog.gameObject.AddComponent<RectTransform>();
			// The dog's container is the object of a button whose click calls DogClicked.
			dog.DogContainer = AddButton(dog.transform, "DogContainer", dog.DogClicked).gameObject;
			dog.KennelContainer = Obj("Kennel", dog.transform);
			// A tap on the dog house barks and offers the dog.
			var house = AddButton(dog.transform, "DogHouse", dog.OnDogHouseClicked);
			house.onClick.AddListener(dog.OpenDoghousePopup);
			Obj("char_present_dog_house", house.transform);
			dog.RoomCuller = dog.gameObject.AddComponent<RoomCullIfOffscreen>();
			// An empty node list, so the culler has no nodes to hide.
			dog.RoomCuller.Nodes = new GameObject[0];
			// The dog idles until its attack clip bites the present it leapt at and returns it to idle.
			dog.DogAnimator = dog.gameObject.AddComponent<Animator>();
			dog.DogAnimator.AddClip(Clip("Attack", 1, "AttackFairy"), "Attack");
			dog.DogAnimator.Play("Idle1");
			// The dog house animator sits on DogContainer, not on the DogHouse button.
			dog.DogHouseAnimator = dog.DogContainer.AddComponent<Animator>();
			sector.DogIAPController = dog;

			var builder = Add<SectorBuilder>("SectorBuilder", sector.transform);
			sector.Builder = builder;
			var art = Obj("RoomArt", templates);
			builder.Rooms = new List<Room>();
			// Ten high-spec and ten low-spec slots. All of them point at the one RoomArt object
			// under Templates.
			builder.Room3DTemplatesHighSpec = new ResourcesObject[RoomsPerSector];
			builder.Room3DTemplatesLowSpec = new ResourcesObject[RoomsPerSector];
			for (int i = 0; i < RoomsPerSector; i++)
			{
				// Set stores art in the ResourcesObject's field named m_loadedObject and hands
				// back that ResourcesObject for the slot.
				builder.Room3DTemplatesHighSpec[i] = Set(new ResourcesObject(), "m_loadedObject", art);
				// The low-spec slot holds the same ResourcesObject instance as the high-spec slot.
				builder.Room3DTemplatesLowSpec[i] = builder.Room3DTemplatesHighSpec[i];
				builder.Rooms.Add(AddRoom(sector, i));
			}
		}

		/// <summary>
		/// Makes one room under the sector at position INDEX and wires its RoomUI. The purchased
		/// and unpurchased views each get their own labels and buy button.
		/// </summary>
		static Room AddRoom(Sector sector, int index)
		{
			var room = Add<Room>("Room" + index, sector.transform);
			// Initialise runs before the room's other fields are set. The room is still inactive
			// here because the root is inactive.
			room.Initialise(sector, index);
			room.Locator = Obj("Locator", room.transform).transform;
			room.AnimatorUI = room.gameObject.AddComponent<Animator>();
			room.RoomIncident = room.gameObject.AddComponent<RoomIncident>();
			room.EnvironmentOverlay = Obj("EnvironmentOverlay", room.transform).transform;

			// Like SectorUI, RoomUI is fetched rather than added. Room and RoomUI get references
			// to each other.
			var ui = room.GetComponent<RoomUI>();
			room.RoomUI = ui;
			ui.Room = room;
			ui.purchasedView = Obj("Purchased", room.transform);
			ui.timerSliders = new[] { Add<Image>("Timer", ui.purchasedView.transform) };
			ui.timerLabel = Add<Text>("TimerLabel", ui.purchasedView.transform);
			ui.purchasedCountLabel = Add<Text>("Count", ui.purchasedView.transform);
			ui.purchasedValueLabel = Add<Text>("Value", ui.purchasedView.transform);
			ui.purchasedPriceLabel = new[] { Add<Text>("Price", ui.purchasedView.transform) };
			ui.purchasedBuyMoreItems = Add<Button>("BuyMore", ui.purchasedView.transform);
			ui.purchasedBuyMoreItems.onClick.AddListener(room.OnPurchaseMoreButtonClicked);
			// Four star objects, each holding a PipUpgradeVFXLocator child.
			ui.stars = new GameObject[4];
			for (int i = 0; i < ui.stars.Length; i++)
			{
				ui.stars[i] = Obj("Star" + i, ui.purchasedView.transform);
				Obj("PipUpgradeVFXLocator", ui.stars[i].transform);
			}
			// The root of the sector's transform chain is "Game", and Templates sits directly
			// under it. Each room makes its own StarEffect there, so ten rooms give ten StarEffect
			// objects.
			ui.starEffectTemplate = Obj("StarEffect", sector.transform.root.Find("Templates"));
			ui.expSlider = Add<Image>("Exp", ui.purchasedView.transform);
			ui.unpurchasedView = Obj("Unpurchased", room.transform);
			ui.unpurchasedCostLabel = new[] { Add<Text>("Cost", ui.unpurchasedView.transform) };
			ui.unpurchasedBuyItems = Add<Button>("Buy", ui.unpurchasedView.transform);
			ui.unpurchasedBuyItems.onClick.AddListener(room.OnPurchaseButtonClicked);
			ui.oddballNotificationIcon = Add<Image>("OddballIcon", ui.unpurchasedView.transform);
			ui.oddballNotificationText = Obj("OddballText", ui.unpurchasedView.transform);
			ui.titleLabels = new[] { Add<Text>("Title", room.transform) };
			ui.effectLocator = Obj("Effects", room.transform);
			return room;
		}

		/// <summary>
		/// Builds the store popup under the nesting path
		/// Graphics/Content/IAP/IAPScrollContainer/IAPList. It puts one top item in the list, then
		/// five packs and a vault item in the IAPgrid under that list.
		/// </summary>
		static IAPStoreController AddIAPStore(Transform popups, PopupManager manager)
		{
			// Awake hides the store, so it starts active as in the scene file.
			var popup = AddPopup("IAPStore", popups, manager);
			// AddPopup has just made this object inactive, so it is switched back on here.
			popup.gameObject.SetActive(true);
			var store = popup.gameObject.AddComponent<IAPStoreController>();
			var graphics = Obj("Graphics", popup.transform).transform;
			var list = Obj("IAPList", Obj("IAPScrollContainer", Obj("IAP", Obj("Content", graphics).transform).transform).transform).transform;
			store.Container = list;
			store.Images = new List<IAPStoreController.IAPImage>();
			store.TopStoreItem = AddStoreItem<IAPPurchaseObjectController>("TopItem", list);
			var grid = Obj("IAPgrid", list).transform;
			store.StoreItems = new List<IAPPurchaseObjectController>();
			for (int i = 0; i < 5; i++) store.StoreItems.Add(AddStoreItem<IAPPurchaseObjectController>("Pack" + i, grid));
			store.GridVaultItem = AddStoreItem<PiggyBankPurchaseObjectController>("Vault", grid);
			// The vault's only DCButton is the Buy button that AddStoreItem made, so this search
			// finds exactly that button.
			store.GridVaultItem.PurchaseButton = store.GridVaultItem.GetComponentInChildren<DCButton>();
			// The free gold: a rewarded video.
			AddButton(list, "Offerwall", store.OpenOfferwall);
			AddButton(graphics, "Close", store.OnCloseClicked).onClick.AddListener(() => popups.parent.Find("IAPStoreButton").GetComponent<DCToggle>().isOn = false);
			// Keeps the ScreenTabs/TabsGroup/Gold path in place. These objects carry no component.
			Obj("Gold", Obj("TabsGroup", Obj("ScreenTabs", graphics).transform).transform);
			store.RegularBanner = Obj("RegularBanner", graphics);
			store.SalesBanner = Obj("SalesBanner", graphics);
			store.SalesTitle = Add<Text>("SalesTitle", store.SalesBanner.transform);
			return store;
		}

		/// <summary>
		/// Gives an item of type T a title, a price, a "Get" line, sale and hot-deal markers, and a
		/// Buy DCButton that calls OnPurchase. T lets the vault item use
		/// PiggyBankPurchaseObjectController.
		/// </summary>
		static T AddStoreItem<T>(string name, Transform parent) where T : IAPPurchaseObjectController
		{
			var item = Add<T>(name, parent);
			item.RegularTitle = Add<Text>("Title", item.transform);
			item.Price = Add<Text>("Price", item.transform);
			item.GetTitles = new[] { Add<Text>("Get", item.transform) };
			item.SalesContainer = Obj("Sale", item.transform);
			item.HotDealContainer = Obj("HotDeal", item.transform);
			Add<DCButton>("Buy", item.transform).onClick.AddListener(item.OnPurchase);
			return item;
		}

		static void AddMessagePopups(Transform popups, PopupManager manager)
		{
			// The dialogs sit on objects that stay active, holding their popups as children.
			var message = Add<MessagePopup>("Messages", popups);
			message.Popup = AddPopup("MessagePopup", message.transform, manager);
			message.TitleText = Add<Text>("Title", message.Popup.transform);
			message.MessageText = Add<Text>("Message", message.Popup.transform);
			message.YesButton = Obj("Yes", message.Popup.transform);
			message.NoButton = Obj("No", message.Popup.transform);
			message.YesText = new[] { Add<Text>("Text", message.YesButton.transform) };
			message.NoText = new[] { Add<Text>("Text", message.NoButton.transform) };
			// The Yes and No objects get their Button components only after their Text children
			// exist, and each button calls the matching handler.
			message.YesButton.AddComponent<Button>().onClick.AddListener(message.OnYesPressed);
			message.NoButton.AddComponent<Button>().onClick.AddListener(message.OnNoPressed);

			var purchase = Add<PurchasePopup>("Purchases", popups);
			purchase.Popup = AddPopup("PurchasePopup", purchase.transform, manager);
			// The purchase popup gets an Animator, but no clip is added to it here.
			purchase.Popup.gameObject.AddComponent<Animator>();
			purchase.BuyGoldAmount = Add<Text>("Amount", purchase.Popup.transform);
			AddButton(purchase.Popup.transform, "Close", purchase.Close);

			// An inbox message shows its title, text and reward; the reward is paid once it closes.
			var inbox = Add<DCInboxPopup>("Inbox", popups);
			inbox.Popup = AddPopup("InboxPopup", inbox.transform, manager);
			inbox.TitleText = Add<Text>("Title", inbox.Popup.transform);
			inbox.MessageText = Add<Text>("Message", inbox.Popup.transform);
			inbox.DefaultTitleText = inbox.DefaultMessageText = string.Empty;
			inbox.CurrencyContainer = Obj("Currency", inbox.Popup.transform);
			inbox.SoftCurrencyContainer = Obj("Cash", inbox.CurrencyContainer.transform);
			inbox.SoftCurrencyText = Add<Text>("Text", inbox.SoftCurrencyContainer.transform);
			inbox.PremiumCurrencyContainer = Obj("Gold", inbox.CurrencyContainer.transform);
			inbox.PremiumCurrencyText = Add<Text>("Text", inbox.PremiumCurrencyContainer.transform);
			inbox.MutantContainer = Obj("Mutants", inbox.CurrencyContainer.transform);
			inbox.MutantText = Add<Text>("Text", inbox.MutantContainer.transform);
			inbox.IAPContainer = Obj("IAP", inbox.Popup.transform);
			AddButton(inbox.Popup.transform, "Close", inbox.Popup.ClosePopup);
		}

		/// <summary>
		/// Every public field of MusicList is set to the same AudioEvent. Each of those fields has
		/// to accept an AudioEvent, or SetValue throws while the scene is being built.
		/// </summary>
		static void AddMusic(Transform root)
		{
			// One silent event stands for every track.
			var track = ScriptableObject.CreateInstance<AudioEvent>();
			track.Sample = new AudioClip();
			var list = new MusicList();
			foreach (var field in typeof(MusicList).GetFields()) field.SetValue(list, track);
			Add<MusicManager>("MusicManager", root).MusicList = list;
		}

		/// <summary>
		/// Unlike the music, each SoundList field gets its own clip. On SoundManager, only public
		/// fields of type List&lt;AudioClip&gt; are filled; other field types are left alone.
		/// </summary>
		static void AddSounds(Transform root)
		{
			// One silent clip, named after its field, for every sound and every list of sounds.
			var sounds = Add<SoundManager>("SoundManager", root);
			sounds.soundList = new SoundList();
			foreach (var field in typeof(SoundList).GetFields()) field.SetValue(sounds.soundList, new AudioClip { name = field.Name });
			foreach (var field in typeof(SoundManager).GetFields())
				if (field.FieldType == typeof(List<AudioClip>)) field.SetValue(sounds, new List<AudioClip> { new AudioClip { name = field.Name } });
		}

		/// <summary>
		/// Each popup starts inactive and is added to the manager's list in the order it is made. A
		/// caller that needs a popup active from the start has to switch it back on.
		/// </summary>
		static Popup AddPopup(string name, Transform popups, PopupManager manager)
		{
			var popup = Add<Popup>(name, popups);
			popup.gameObject.SetActive(false);
			manager.Popups.Add(popup);
			return popup;
		}

		static GameObject Obj(string name, Transform parent)
		{
			var go = new GameObject(name);
			// Passing false keeps the object's local position, rotation and scale as they are,
			// instead of adjusting them to hold its world position under the parent.
			go.transform.SetParent(parent, false);
			return go;
		}

		/// <summary>
		/// Each call makes a new object, so no two Add calls share an object. A component meant for
		/// an existing object is added with gameObject.AddComponent instead.
		/// </summary>
		static T Add<T>(string name, Transform parent) where T : Component
		{
			return Obj(name, parent).AddComponent<T>();
		}
	}
}
