namespace MelriLor.Core.Platform
{
	/// <summary>
	/// Platform side of a WebView.
	/// </summary>
	public interface IWebViewPlatform
	{
		void Show();

		void Hide();

		void Load(System.Uri url);

		void ScrollEnabled(bool enabled);
	}
}
