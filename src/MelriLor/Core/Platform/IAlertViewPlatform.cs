namespace MelriLor.Core.Platform
{
	/// <summary>
	/// Platform side of an AlertView. Button responses are sent as messages to the receiver named
	/// in Initialise.
	/// </summary>
	public interface IAlertViewPlatform
	{
		void Initialise (string messageReceiver);

		void Show (string title, string message, string button0, string button1, string button2, bool displayAlways);

		bool IsVisible();

		void Hide();
	}
}
