namespace MelriLor.Notifications.Platform
{
    using Notifications.Component;

    /// <summary>
    /// Android push registration; results are reported to the component given here.
    /// </summary>
    public class PushNotificationsPlatform_Android : IPushNotificationsPlatform
    {
        private PushNotificationsComponent m_component;

        public PushNotificationsPlatform_Android(PushNotificationsComponent component)
        {
            m_component = component;
        }

        public void RegisterDevice()
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }

        public void UnregisterDevice()
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }
    }
}
