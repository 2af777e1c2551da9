/*
 * Reads connectivity from the static Java class NetworkConnectivityReceiver and tells it which
 * Unity object receives change messages.
 */
using UnityEngine;

namespace MelriLor.Core.Platform
{
	public class NetworkConnectivity_Android : MelriLor.Core.Platform.INetworkConnectivity
	{
		AndroidJavaClass m_receiverClass;

	    public NetworkConnectivity_Android()
		{
			m_receiverClass = new AndroidJavaClass("com.melrilor.NetworkConnectivityReceiver");
		}

		#region INetworkConnectivity implementation

		public void Start (string messageReceiverName)
		{
			m_receiverClass.CallStatic("SetReceiverName", messageReceiverName);
		}

		/// <summary>
		/// Stop does nothing, so the receiver name stays registered.
		/// </summary>
		public void Stop ()
		{
		}

		public MelriLor.Core.NetworkState.Status GetNetworkState ()
		{
			// A true from the Java side maps to Online, anything else to Offline.
			return m_receiverClass.CallStatic<bool>("IsConnected") ? MelriLor.Core.NetworkState.Status.Online : MelriLor.Core.NetworkState.Status.Offline;
		}

		#endregion
	}
}
