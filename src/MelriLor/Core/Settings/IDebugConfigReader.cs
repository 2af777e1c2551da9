using System;

namespace MelriLor.Core.Settings
{
	/// <summary>
	/// Reads debug overrides for config values from the platform's storage.
	/// </summary>
	public interface IDebugConfigReader : IDisposable
	{
		/// <summary>
		/// Returns null when there is no override, so the value keeps its configured default.
		/// </summary>
		object Load (DebugConfig.Value value);
	}
}
