// The using directive in IAPPurchaseObjectController.cs names this namespace, which declares nothing.
namespace MelriLor.Store.StoreTypes
{
}
