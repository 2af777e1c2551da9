using System;
using MelriLor.Core.Platform;
using UnityEngine;

namespace MelriLor.Core
{
	/// <summary>
	/// A native alert. The platform sends the index of the pressed button as "OnAlertResponse" to
	/// the GameObject given here, which raises ButtonPressed.
	/// </summary>
	public class AlertView
	{
		/// <summary>
		/// Receives the platform's messages on the alert's GameObject.
		/// </summary>
		private class MessageReceiver : MonoBehaviour
		{
			public AlertView Owner;

			void OnAlertResponse(string message)
			{
				int button;
				if (Owner != null && int.TryParse(message, out button))
				{
					Owner.OnButtonPressed(button);
				}
			}
		}

		private IAlertViewPlatform m_platform;

		public event Action<int> ButtonPressed;

		public AlertView(GameObject messageReceiver)
		{
#if UNITY_ANDROID
			m_platform = new AlertViewPlatform_Android();
#else
			m_platform = new AlertViewPlatform_Stub();
#endif
			messageReceiver.AddComponent<MessageReceiver>().Owner = this;
			m_platform.Initialise(messageReceiver.name);
		}

		/// <summary>
		/// Shows a one-button alert with displayAlways set.
		/// </summary>
		public void ShowAlways(string title, string message, string button)
		{
			m_platform.Show(title, message, button, null, null, true);
		}

		public bool IsVisible()
		{
			return m_platform.IsVisible();
		}

		private void OnButtonPressed(int button)
		{
			if (ButtonPressed != null)
			{
				ButtonPressed(button);
			}
		}
	}
}
