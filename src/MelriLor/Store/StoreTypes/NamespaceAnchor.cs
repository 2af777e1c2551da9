namespace MelriLor.Store.StoreTypes
{
    /// <summary>
    /// Nothing in src/ uses a type of this namespace; this keeps the namespace declared so that the
    /// using directive in IAPPurchaseObjectController.cs resolves.
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
