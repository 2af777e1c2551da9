/*
 * Forwards the scheduling and cancelling of local notifications, and badge changes, to a static
 * Java manager class through Unity's Android bridge. Each call opens its own AndroidJavaClass
 * handle and disposes it afterwards, so the single instance keeps no state of its own.
 */
namespace MelriLor.Notifications
{
    using System;
    using UnityEngine;

    /// <summary>
    /// Lazily created singleton that schedules and cancels local notifications on the device.
    /// </summary>
    public class LocalNotifications
    {
        private const string c_javaClass = "com.melrilor.notifications.LocalNotificationManager";

        private static LocalNotifications s_instance;

        private LocalNotifications()
        {
        }

        public static LocalNotifications Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new LocalNotifications();
                }

                return s_instance;
            }
        }

        /// <summary>
        /// DateTimeOffset reads ScheduledTime by its Kind: a Utc time gets a zero offset, while a
        /// Local or Unspecified one takes the device's offset, so the Kind decides the instant that
        /// fires.
        /// </summary>
        public void ScheduleNotification(LocalNotification notification)
        {
            // The Java side takes the fire time as milliseconds since the epoch.
            long fireTimeMillis = new DateTimeOffset(notification.ScheduledTime).ToUnixTimeMilliseconds();
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                // CallStatic finds the Java method by name and by the types of its arguments, so
                // the order and the types here, such as the long fire time, must match the Java
                // signature.
                manager.CallStatic("scheduleNotification", notification.ID, notification.Title, notification.Message, notification.Icon,
                    fireTimeMillis, notification.BadgeNumber, notification.AndroidNotificationIdentifier, notification.AndroidChannel);
            }
        }

        public void CancelNotification(int id)
        {
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                manager.CallStatic("cancelNotification", id);
            }
        }

        public void CancelAllNotifications()
        {
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                manager.CallStatic("cancelAllNotifications");
            }
        }

        public void SetApplicationIconBadgeNumber(int badgeNumber)
        {
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                manager.CallStatic("setBadgeNumber", badgeNumber);
            }
        }
    }
}
