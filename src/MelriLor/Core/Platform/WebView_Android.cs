/*
 * Drives a Java WebView through Unity's Android bridge: the constructor creates it, registers the
 * message object and callback method names and enables JavaScript; Dispose removes and releases it
 * and nulls the reference, so later calls reach a null object.
 */
using System;
using UnityEngine;

namespace MelriLor.Core.Platform
{
	class WebView_Android : IDisposable, IWebViewPlatform
	{
		AndroidJavaObject m_javaObject = null;

		public WebView_Android(string messageObject)
		{
			m_javaObject = new AndroidJavaObject ("com.melrilor.web.WebView");
			m_javaObject.Call<bool>("Initialise", new object[] { messageObject, "OnWebViewClosed", "OnWebViewLoaded", "OnWebViewError" });
			m_javaObject.Call("SetJavaScriptEnabled", new object[] { true });
		}

		public void Show()
		{
			m_javaObject.Call("SetVisible", new object[] { true });
		}

		public void Hide()
		{
			m_javaObject.Call("SetVisible", new object[] { false });
		}
		
		public void Load(System.Uri url)
		{
			// OriginalString passes the URI text exactly as it was given.
			m_javaObject.Call("LoadWebsite", new object[] { url.OriginalString });
		}

		public void ScrollEnabled(bool enabled)
		{
		}

		#region IDisposable Support
		public void Dispose()
		{
			m_javaObject.Call ("remove");
			m_javaObject.Dispose ();
			m_javaObject = null;
		}
		#endregion
	}
}
