/*
 * Connectivity backend that does nothing on Start or Stop and always reports Online, so it never
 * sends change messages.
 */
using MelriLor.Core.Platform;
using MelriLor.Core;

namespace MelriLor.Core.Platform
{
	public class NetworkConnectivity_Stub : INetworkConnectivity
	{
		public NetworkConnectivity_Stub ()
		{
		}
		#region INetworkConnectivity implementation

		public void Start (string messageReceiverName)
		{
		}

		public void Stop ()
		{
		}

		public MelriLor.Core.NetworkState.Status GetNetworkState ()
		{
			return MelriLor.Core.NetworkState.Status.Online;
		}

		#endregion
	}
}
