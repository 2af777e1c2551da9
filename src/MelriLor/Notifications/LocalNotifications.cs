namespace MelriLor.Notifications
{
    /// <summary>
    /// Lazily created singleton that schedules and cancels local notifications on the device.
    /// </summary>
    public class LocalNotifications
    {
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

        public void ScheduleNotification(LocalNotification notification)
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }

        public void CancelNotification(int id)
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }

        public void CancelAllNotifications()
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }

        public void SetApplicationIconBadgeNumber(int badgeNumber)
        {
            throw new System.NotImplementedException("Step 17 of 19: notifications and permissions: LocalNotifications, the push layer, the Android side");
        }
    }
}
