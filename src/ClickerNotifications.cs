/*
 * Thin static wrappers over LocalNotifications and TIRPCubedManager for registering remote push,
 * scheduling one local notification and cancelling scheduled ones. The requestCode given when
 * scheduling is the notification ID, so cancelling with the same code targets it.
 */
using System;
using System.Timers;
using MelriLor.Notifications;
using UnityEngine;
using MelriLor.Core.Storage;
using MelriLor.Notifications.iOS;

public class ClickerNotifications : MonoBehaviour
{
    void Start ()
    {
    }

    void Update ()
    {
    }

    ///
    /// Register to get remote push notifications
    ///
    public static void RegisterNotification()
    {
        TIRPCubedManager.Instance.RegisterForPushNotifications();
    }

    /// <summary>
    /// Schedule a local notification.
    /// </summary>
    public static void ScheduleNotification(string title, string message, DateTime fireTimestamp, int requestCode, int androidCode = -1, int badgeNumber = 1)
    {
        // Each notification gets a fixed icon name and the "default" Android channel; androidCode
        // defaults to -1 when the caller gives none.
        var builder = new LocalNotification.Builder()
            .SetID(requestCode)
            .SetTitle(title)
            .SetMessage(message)
            .SetIcon("tir_notification_icon")
            .SetScheduledTime(fireTimestamp)
            .SetBadgeNumber(badgeNumber)
            .SetAndroidNotificationIdentifier(androidCode)
            .SetAndroidChannel("default");
        LocalNotifications.Instance.ScheduleNotification(builder.Build());
    }

    public static void CancelAllNotifications()
    {
        // Clearing every notification also resets the app icon badge to zero, which cancelling a
        // single one does not do.
        LocalNotifications.Instance.CancelAllNotifications();
        LocalNotifications.Instance.SetApplicationIconBadgeNumber(0);
    }

    public static void CancelNotification(int requestCode)
    {
        LocalNotifications.Instance.CancelNotification(requestCode);
    }
}
