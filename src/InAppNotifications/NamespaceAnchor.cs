namespace InAppNotifications
{
    /// <summary>
    /// Nothing in src/ uses a type of this namespace; this keeps the namespace declared so that the
    /// using directive in SocialShareManager.cs resolves.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
