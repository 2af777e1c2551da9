/*
 * Web view backend in which every method, Dispose included, does nothing, so no page loads and no
 * callbacks are sent.
 */
using System;
using UnityEngine;

namespace MelriLor.Core.Platform
{
	class WebView_Stub : IDisposable, IWebViewPlatform
	{
		public WebView_Stub ()
		{
		}

		public void Show()
		{
		}

		public void Hide()
		{
		}
		
		public void Load(System.Uri url)
		{
		}

		public void ScrollEnabled(bool enabled)
		{
		}

#region IDisposable Support
		public void Dispose()
		{
		}
		#endregion
	}
}
