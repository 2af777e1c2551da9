// Stand-in for the game's Java web view (com.melrilor.web.WebView). Nothing is drawn or fetched:
// the page asked for is kept and logged when the view is shown or hidden.
using UnityEngine;

namespace com.melrilor.web
{
	public class WebView
	{
		public string Url;

		public bool Initialise(string messageObject, string closedMethod, string loadedMethod, string errorMethod)
		{
			return true;
		}

		public void SetJavaScriptEnabled(bool enabled)
		{
		}

		public void SetVisible(bool visible)
		{
			Debug.Log("WebView: " + (visible ? "shown " : "hidden ") + Url);
		}

		public void LoadWebsite(string url)
		{
			Url = url;
		}
	}
}
