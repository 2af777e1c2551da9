/*
 * Reader for platforms other than Android: Load returns null for every value, so DebugConfig.Load
 * changes no field.
 */
using MelriLor.Core.Settings;

namespace MelriLor.Core.Settings
{
	public class DebugConfigReader_Stub : IDebugConfigReader
	{
		public DebugConfigReader_Stub ()
		{
		}
		
		public object Load (DebugConfig.Value value)
		{
			return null;
		}
		
		public void Dispose ()
		{
		}
	}
}
