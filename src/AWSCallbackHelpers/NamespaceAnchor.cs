namespace AWSCallbackHelpers
{
	/// <summary>
	/// Nothing in src/ uses a type of this namespace; this keeps the namespace declared so that the
	/// using directive in MelriLor/FenbeLio/Tasks/UserTasks.cs resolves.
	/// </summary>
	internal static class NamespaceAnchor
	{
	}
}
