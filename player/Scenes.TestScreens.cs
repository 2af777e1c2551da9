// The first commit's three test screens, each a scene of its own named after its class (the player
// starts one with --scene NAME): LocalNotificationTest with its nine fields and a button for each of
// its actions, PushNotificationTest with the two texts it finds by path, and TIRPCubedDemo, an
// OnGUI screen, beside the first scene's online part.
using MelriLor.Notifications.Tests;
using UnityEngine;
using UnityEngine.UI;

namespace Player
{
	public static partial class Scenes
	{
		static void RegisterTestScreens()
		{
			Engine.RegisterScene(nameof(LocalNotificationTest), BuildLocalNotificationTest);
			Engine.RegisterScene(nameof(PushNotificationTest), BuildPushNotificationTest);
			Engine.RegisterScene(nameof(TIRPCubedDemo), BuildTIRPCubedDemo);
		}

		static void BuildLocalNotificationTest()
		{
			var screen = new GameObject(nameof(LocalNotificationTest)).AddComponent<LocalNotificationTest>();
			foreach (var field in new[] { "Id", "Icon", "Title", "Message", "Delay", "Badge", "DeepLink", "IntentId", "Channel" })
				Set(screen, field, Add<InputField>(field, screen.transform));
			// Plain buttons: the screen has no SoundManager for the game's tap sound.
			Add<Button>("Schedule", screen.transform).onClick.AddListener(screen.ScheduleLocalNotification);
			Add<Button>("CancelOne", screen.transform).onClick.AddListener(screen.CancelOneLocalNotification);
			Add<Button>("CancelAll", screen.transform).onClick.AddListener(screen.CancelAllLocalNotifications);
		}

		static void BuildPushNotificationTest()
		{
			// The texts first: the screen finds them in its Awake.
			var panel = Obj("Panel", Obj("Canvas", new GameObject("Camera").transform).transform).transform;
			Add<Text>("Text", Obj("PushToken", panel).transform);
			Add<Text>("Error", panel);
			new GameObject(nameof(PushNotificationTest)).AddComponent<PushNotificationTest>();
		}

		static void BuildTIRPCubedDemo()
		{
			var demo = new GameObject(nameof(TIRPCubedDemo));
			demo.AddComponent<TIRPCubedDemo>();
			AddOnline(demo);
		}
	}
}
