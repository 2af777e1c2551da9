namespace MelriLor.Notifications.Platform
{
    using Notifications.Component;
    using UnityEngine;

    /// <summary>
    /// Android push registration; results are reported to the component given here.
    /// </summary>
    public class PushNotificationsPlatform_Android : IPushNotificationsPlatform
    {
        private const string c_javaClass = "com.melrilor.notifications.PushNotificationManager";

        private PushNotificationsComponent m_component;

        public PushNotificationsPlatform_Android(PushNotificationsComponent component)
        {
            m_component = component;
        }

        public void RegisterDevice()
        {
            // The token comes back through UnitySendMessage to the component's object.
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                manager.CallStatic("registerDevice", m_component.gameObject.name);
            }
        }

        public void UnregisterDevice()
        {
            using (var manager = new AndroidJavaClass(c_javaClass))
            {
                manager.CallStatic("unregisterDevice");
            }
        }
    }
}
