namespace MelriLor.Notifications.Component
{
    using Core;
    using System;

    /// <summary>
    /// The GameObject side of push notifications: the platform reports the registration result
    /// here, and PushNotifications listens to these events.
    /// </summary>
    public class PushNotificationsComponent : SingletonBehaviour<PushNotificationsComponent>
    {
        /// <summary>
        /// Raised with the push token.
        /// </summary>
        public event Action<string> DeviceRegistered;

        /// <summary>
        /// Raised with the error text.
        /// </summary>
        public event Action<string> DeviceRegistrationError;

        /// <summary>
        /// Called from native with the push token.
        /// </summary>
        public void OnDeviceRegistered(string token)
        {
            if (DeviceRegistered != null)
            {
                DeviceRegistered(token);
            }
        }

        /// <summary>
        /// Called from native with the error text.
        /// </summary>
        public void OnDeviceRegistrationError(string error)
        {
            if (DeviceRegistrationError != null)
            {
                DeviceRegistrationError(error);
            }
        }
    }
}
