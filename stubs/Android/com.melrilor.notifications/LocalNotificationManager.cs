// Stand-in for the game's Java notification plugin com.melrilor.notifications.LocalNotificationManager:
// scheduled notifications are kept in a list (one per id, a new one replacing the old) and logged,
// and the app icon's badge number is kept. Nothing is shown.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace com.melrilor.notifications
{
	public class LocalNotificationManager
	{
		public class Notification
		{
			public int Id;
			public string Title;
			public string Message;
			public string Icon;
			public long FireTimeMillis;
			public string Channel;
		}

		public static readonly List<Notification> Scheduled = new List<Notification>();

		public static int BadgeNumber;

		public static void scheduleNotification(int id, string title, string message, string icon, long fireTimeMillis, int badgeNumber, int identifier, string channel)
		{
			cancelNotification(id);
			Scheduled.Add(new Notification { Id = id, Title = title, Message = message, Icon = icon, FireTimeMillis = fireTimeMillis, Channel = channel });
			Debug.Log("Android: notification " + id + " \"" + title + "\" at " + DateTimeOffset.FromUnixTimeMilliseconds(fireTimeMillis).LocalDateTime);
		}

		public static void cancelNotification(int id)
		{
			Scheduled.RemoveAll(n => n.Id == id);
		}

		public static void cancelAllNotifications()
		{
			Scheduled.Clear();
		}

		public static void setBadgeNumber(int badgeNumber)
		{
			BadgeNumber = badgeNumber;
		}
	}
}
