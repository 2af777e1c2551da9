/*
 * Alert backend in which every call does nothing and IsVisible always reports false, so callers
 * see an alert that never appears.
 */
namespace MelriLor.Core.Platform
{
	public class AlertViewPlatform_Stub : IAlertViewPlatform
	{
		public AlertViewPlatform_Stub()
		{
		}
		
		#region IAlertViewPlatform implementation
		
		public void Initialise (string messageReceiver)
		{
		}

		public void Show (string title, string message, string button0, string button1, string button2, bool displayAlways)
		{
		}

		public bool IsVisible()
		{
			return false;
		}

		public void Hide()
		{
		}
        
		#endregion
	}
}
