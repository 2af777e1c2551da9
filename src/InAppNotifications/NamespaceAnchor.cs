// The using directive in SocialShareManager.cs names this namespace, which declares nothing.
namespace InAppNotifications
{
}
