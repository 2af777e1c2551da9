// The Game scene's progression part: the upgrades popup (the room perks list with its buy-all
// button), the investors popup (the doomsday screen with the mutant perks list), the shared yes/no
// dialog, the rarity trophy popup and the doomsday data: ApocalypseDataManager with one blank
// apocalypse (no art, no sound) standing for every doomsday.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		const string ApocalypseName = "Apocalypse";

		/// <summary>The cells a list shows: each name and price as the labels hold them.</summary>
		public static string ShownCells(DCListController list)
		{
			return string.Join(", ", list.Items.Cast<DCListObjectController>().Where(c => c.gameObject.activeSelf).Select(c => c.NameLabel.text + " " + c.CostLabels[0].text));
		}

		static void AddProgression(Transform root, Transform canvas, Transform popups, PopupManager popupManager)
		{
			var game = root.GetComponentInChildren<ClickerGameController>(true);
			// The doomsday's second press switches the game's input off through this group.
			game.gameObject.AddComponent<CanvasGroup>();
			var ui = game._clickerUIController;
			ui.ScreenMask = Obj("ScreenMask", canvas);
			// The Shares button opens the doomsday screen, the popup named "Investors".
			ui.Buttons[(int)ClickerUIController.ClickerButtonType.Shares].PopupName = "Investors";

			var upgrades = AddPopup("Upgrades", popups, popupManager);
			var perks = upgrades.gameObject.AddComponent<RoomPerksController>();
			var content = Obj("Content", Obj("Graphics", upgrades.transform).transform).transform;
			perks.List = root.GetComponentInChildren<UpgradesManager>(true).listController;
			perks.PerksContainer = AddScroll(perks.List, content);
			perks.AllPerksPurchaseContainer = Obj("AllPurchased", content);
			perks.BuyAllButton = Add<DCButton>("BuyAll", content);
			perks.BuyAllButton.onClick.AddListener(perks.OnBuyAllClicked);
			perks.SlideOutAnimation = Add<PiggybankSlideoutAnimation>("PiggybankSlideout", content);
			perks.SlideOutAnimation.SlideAnimation = perks.SlideOutAnimation.GoldAnimation = perks.SlideOutAnimation.gameObject.AddComponent<Animation>();
			// The gold clip's event brings the slideout's label and Break up to the bank.
			perks.SlideOutAnimation.GoldAnimation.AddClip(Clip("piggybank_get_gold", 1, "OnGoldAddedAnimationEvent"), "piggybank_get_gold");
			Obj("Panel", perks.SlideOutAnimation.transform).AddComponent<RectTransform>();
			// The slideout's break button opens the piggy bank popup.
			var slideout = perks.SlideOutAnimation.gameObject.AddComponent<PiggybankSlideout>();
			slideout.SlideoutAnimation = perks.SlideOutAnimation;
			slideout.GoldLabel = Add<Text>("Gold", slideout.transform);
			slideout.PlusGoldTextLabel = Add<Text>("PlusGold", slideout.transform);
			slideout.BreakButton = Add<DCButton>("Break", slideout.transform);
			slideout.BreakButton.onClick.AddListener(slideout.OnBreakButtonClicked);

			AddDoomsdayScreen(root, popups, popupManager);
			AddDialog(popups, popupManager);
			AddRarityPopup(canvas);
		}

		/// <summary>Moves a list into a scroll view and wires its cells' buy buttons.</summary>
		static GameObject AddScroll(DCListController list, Transform parent)
		{
			var scroll = Add<ScrollRect>("Scroll", parent);
			list.transform.SetParent(scroll.transform, false);
			list.gameObject.AddComponent<VerticalLayoutGroup>();
			for (int i = 0; i < list.transform.childCount; i++)
			{
				var cell = list.transform.GetChild(i).GetComponent<DCListObjectController>();
				cell.gameObject.AddComponent<RectTransform>();
				cell.PurchaseButton.onClick.AddListener(cell.OnPurchaseCell);
			}
			return scroll.gameObject;
		}

		static void AddDoomsdayScreen(Transform root, Transform popups, PopupManager popupManager)
		{
			var popup = AddPopup("Investors", popups, popupManager);
			var screen = popup.gameObject.AddComponent<DoomsdayScreenController>();
			screen.Popup = popup;
			// The second press starts the apocalypse, whose own clip swaps the areas and ends it; then the
			// screen's clip resets the button, applies the mutants and, leaving its state, gives input back.
			screen.Animator = popup.gameObject.AddComponent<Animator>();
			var shield = ScriptableObject.CreateInstance<DoomsdayScreenBehaviour>();
			shield.DisableInputOnEnter = shield.EnableInputOnExit = true;
			var unblock = ScriptableObject.CreateInstance<DoomsdaySequenceBehaviour>();
			unblock.UnblockInputOnExit = true;
			screen.Animator.AddClip(Clip("doomsday_press", 1, "OnDoomsdayApocalypseStart"), "press_02", shield);
			screen.Animator.AddClip(Clip("doomsday_complete", 1, "OnButtonSequenceComplete", "OnMutantsApplied"), "apocalypse_complete", unblock);
			screen.InputShield = popup.gameObject.AddComponent<CanvasGroup>();
			screen.TutorialNodes = screen.NonTutorialNodes = new GameObject[0];
			screen.TutorialBackgroundNodes = screen.NonTutorialBackgroundNodes = new GameObject[0];
			screen.ApocalypseCharacterController = Add<ApocalypseCharacters>("Characters", popup.transform);
			// The first doomsday's people: none drawn (an empty list, as a scene serializes it).
			screen.ApocalypseCharacterController.Characters = new Character[0];
			screen.ApocalypseLocator = Obj("ApocalypseLocator", popup.transform).transform;
			screen.MutationHeader = Add<Text>("MutationHeader", popup.transform);
			screen.MutationBonus = Add<Text>("MutationBonus", popup.transform);
			screen.ApocalypseWarning = Add<Text>("ApocalypseWarning", popup.transform);
			screen.DetonationGain = Add<Text>("DetonationGain", popup.transform);
			screen.DetonationGainAttaboy = Add<Text>("DetonationGainAttaboy", popup.transform);
			var redButton = Add<Button>("RedButton", popup.transform);
			redButton.onClick.AddListener(screen.OnRedButtonClicked);
			AddButton(popup.transform, "CloseCover", screen.OnRedButtonClosed);
			var investors = root.GetComponentInChildren<InvestorManager>(true);
			AddButton(popup.transform, "SellShares", investors.OnSellShares);
			AddScroll(investors.listController, popup.transform);

			var share = Add<SocialSharePanel>("SharePanel", popup.transform);
			share.DoomsdayCountText = Add<Text>("Doomsdays", share.transform);
			share.MutantCountText = Add<Text>("Mutants", share.transform);
			share.BackgroundLayer = Add<Image>("Background", share.transform);
			share.ApocalypseBehindLayer = Add<Image>("BehindApocalypse", share.transform);
			share.EnvironmentLayer = Add<Image>("Environment", share.transform);
			share.ApocalypseLayer = Add<Image>("Apocalypse", share.transform);
			share.Environments = new List<SocialShareData> { ScriptableObject.CreateInstance<SocialShareData>() };
			Obj("ShareButton", Obj("chevron (1)", share.transform).transform);
			screen.SharePanel = share;

			var apocalypses = Add<ApocalypseDataManager>("ApocalypseDataManager", root);
			var effect = Add<ApocalypseEffect>(ApocalypseName, root.Find("Templates"));
			effect.gameObject.AddComponent<AnimEvent>();
			effect.gameObject.AddComponent<Animation>().clip = Clip("apocalypse", 2, "SwapEnvironments", "OnAnimationComplete", "DestroySelf");
			apocalypses.NUFApocalypseName = ApocalypseName;
			apocalypses.MaxNumLoadedApocalypses = 1;
			apocalypses.TimedDoomsdays = new ApocalypseDataManager.TimedApocalypse[0];
			apocalypses.ApocalypseTemplates = new[]
			{
				new ApocalypseDataManager.ApocalypseData
				{
					Name = ApocalypseName,
					Template = Set(new ResourcesObject(), "m_loadedObject", effect.gameObject),
					ShareData = Set(new ResourcesObject(), "m_loadedObject", ScriptableObject.CreateInstance<SocialShareData>()),
				},
			};
		}

		static void AddDialog(Transform popups, PopupManager popupManager)
		{
			// As the message dialog: an object that stays active, holding its popup.
			var dialog = Add<PopupDialog>("Dialogs", popups);
			dialog.Popup = AddPopup("PopupDialog", dialog.transform, popupManager);
			dialog.TitleText = Add<Text>("Title", dialog.Popup.transform);
			dialog.MessageText = Add<Text>("Message", dialog.Popup.transform);
			dialog.FooterText = Add<Text>("Footer", dialog.Popup.transform);
			dialog.WarningNode = Obj("Warning", dialog.Popup.transform);
			Add<Button>("Yes", dialog.Popup.transform).onClick.AddListener(dialog.OnYesPressed);
			Add<Button>("No", dialog.Popup.transform).onClick.AddListener(dialog.OnNoPressed);
		}

		static void AddRarityPopup(Transform canvas)
		{
			var rarity = Add<EnvironmentRarityPopup>("EnvironmentRarityPopup", canvas);
			rarity.RarityTextKey = "Environment_Rarity_Bonus";
			// One animation on the popup plays each trophy; its clip ends the popup.
			var animation = rarity.gameObject.AddComponent<Animation>();
			animation.AddClip(Clip("rarity_bonus_trophy", 2, "OnAnimationEnd"), "rarity_bonus_trophy");
			rarity.SilverRarityContainer = AddTrophy("Silver", animation);
			rarity.GoldRarityContainer = AddTrophy("Gold", animation);
			rarity.PlatinumRarityContainer = AddTrophy("Platinum", animation);
		}

		static EnvironmentRarityPopup.RarityContainer AddTrophy(string name, Animation animation)
		{
			var container = new EnvironmentRarityPopup.RarityContainer();
			container.Container = Obj(name, animation.transform);
			container.Container.SetActive(false);
			container.Animation = animation;
			container.BonusText = Add<Text>("Bonus", container.Container.transform);
			return container;
		}
	}
}
