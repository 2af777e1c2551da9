// Stand-in for the game's Java web view (com.melrilor.web.WebView). Nothing is drawn or fetched:
// the page asked for and whether the view is shown are kept and logged.
using UnityEngine;

namespace com.melrilor.web
{
	public class WebView
	{
		public string Url;
		public bool Visible;

		public bool Initialise(string messageObject, string closedMethod, string loadedMethod, string errorMethod)
		{
			return true;
		}

		public void SetJavaScriptEnabled(bool enabled)
		{
		}

		public void SetVisible(bool visible)
		{
			Visible = visible;
			Debug.Log("WebView: " + (visible ? "shown " : "hidden ") + Url);
		}

		public void LoadWebsite(string url)
		{
			Url = url;
		}
	}
}
