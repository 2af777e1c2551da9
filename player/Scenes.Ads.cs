// The ads part of the "Game" scene: AdvertisingManager and AdBoostVideoCacher, the ad boost wheel
// popup "AdBoost" (AdBoostController with its PressureGauge), the multiplier shown on the main
// screen, and the drone's video offer on the object "IviPopup". The Java ad bridge sends its
// rewards to "AdBoost", "IviPopup", "IAPStore" and "ClickerUI" by name.
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		public static void AddAds(Transform root, Transform canvas, Transform popups, PopupManager manager, ClickerUIController ui)
		{
			Add<AdvertisingManager>("AdvertisingManager", root);
			Add<AdBoostVideoCacher>("AdBoostVideoCacher", root);

			var popup = AddPopup("AdBoost", popups, manager);
			// The wheel's texts lock input through the CanvasGroup of their canvas.
			popup.gameObject.AddComponent<Canvas>();
			popup.gameObject.AddComponent<CanvasGroup>();
			var wheel = popup.gameObject.AddComponent<AdBoostController>();
			wheel.Popup = popup;
			wheel.WatchAdButton = Add<DCButton>("WatchAd", popup.transform);
			wheel.WatchAdButton.onClick.AddListener(wheel.OnWatchAdClicked);
			wheel.WatchAdText = Add<Text>("Text", wheel.WatchAdButton.transform);
			wheel.NoVideoText = Add<Text>("NoVideo", popup.transform);
			wheel.LoadingBar = Obj("LoadingBar", popup.transform);
			wheel.SpinButton = AddButton(popup.transform, "Spin", wheel.OnSpinClicked);
			AddButton(popup.transform, "Close", wheel.OnCloseClicked).onClick.AddListener(() => popups.parent.Find("AdBoostButton").GetComponent<DCToggle>().isOn = false);
			wheel.UpgradeButtonContainer = Obj("Upgrade", popup.transform);
			wheel.UpgradeButton = Add<DCButton>("UpgradeButton", wheel.UpgradeButtonContainer.transform);
			wheel.UpgradeButton.onClick.AddListener(wheel.OnUpgradeClicked);
			wheel.welcomeBack = ui.WelcomeBackObject;

			// Three zones of 60 degrees: 2x, 3x and 4x (one more each on the bought 4x wheel).
			// The gauge stands on its own object, which the scene holds without the AdBoostController that
			// its RequireComponent would add: the wheel's result comes from the controller's own timer.
			var gauge = Add<PressureGauge>("Gauge", popup.transform);
			Object.DestroyImmediate(gauge.GetComponent<AdBoostController>());
			wheel.PressureGauge = gauge;
			gauge.Arrow = Obj("Arrow", popup.transform).transform;
			gauge.Animator = gauge.gameObject.AddComponent<Animator>();
			gauge.AnimationCurve = AnimationCurve.Linear(0, 0, 1, 1);
			gauge.AnimationTime = 4;
			gauge.AnimationNumSpins = 3;
			gauge.AnglePadding = 5;
			gauge.ActiveMultiplierColour = gauge.InactiveMultiplierColour = Color.white;
			gauge.ZoneData = new PressureGauge.Zone[3];
			gauge.ZoneStyles = new PressureGauge.ZoneStyle[6];
			for (int i = 0; i < 3; i++)
			{
				var zone = Obj("Zone" + i, popup.transform);
				gauge.ZoneData[i] = new PressureGauge.Zone
				{
					BaseMultiplier = i + 2,
					FromAngle = i * 60 - 90,
					ToAngle = i * 60 - 30,
					MultiplierText = Add<Text>("Multiplier", zone.transform),
					Colourables = new[] { zone.AddComponent<Image>() },
					Glow = Obj("Glow", zone.transform),
				};
				gauge.ZoneStyles[i] = new PressureGauge.ZoneStyle { WheelType = PressureGauge.WheelType.Regular, Multiplier = i + 2, Segment = i + 1, Colour = Color.white };
				gauge.ZoneStyles[i + 3] = new PressureGauge.ZoneStyle { WheelType = PressureGauge.WheelType.Augmented, Multiplier = i + 3, Segment = i + 1, Colour = Color.white };
			}

			var shown = Add<AdBoostMultiplier>("AdBoostMultiplier", canvas);
			shown.CurrentMultiplierContainer = Obj("Multiplier", shown.transform);
			shown.CurrentMultiplierText = Add<Text>("Text", shown.CurrentMultiplierContainer.transform);
			shown.RemainingTimeContainer = Obj("RemainingTime", shown.transform);
			shown.RemainingTimeText = Add<Text>("Text", shown.RemainingTimeContainer.transform);
			shown.InactiveMultiplierContainer = Obj("Inactive", shown.transform);
			shown.IviContainer = Obj("Ivi", shown.transform);
			shown.IviCurrentMultiplierContainer = Obj("Multiplier", shown.IviContainer.transform);
			shown.IviCurrentMultiplierText = Add<Text>("Text", shown.IviCurrentMultiplierContainer.transform);
			shown.IviRemainingTimeContainer = Obj("RemainingTime", shown.IviContainer.transform);
			shown.IviRemainingTimeText = Add<Text>("Text", shown.IviRemainingTimeContainer.transform);

			// The drone's offer stays active to take the video's answer; its popup is a child.
			var ivi = Add<IviPopup>("IviPopup", popups);
			ivi.Popup = AddPopup("DronePopup", ivi.transform, manager);
			ivi.DroneCharacter = Obj("Drone", ivi.Popup.transform);
			ivi.DroneText = Add<Text>("Text", ivi.Popup.transform);
			ivi.Buttons = Obj("Buttons", ivi.Popup.transform);
			AddButton(ivi.Buttons.transform, "Watch", ivi.WatchVideoClick);
			AddButton(ivi.Buttons.transform, "Later", ivi.OnLaterPressed);
			ivi.Activate = Obj("Activate", ivi.Popup.transform);
		}
	}
}
