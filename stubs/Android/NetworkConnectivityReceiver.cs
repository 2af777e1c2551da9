// Stand-in for the game's Java connectivity receiver (com.melrilor.NetworkConnectivityReceiver):
// whether a network interface is up. The loopback counts, as the game server's stand-in listens
// there. Changes are not reported.
using System.Linq;
using System.Net.NetworkInformation;

namespace com.melrilor
{
	public class NetworkConnectivityReceiver
	{
		public static void SetReceiverName(string name)
		{
		}

		public static bool IsConnected()
		{
			return NetworkInterface.GetAllNetworkInterfaces().Any(n => n.OperationalStatus == OperationalStatus.Up);
		}
	}
}
