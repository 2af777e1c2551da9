// Stand-in for the AWS SDK for Unity: RegionEndpoint, the AWS region a client talks to.
namespace Amazon
{
	public class RegionEndpoint
	{
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint();

		private RegionEndpoint()
		{
		}
	}
}
