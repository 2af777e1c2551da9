// The cloud save part of the "Game" scene: the "Settings" popup with AboutController, whose
// buttons sign in to Google Play and open the saved games, and CloudConflictResolutionPopup, which
// asks the player to keep the local or the cloud profile.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the Settings popup and the cloud conflict popup under popups.</summary>
		static void AddCloudSave(Transform popups, PopupManager manager)
		{
			var settings = AddPopup("Settings", popups, manager);
			var about = settings.gameObject.AddComponent<AboutController>();
			// AboutController reaches these by name: the title's text, the buttons it hides, and
			// the third background child.
			var content = Obj("Content", Obj("Graphics", settings.transform).transform).transform;
			Add<Text>("Text", Obj("Title", content).transform);
			var buttons = Obj("Buttons", content).transform;
			foreach (var name in new[] { "GameThing", "RateGame", "Credits", "MoreGames", "BottomRow" }) Obj(name, buttons);
			var background = Obj("Background", content).transform;
			for (int i = 0; i < 3; i++) Obj("Layer" + i, background);
			about.SessionEarnings = Add<Text>("SessionEarnings", content);
			about.LifetimeEarnings = Add<Text>("LifetimeEarnings", content);
			about.TotalInvestors = Add<Text>("TotalInvestors", content);
			about.TotalResets = Add<Text>("TotalResets", content);

			// The dialog sits on an object that stays active, holding its popup as a child.
			var conflict = Add<CloudConflictResolutionPopup>("CloudConflictResolution", popups);
			conflict.Popup = AddPopup("CloudConflictPopup", conflict.transform, manager);
			conflict.LocalProfile = AddProfileUI("Local", conflict.Popup.transform);
			conflict.ServerProfile = AddProfileUI("Server", conflict.Popup.transform);
		}

		static CloudConflictResolutionPopup.ProfileUI AddProfileUI(string name, Transform popup)
		{
			var side = Obj(name, popup).transform;
			return new CloudConflictResolutionPopup.ProfileUI
			{
				SoftCurrencyText = Add<Text>("Cash", side),
				PremiumCurrencyText = Add<Text>("Gold", side),
				MutantText = Add<Text>("Mutants", side),
				LastSavedAtText = Add<Text>("LastSaved", side)
			};
		}
	}
}
