namespace MelriLor.Core.Settings
{
	/// <summary>
	/// Writes debug settings out; each kind of setting passes itself to its own overload.
	/// </summary>
	public interface IDebugConfigWriter
	{
		void Save (DebugConfig.Value value);

		void Save (DebugConfig.Group group);

		void Save (DebugConfig.Screen screen);
	}
}
