/*
 * Lazily created singleton that forwards device push registration to a platform implementation and
 * relays the component's registration results as its own events. The constructor subscribes to the
 * PushNotificationsComponent singleton and builds the Android platform wrapper. A successful
 * registration stores the token in PushToken before raising DeviceRegistered.
 */
namespace MelriLor.Notifications
{
    using Core;
    using Notifications.Component;
    using Notifications.Platform;
    using System;

    class PushNotifications
    {
        private static PushNotifications s_instance;

        private IPushNotificationsPlatform m_notificationsPlatform;

        private PushNotifications()
        {
            PushNotificationsComponent notificationsComponent = SingletonBehaviour<PushNotificationsComponent>.Instance;

            notificationsComponent.DeviceRegistered += OnDeviceRegistration;
            notificationsComponent.DeviceRegistrationError += OnDeviceRegistrationError;

            // This wrapper is built whatever platform the app runs on.
            m_notificationsPlatform = new PushNotificationsPlatform_Android(notificationsComponent);
        }

        public event Action<string> DeviceRegistered;
        public event Action<string> DeviceRegistrationError;

        public string PushToken
        {
            get;
            private set;
        }

        public static PushNotifications Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new PushNotifications();
                }

                return s_instance;
            }
        }

        public void RegisterDevice()
        {
            // Results arrive later through the component's events, not as a return value.
            m_notificationsPlatform.RegisterDevice();
        }

        public void UnregisterDevice()
        {
            m_notificationsPlatform.UnregisterDevice();
        }

        #region notifications delegates
        private void OnDeviceRegistration(string pushToken)
        {
            // Stored before the event is raised, so handlers that read PushToken see the new
            // value.
            PushToken = pushToken;

            if(DeviceRegistered != null)
            {
                DeviceRegistered.Invoke(PushToken);
            }
        }
        private void OnDeviceRegistrationError(string error)
        {
            if (DeviceRegistrationError != null)
            {
                DeviceRegistrationError.Invoke(error);
            }
        }
        #endregion
    }
}
