namespace MelriLor.Core.Platform
{
	/// <summary>
	/// Platform source of the network state. Changes are sent as messages to the receiver named in
	/// Start.
	/// </summary>
	public interface INetworkConnectivity
	{
		void Start (string messageReceiverName);

		void Stop ();

		MelriLor.Core.NetworkState.Status GetNetworkState ();
	}
}
