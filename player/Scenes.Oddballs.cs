// The oddballs part of the "Game" scene: the hatch cost, the pool of room oddballs and one
// RoomOddball per room, the oddball rig prefab (a template registered as the Resources prefab),
// the individual, result and collection popups, the space base's hatch and collection buttons, the
// friend tanks with their name plate buttons, and the room perks screen.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the oddball objects; called after the sector is built, as it reaches the rooms.</summary>
		static void AddOddballs(GameObject root, Transform canvas, Transform popups, PopupManager manager, Transform templates)
		{
			var oddballs = root.GetComponentInChildren<OddballManager>(true);
			oddballs.GatchaCost = 20;

			var pool = Add<OddballPool>("OddballPool", root.transform);
			pool.Container = pool.transform;
			foreach (var room in canvas.GetComponentInChildren<Sector>(true).Builder.Rooms) Add<RoomOddball>("Oddball", room.Locator);

			// The rig a character is built on: a root for its parts, its animation and its voice button.
			var rig = Obj(CharacterBuilder.OddballRigAssetHighSpec, templates);
			rig.AddComponent<CharacterBuilder>().Root = Obj("Root", rig.transform).transform;
			rig.AddComponent<CharacterAnimation>().Animation = rig.AddComponent<Animation>();
			var voice = rig.AddComponent<CharacterAudio>();
			voice.Button = Obj("VoiceButton", rig.transform);
			voice.MaxNumRandomClips = 1;
			voice.Button.AddComponent<BoxCollider>();
			// A tap on the button's collider plays the character's voice: a random clip, then the set ones.
			var touch = voice.Button.AddComponent<Touchable3D>();
			touch.OnClick = new UnityEngine.Events.UnityEvent();
			touch.OnClick.AddListener(voice.OnClick);
			Engine.RegisterPrefab(CharacterBuilder.OddballRigAssetHighSpec, rig);
			Engine.RegisterPrefab(CharacterBuilder.OddballRigAssetLowSpec, rig);

			AddOddballTexts(AddPopup("OddballIndividualPopup", popups, manager).gameObject.AddComponent<OddballUIIndividualPopup>());
			var result = AddOddballTexts(AddPopup("OddballResultPopUp", popups, manager).gameObject.AddComponent<OddballUIResultPopup>());
			result.Title = Add<Text>("Title", result.transform);
			result.Button = Add<Text>("Button", result.transform);
			result.ButtonPressed = Add<Text>("ButtonPressed", result.transform);
			result.ButtonDisabled = Add<Text>("ButtonDisabled", result.transform);
			result.TryAgainButton = Add<Text>("TryAgain", result.transform);
			result.TryAgainButtonPressed = Add<Text>("TryAgainPressed", result.transform);
			result.TryAgainButtonDisabled = Add<Text>("TryAgainDisabled", result.transform);
			result.Duplicate = Add<Text>("Duplicate", result.transform);
			result.NewParticles = Obj("NewParticles", result.transform);
			result.ShareButton = AddButton(result.transform, "Share", result.OnShareClicked).gameObject;
			result.ActualVideoButton = Add<DCButton>("Video", result.transform);
			result.ActualVideoButton.onClick.AddListener(result.OnVideoClicked);
			result.VideoButton = result.ActualVideoButton.gameObject;
			result.SuccessTitle = "New Roomie!";
			result.SuccessButton = "Great";
			result.FailureTitle = "Roomie Duplicate";
			result.FailureButton = "OK";
			result.DuplicateText = "You already have this Roomie.";
			result.DuplicateUnlockMoreLocations = "Unlock more locations to find new Roomies.";
			result.DuplicateCaughtThemAll = "You have every Roomie!";
			result.TryAgainString = "Try Again";
			result.ChargingString = "Charging";
			result.VideoFailedString = "No video";

			// The collection sits on an object that stays active, holding its popup as a child.
			var collection = Add<OddballUICollectionPopup>("OddballCollection", popups);
			collection.Popup = AddPopup("OddballCollectionPopup", collection.transform, manager);
			collection.TitleText = Add<Text>("Title", collection.Popup.transform);
			collection.TitleString = "Roomies";
			collection.EnvironmentText = Add<Text>("Environment", collection.Popup.transform);
			collection.ItemContainer = Obj("Items", collection.Popup.transform).transform;
			collection.PreviousButton = Add<DCButton>("Previous", collection.Popup.transform);
			collection.PreviousButton.onClick.AddListener(collection.PreviousEnvironment);
			collection.NextButton = Add<DCButton>("Next", collection.Popup.transform);
			collection.NextButton.onClick.AddListener(collection.NextEnvironment);
			AddButton(collection.Popup.transform, "Close", collection.Close);
			collection.Animation = collection.gameObject.AddComponent<Animation>();
			// Each scroll clip changes the area shown at its end.
			collection.PreviousAnimation = Clip("collection_previous", 0.5f, "OnScrollAnimationChangeEnvironment");
			collection.NextAnimation = Clip("collection_next", 0.5f, "OnScrollAnimationChangeEnvironment");
			foreach (var clip in new[] { collection.PreviousAnimation, collection.NextAnimation }) collection.Animation.AddClip(clip, clip.name);
			var item = Add<OddballUICollectionItem>("CollectionItem", templates);
			item.NonExistentContainer = Obj("NonExistent", item.transform);
			item.NotOwnedContainer = Obj("NotOwned", item.transform);
			item.NotOwnedImage = Add<Image>("Image", item.NotOwnedContainer.transform);
			item.OwnedContainer = Obj("Owned", item.transform);
			item.OwnedImage = Add<Image>("Image", item.OwnedContainer.transform);
			item.gameObject.AddComponent<Button>().onClick.AddListener(item.OnButtonClicked);
			collection.ItemTemplate = item.gameObject;

			// The space base screen hatches oddballs and opens the collection.
			var spaceBase = canvas.Find("SpaceBase");
			AddButton(spaceBase, "Hatch", oddballs.OnGatchaClicked);
			AddButton(spaceBase, "Collection", collection.Open);

			// One tank and one name plate per friend capsule.
			// Beside the space base screen rather than in it: the capsules update the tanks every
			// frame, whichever screen shows.
			var tanks = Add<TanksController>("Tanks", canvas);
			var social = root.GetComponentInChildren<OddballSocialManager>(true);
			var buttons = Obj("2D", tanks.transform).transform;
			AddButton(buttons, "ConnectFacebookBtn", social.OnFBConnectPressed);
			AddButton(buttons, "InviteFriendsBtn", social.ReuqestInvitableFriends);
			var tank = Add<TankPopulator>("Tank", templates);
			tank.gameObject.AddComponent<Animator>();
			tank.ParticlesLocator = Obj("Particles", tank.transform).transform;
			tank.GoopControl = Obj("Goop", tank.transform).transform;
			tank.profileImage = Add<MeshRenderer>("ProfileImage", tank.transform);
			tanks.tankPrefab = tank.gameObject;
			tanks.TankLocators = new Transform[FriendCapsuleManager.MaxNumFriends];
			tanks.NamePlates = new GameObject[FriendCapsuleManager.MaxNumFriends];
			var capsules = root.GetComponentInChildren<FriendCapsuleManager>(true);
			for (int i = 0; i < tanks.TankLocators.Length; i++)
			{
				tanks.TankLocators[i] = Obj("TankLocator" + i, tanks.transform).transform;
				// Its name plate is the tank's button.
				string tankId = i.ToString();
				tanks.NamePlates[i] = AddButton(tanks.transform, "NamePlate" + i, () => capsules.OnTankClicked(tankId)).gameObject;
				Add<Text>("Name", tanks.NamePlates[i].transform);
			}
		}

		static T AddOddballTexts<T>(T popup) where T : OddballUIIndividualPopup
		{
			popup.Name = Add<Text>("Name", popup.transform);
			popup.Location = Add<Text>("Location", popup.transform);
			popup.Perk = Add<Text>("Perk", popup.transform);
			popup.Description = Add<Text>("Description", popup.transform);
			popup.Locator = Obj("Locator", popup.transform).transform;
			AddButton(popup.transform, "Close", popup.OnCloseClicked);
			return popup;
		}
	}
}
