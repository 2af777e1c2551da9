using MelriLor.Core.Platform;

namespace MelriLor.Core
{
	/// <summary>
	/// A native web view. The platform sends its close, load and error events as messages to the
	/// GameObject named here.
	/// </summary>
	public class WebView
	{
		private IWebViewPlatform m_platform;

		public WebView(string messageObject)
		{
#if UNITY_ANDROID
			m_platform = new WebView_Android(messageObject);
#else
			m_platform = new WebView_Stub();
#endif
		}

		public void Load(System.Uri url)
		{
			m_platform.Load(url);
		}

		public void Show()
		{
			m_platform.Show();
		}
	}
}
