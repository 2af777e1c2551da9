// The using directive in MelriLor/FenbeLio/Tasks/UserTasks.cs names this namespace, which declares nothing.
namespace AWSCallbackHelpers
{
}
