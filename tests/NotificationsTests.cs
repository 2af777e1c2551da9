/*
 * Covers push registration through the EnableNotifications lesson and again on the next start. It
 * also checks local notifications being scheduled and then cancelled by request code or all at
 * once. The last test follows the storage-permission popup from its Allow or Deny button to the
 * system request, the launcher's toggle and the recorded analytics event.
 */
using System;
using System.Linq;
using com.melrilor.notifications;
using com.unity3d.player;
using MelriLor.Core;
using MelriLor.Notifications;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using UnityEngine;
using Xunit;

namespace Tests
{
	public class NotificationsTests
	{
		[Fact]
		public void EnablingNotificationsRegistersForPushAndTheNextStartRegistersAgain()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var game = GameCoreTests.PlayBought(dir);
				// The first ad boost starts the EnableNotifications lesson; reading it through registers.
				GameCoreTests.Open(ClickerUIController.ClickerButtonType.AdBoost).GetComponent<AdBoostController>().SpinButton.OnPointerClick(null);
				Engine.Run(46);
				// The lesson is up, but nothing has registered yet, so the push token is still
				// empty.
				Assert.Equal(Tutorial.TutorialType.EnableNotifications, TutorialManager.Instance.CurrentTutorial.Type);
				Assert.True(string.IsNullOrEmpty(PushNotifications.Instance.PushToken));
				var tap = TutorialManager.Instance.Popup.TapToContinueButton.GetComponent<UnityEngine.UI.Button>();
				// A Button ignores clicks while it isn't interactable, so this waits up to 20
				// frames for it.
				for (int i = 0; i < 20 && !tap.IsInteractable(); i++) Engine.RunFrame();
				tap.OnPointerClick(null);
				Engine.Run(2);
				Assert.True(TutorialManager.Instance.IsComplete(Tutorial.TutorialType.EnableNotifications));
				Assert.False(string.IsNullOrEmpty(PushNotifications.Instance.PushToken));
				// The pause lets the game store its state before this run ends, so the second run
				// starts with the lesson already read.
				Engine.SendApplicationMessage("OnApplicationPause", true);
			});
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				// The manager must exist straight after the start, before any frame runs.
				Assert.NotNull(Singleton<TIRPCubedManager>.Instance); // the first scene's, once built there
				Engine.Run(2);
				// The second run registers again on its own, with no lesson, within two frames.
				Assert.False(string.IsNullOrEmpty(PushNotifications.Instance.PushToken));
			});
		}

		[Fact]
		public void ScheduledNotificationsAreCancelledOneByRequestCodeThenAll()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Player.Scenes.Start(dir);
				Engine.Run(1);
				var fireAt = DateTime.Now.AddHours(8);
				ClickerNotifications.ScheduleNotification("Cash", "Your rooms are full", fireAt, 7);
				ClickerNotifications.ScheduleNotification("Present", "A present arrived", fireAt, 9, 3, 2);
				var first = LocalNotificationManager.Scheduled[0];
				// The scheduled list keeps the order of scheduling and identifies each
				// notification by the request code passed in.
				Assert.Equal(new[] { 7, 9 }, LocalNotificationManager.Scheduled.Select(n => n.Id));
				Assert.Equal(("Cash", "tir_notification_icon", "default"), (first.Title, first.Icon, first.Channel));
				// The fire time is stored as Unix milliseconds of the local time, converted
				// through DateTimeOffset with the local offset.
				Assert.Equal(new DateTimeOffset(fireAt).ToUnixTimeMilliseconds(), first.FireTimeMillis);

				ClickerNotifications.CancelNotification(7);
				// Cancelling code 7 removes only that entry; 9 stays.
				Assert.Equal(new[] { 9 }, LocalNotificationManager.Scheduled.Select(n => n.Id));

				LocalNotificationManager.BadgeNumber = 2; // the delivered notification's badge
				ClickerNotifications.CancelAllNotifications();
				Assert.Empty(LocalNotificationManager.Scheduled);
				// Cancelling all also resets the badge, so the 2 set above drops to 0.
				Assert.Equal(0, LocalNotificationManager.BadgeNumber);
			});
		}

		[Fact]
		public void ThePermissionsPopupAsksTheSystemAndRecordsTheAnswer()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var ui = GameCoreTests.Play(dir)._clickerUIController;
				var popup = PermissionsPopup.Instance;
				// The second UI button is the ad boost launcher; its toggle is switched on before
				// the popup is shown for it.
				var launcher = (AdBoostPopupLauncher)ui.Buttons[1];
				launcher.Button.isOn = true;
				popup.ShowPopup(launcher);

				GameCoreTests.Tap(popup.Popup, "Allow");
				var activity = UnityPlayer.currentActivity;
				// Allow passes the request on to the system, which now waits on both storage
				// permissions.
				Assert.Equal(new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" }, activity.PendingPermissions);
				// Answers the system request as granted.
				activity.AnswerPermissionRequest(true);

				Assert.True(Singleton<PermissionsManager>.Instance.IsPermissionAllowed(PermissionsManager.Permission.WRITE_EXTERNAL_STORAGE));
				Assert.True(launcher.Button.isOn);
				Assert.False(popup.Popup.gameObject.activeSelf);
				// The input shield that the popup raised is lowered again once it closes.
				Assert.False(ui.InputShield.enabled);
				var recorded = MobileAnalyticsManager.RecordedEvents.Last(e => e.EventType == "IVI_Permission");
				// Both metrics are 1 because the player allowed in the game's popup and the system
				// granted too.
				Assert.Equal(1, recorded.Metrics["InternalPopupAllowed"]);
				Assert.Equal(1, recorded.Metrics["SystemPopupAllowed"]);

				// Denied in the popup itself: the system is not asked.
				popup.ShowPopup(launcher);
				GameCoreTests.Tap(popup.Popup, "Deny");
				// No system request is left pending after a Deny.
				Assert.Null(activity.PendingPermissions);
				// A Deny turns the launcher's toggle off and closes the popup.
				Assert.False(launcher.Button.isOn || popup.Popup.gameObject.activeSelf);
				Assert.Equal(0, MobileAnalyticsManager.RecordedEvents.Last(e => e.EventType == "IVI_Permission").Metrics["InternalPopupAllowed"]);
			});
		}
	}
}
