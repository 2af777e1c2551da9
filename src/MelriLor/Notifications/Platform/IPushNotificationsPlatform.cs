namespace MelriLor.Notifications.Platform
{
    /// <summary>
    /// Platform side of push notifications; results come back through PushNotificationsComponent.
    /// </summary>
    public interface IPushNotificationsPlatform
    {
        void RegisterDevice();

        void UnregisterDevice();
    }
}
