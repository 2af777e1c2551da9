/*
 * Starts named test scenes through Player.Scenes.Start and drives them as a user would: Screen
 * loads a scene, runs one frame and finds its root object by the scene's name, and Type writes
 * into a named InputField child. The tests then tap buttons and read the notification managers or
 * the GUILayout labels that the scenes update. The last test also runs a local game server on a
 * free port, set before its scene starts.
 */
using System;
using System.Linq;
using com.melrilor.notifications;
using MelriLor.Notifications;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
	/// <summary>The first commit's test screens, each started as the player's --scene NAME does.</summary>
	public class TestScreensTests
	{
		static GameObject Screen(string dir, string name)
		{
			Player.Scenes.Start(dir, name);
			Engine.Run(1);
			// Each scene must have a root object named after the scene, or Find returns null.
			return GameObject.Find(name);
		}

		static void Type(Transform screen, string field, string text)
		{
			screen.Find(field).GetComponent<InputField>().text = text;
		}

		[Fact]
		public void LocalNotificationTestSchedulesFromItsFieldsAndCancelsOneThenAll()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				var screen = Screen(dir, "LocalNotificationTest").transform;
				Type(screen, "Id", "5");
				Type(screen, "Title", "Rooms full");
				Type(screen, "Message", "Come back");
				Type(screen, "Delay", "60");
				// The time is taken just before the tap; a 60 second delay must put the fire time
				// 60000 to 61000 ms later, allowing up to a second of run time.
				long before = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				GameCoreTests.Tap(screen, "Schedule");
				var scheduled = LocalNotificationManager.Scheduled.Single();
				Assert.Equal((5, "Rooms full", "Come back"), (scheduled.Id, scheduled.Title, scheduled.Message));
				Assert.InRange(scheduled.FireTimeMillis - before, 60000, 61000);

				// An empty delay schedules at once.
				Type(screen, "Id", "6");
				Type(screen, "Delay", "");
				before = DateTimeOffset.Now.ToUnixTimeMilliseconds();
				GameCoreTests.Tap(screen, "Schedule");
				Assert.InRange(LocalNotificationManager.Scheduled.Last().FireTimeMillis - before, 0, 1000);

				Type(screen, "Id", "5");
				GameCoreTests.Tap(screen, "CancelOne");
				// Cancelling id 5 leaves only the id 6 notification; CancelAll then empties the
				// list.
				Assert.Equal(new[] { 6 }, LocalNotificationManager.Scheduled.Select(n => n.Id));
				GameCoreTests.Tap(screen, "CancelAll");
				Assert.Empty(LocalNotificationManager.Scheduled);
			});
		}

		[Fact]
		public void PushNotificationTestShowsTheDevicesToken()
		{
			var dir = Fresh.NewDataFolder();
			Fresh.Run(() =>
			{
				Screen(dir, "PushNotificationTest");
				Assert.NotNull(PushNotificationManager.Token);
				Assert.Equal(PushNotificationManager.Token, GameObject.Find("Camera/Canvas/Panel/PushToken/Text").GetComponent<Text>().text);
				Assert.Equal("", GameObject.Find("Camera/Canvas/Panel/Error").GetComponent<Text>().text);
			});
		}

		[Fact]
		public void TIRPCubedDemoLogsInAndRegistersForPush()
		{
			var dir = Fresh.NewDataFolder();
			int port = Fresh.FreePort();
			using (GameServer.Server.Start(port))
			{
				Fresh.Run(() =>
				{
					Player.Scenes.ServerPort = port;
					Screen(dir, "TIRPCubedDemo");
					Engine.Run(5);
					Assert.Equal(new[] { "Connected to FenbeLio: Yes" }, GUILayout.Labels);

					GUILayout.Tap("Login to FenbeLio");
					// Twenty frames are waited for the login before the labels must show the user
					// ID line.
					Engine.Run(20);
					Assert.Equal(new[] { "Connected to FenbeLio: Yes", "Current User ID: 1" }, GUILayout.Labels);

					// No token exists until Register is tapped; afterwards the manager's token and
					// PushNotifications' PushToken must match.
					Assert.Null(PushNotificationManager.Token);
					GUILayout.Tap("Register for Push Notes");
					Engine.Run(1);
					Assert.NotNull(PushNotificationManager.Token);
					Assert.Equal(PushNotificationManager.Token, PushNotifications.Instance.PushToken);
				});
			}
		}
	}
}
