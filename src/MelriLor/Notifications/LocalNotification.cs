/*
 * Holds the data for one local notification: id, icon, title, message, scheduled time, badge
 * number and two Android-specific fields. The nested Builder fills these in one call at a time and
 * then hands back the finished object. The properties have private setters, so outside code reads
 * them but only the nested Builder can assign them.
 */
namespace MelriLor.Notifications
{
    using System;

    /// <summary>
    /// A notification to show at a set time; made with LocalNotification.Builder and handed to
    /// LocalNotifications.ScheduleNotification.
    /// </summary>
    public class LocalNotification
    {
        /// <summary>
        /// Each setter keeps its value and returns the builder, so calls can be chained.
        /// </summary>
        public class Builder
        {
            /// <summary>
            /// Created together with the builder and returned as-is by Build. Later setter calls
            /// therefore change a notification that was already built, and repeated Build calls
            /// return the same object.
            /// </summary>
            private LocalNotification m_notification = new LocalNotification();

            public Builder SetID(int id)
            {
                m_notification.ID = id;
                return this;
            }

            public Builder SetIcon(string icon)
            {
                m_notification.Icon = icon;
                return this;
            }

            public Builder SetTitle(string title)
            {
                m_notification.Title = title;
                return this;
            }

            public Builder SetMessage(string message)
            {
                m_notification.Message = message;
                return this;
            }

            /// <summary>
            /// Stored exactly as given; nothing here converts the DateTime's Kind or checks that
            /// the time lies in the future.
            /// </summary>
            public Builder SetScheduledTime(DateTime scheduledTime)
            {
                m_notification.ScheduledTime = scheduledTime;
                return this;
            }

            public Builder SetBadgeNumber(int badgeNumber)
            {
                m_notification.BadgeNumber = badgeNumber;
                return this;
            }

            public Builder SetAndroidNotificationIdentifier(int androidNotificationIdentifier)
            {
                m_notification.AndroidNotificationIdentifier = androidNotificationIdentifier;
                return this;
            }

            public Builder SetAndroidChannel(string androidChannel)
            {
                m_notification.AndroidChannel = androidChannel;
                return this;
            }

            public LocalNotification Build()
            {
                return m_notification;
            }
        }

        /// <summary>
        /// Any value the builder never set keeps its default: 0 for the int properties, null for
        /// the strings, and DateTime.MinValue for ScheduledTime.
        /// </summary>
        public int ID { get; private set; }
        public string Icon { get; private set; }
        public string Title { get; private set; }
        public string Message { get; private set; }
        public DateTime ScheduledTime { get; private set; }
        public int BadgeNumber { get; private set; }
        public int AndroidNotificationIdentifier { get; private set; }
        public string AndroidChannel { get; private set; }
    }
}
