// The using directive in ClickerNotifications.cs names this namespace, which declares nothing.
namespace MelriLor.Notifications.iOS
{
}
