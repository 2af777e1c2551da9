namespace MelriLor.Core
{
	using System;

	/// <summary>
	/// Marks a ScriptableObject class whose assets are made by hand in the editor; it has no
	/// effect at run time.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class)]
	public class AssetCreatorAttribute : Attribute
	{
	}
}
