// Stand-in for the game's Java alert dialog (com.melrilor.AlertView). Nothing is drawn and no
// button is ever pressed: a shown alert is logged and stays visible.
using UnityEngine;

namespace com.melrilor
{
	public class AlertView
	{
		bool m_visible;

		public void Initialise(string receiver, string method)
		{
		}

		public void Show(string title, string message, string button0, string button1, string button2, bool displayAlways)
		{
			m_visible = true;
			Debug.Log("AlertView: " + title + " | " + message + " [" + button0 + "]");
		}

		public bool IsVisible()
		{
			return m_visible;
		}
	}
}
