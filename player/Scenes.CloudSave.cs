// The cloud save part of the "Game" scene: CloudConflictResolutionPopup, which asks the player to
// keep the local or the cloud profile (a Keep button on each side). The "Settings" popup, whose
// buttons sign in to Google Play and open the saved games, is built with the other screens
// (Scenes.Screens.cs).
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>Adds the cloud conflict popup under popups.</summary>
		static void AddCloudSave(Transform popups, PopupManager manager)
		{
			// The dialog sits on an object that stays active, holding its popup as a child.
			var conflict = Add<CloudConflictResolutionPopup>("CloudConflictResolution", popups);
			conflict.Popup = AddPopup("CloudConflictPopup", conflict.transform, manager);
			conflict.LocalProfile = AddProfileUI("Local", conflict.Popup.transform);
			conflict.ServerProfile = AddProfileUI("Server", conflict.Popup.transform);
			AddButton(conflict.Popup.transform.Find("Local"), "Keep", conflict.ChooseLocal);
			AddButton(conflict.Popup.transform.Find("Server"), "Keep", conflict.ChooseServer);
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
