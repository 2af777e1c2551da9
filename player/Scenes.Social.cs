// The social part of the "Game" scene: FacebookManager, the auth services the sign-in tasks look up
// by name (guid and facebook), the friend compare popup, and the sharing: SocialShareManager with
// its flash, shade, screenshot zone and the three share cards, and the share popup whose one
// destination, the phone's own share sheet, calls ShareWith("nativeshare").
using MelriLor.FenbeLio.AppIntegration;
using MelriLor.Social;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void AddSocial(Transform root, Transform canvas, Transform popups, PopupManager manager)
		{
			var facebook = Add<FacebookManager>("FacebookManager", root);
			Set(facebook, "m_initOnStart", true);
			Set(facebook, "m_requiredPermissions", "user_friends");
			var auth = Add<AuthServiceManager>("AuthServices", root);
			Set(auth, "m_authServiceHandlers", new AuthServiceHandler[] { auth.gameObject.AddComponent<GUIDAuthHandler>(), auth.gameObject.AddComponent<FacebookAuthHandler>() });

			// As the message dialog: an object that stays active, holding its popup.
			var compare = Add<FriendComparePopup>("FriendCompare", popups);
			compare.Popup = AddPopup("FriendComparePopup", compare.transform, manager);
			compare.UserData = AddCompareData("User", compare.Popup.transform);
			compare.FriendData = AddCompareData("Friend", compare.Popup.transform);
			compare.TimerText = Add<Text>("Timer", compare.Popup.transform);
			AddButton(compare.Popup.transform, "Share", compare.ShareFriendCompare);
			AddButton(compare.Popup.transform, "Close", compare.Close);

			var share = Add<SocialShareManager>("SocialShareManager", canvas);
			share.Canvas = canvas.GetComponent<Canvas>();
			share.ScreenShotZone = Add<RectTransform>("ScreenShotZone", share.transform);
			share.Darkenator = Obj("Darkenator", share.transform);
			share.Flash = Obj("Flash", share.transform);
			share.Darkenator.SetActive(false);
			share.Flash.SetActive(false);
			share.InviteStringID = new[] { "Dialog_FB_INVITE_Message" };

			var doomsday = Add<SocialShareDoomsdayPopulator>("DoomsdayCard", share.ScreenShotZone);
			doomsday.DoomsdayText = Add<Text>("Doomsdays", doomsday.transform);
			doomsday.MutantText = Add<Text>("Mutants", doomsday.transform);
			doomsday.Background = Add<Image>("Background", doomsday.transform);
			doomsday.ApocalypseBehind = Add<Image>("BehindApocalypse", doomsday.transform);
			doomsday.Environment = Add<Image>("Environment", doomsday.transform);
			doomsday.Apocalypse = Add<Image>("Apocalypse", doomsday.transform);
			share.DoomsdayPopulator = doomsday;

			var friend = Add<SocialShareFriendComparePopulator>("FriendCard", share.ScreenShotZone);
			friend.SocialTextID = new[] { "Social_Friend_Share" };
			friend.YourName = Add<Text>("YourName", friend.transform);
			friend.YourMutants = Add<Text>("YourMutants", friend.transform);
			friend.YourCoins = Add<Text>("YourCoins", friend.transform);
			friend.YourDoomsDay = Add<Text>("YourDoomsDay", friend.transform);
			friend.YourIcon = Add<Image>("YourIcon", friend.transform);
			friend.FriendName = Add<Text>("FriendName", friend.transform);
			friend.FriendMutants = Add<Text>("FriendMutants", friend.transform);
			friend.FriendCoins = Add<Text>("FriendCoins", friend.transform);
			friend.FriendDoomsDay = Add<Text>("FriendDoomsDay", friend.transform);
			friend.FriendIcon = Add<Image>("FriendIcon", friend.transform);
			share.FriendPopulator = friend;

			var roomie = Add<SocialShareRoomiePopulator>("RoomieCard", share.ScreenShotZone);
			roomie.SocialTextID = new[] { "Social_Roomie_Share" };
			roomie.RoomieName = Add<Text>("Name", roomie.transform);
			roomie.RoomieDescription = Add<Text>("Description", roomie.transform);
			roomie.RoomEnvironment = Add<Text>("Environment", roomie.transform);
			roomie.NamePanel = Add<Image>("NamePanel", roomie.transform);
			roomie.NamePanelGradient = Add<Image>("NamePanelGradient", roomie.transform);
			roomie.BackgroundColour = Add<Image>("Background", roomie.transform);
			roomie.RoomieIcon = Add<Image>("Icon", roomie.transform);
			roomie.RoomImage = Add<Image>("Room", roomie.transform);
			share.RoomiePopulator = roomie;
			foreach (var card in new GameObject[] { doomsday.gameObject, friend.gameObject, roomie.gameObject }) card.SetActive(false);

			var getSocial = Add<GetSocialPopup>("GetSocialPopup", popups);
			getSocial.Popup = Obj("Popup", getSocial.transform);
			getSocial.Popup.SetActive(false);
			getSocial.ShareImage = Add<Image>("ShareImage", getSocial.Popup.transform);
			getSocial.ButtonsHolder = Obj("Buttons", getSocial.Popup.transform);
			Add<Button>("NativeShare", getSocial.ButtonsHolder.transform).onClick.AddListener(() => share.ShareWith("nativeshare"));
			Add<Button>("Close", getSocial.Popup.transform).onClick.AddListener(getSocial.ClosePopup);
		}

		static FriendComparePopup.DataCompare AddCompareData(string side, Transform parent)
		{
			return new FriendComparePopup.DataCompare
			{
				Name = Add<Text>(side + "Name", parent),
				lifeTimeEarnings = Add<Text>(side + "Earnings", parent),
				lifeTimeMutants = Add<Text>(side + "Mutants", parent),
				DoomsDay = Add<Text>(side + "DoomsDay", parent),
				ProfileImage = Add<Image>(side + "Picture", parent),
			};
		}
	}
}
