/*
 * Test harness that reads notification fields from UI input fields and schedules or cancels local
 * notifications through LocalNotifications.Instance.
 */
namespace MelriLor.Notifications.Tests
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class LocalNotificationTest : MonoBehaviour
    {
        /// <summary>
        /// All fields are assigned in the inspector; the numeric ones are parsed with int.TryParse.
        /// </summary>
        public InputField Id;
        public InputField Icon;
        public InputField Title;
        public InputField Message;
        public InputField Delay;
        public InputField Badge;
        public InputField DeepLink;
        public InputField IntentId;
        public InputField Channel;

        public void CancelOneLocalNotification()
        {
            Debug.Log("LocalNotificationTest.CancelOneLocalNotification()");

            int id = 0;
            // int.TryParse writes 0 when the text does not parse, so an empty Id field cancels
            // notification 0.
            int.TryParse(Id.text, out id);
            LocalNotifications.Instance.CancelNotification(id);
        }

        public void CancelAllLocalNotifications()
        {
            Debug.Log("LocalNotificationTest.CancelAllLocalNotifications()");
            LocalNotifications.Instance.CancelAllNotifications();
        }

        public void ScheduleLocalNotification()
        {
            Debug.Log("LocalNotificationTest.ScheduleLocalNotificationTest()");

            int id = 0;
            // Each numeric field that fails to parse ends up as 0, because TryParse overwrites the
            // preset value on failure.
            int.TryParse(Id.text, out id);

            int intentId = -1;
            int.TryParse(IntentId.text, out intentId);

            int delaySeconds = 0;
            int.TryParse(Delay.text, out delaySeconds);

            int badgeCount = 0;
            int.TryParse(Badge.text, out badgeCount);

            LocalNotification.Builder builder = new LocalNotification.Builder();
            builder.SetID(id);
            // An empty icon field leaves the builder's icon unset instead of passing an empty
            // string.
            if (!string.IsNullOrEmpty(Icon.text))
            {
                builder.SetIcon(Icon.text);
            }
            builder.SetTitle(Title.text);
            builder.SetMessage(Message.text);
            // Scheduled relative to local time; for example, a Delay of "30" sets the time 30
            // seconds after the button press.
            builder.SetScheduledTime(DateTime.Now.AddSeconds(delaySeconds));
            builder.SetBadgeNumber(badgeCount);
            builder.SetAndroidNotificationIdentifier(intentId);
            builder.SetAndroidChannel(Channel.text);
            LocalNotifications.Instance.ScheduleNotification(builder.Build());
        }
    }
}
