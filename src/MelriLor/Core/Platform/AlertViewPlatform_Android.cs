/*
 * Passes alert-dialog calls to a Java AlertView object through Unity's Android bridge; Initialise
 * creates that object, so it must run before Show, IsVisible, Hide or Dispose.
 */
using UnityEngine;

namespace MelriLor.Core.Platform
{
	public class AlertViewPlatform_Android : IAlertViewPlatform
	{
		private AndroidJavaObject m_javaObject = null;

		public AlertViewPlatform_Android()
		{
		}

		#region IAlertViewPlatform implementation

		public void Initialise (string messageReceiver)
		{
			m_javaObject = new AndroidJavaObject ("com.melrilor.AlertView");
			// Button responses come back as Unity messages to the named receiver object's
			// OnAlertResponse method.
			m_javaObject.Call ("Initialise", messageReceiver, "OnAlertResponse");
		}

		public void Show (string title, string message, string button0, string button1, string button2, bool displayAlways)
		{
			m_javaObject.Call("Show", title, message, button0, button1, button2, displayAlways);
		}

		public bool IsVisible()
		{
			return m_javaObject.Call<bool>("IsVisible");
		}

		public void Hide()
		{
			m_javaObject.Call ("Hide");
		}

		public void Dispose()
		{
			m_javaObject.Dispose();
			m_javaObject = null;
		}

		#endregion
	}
}
