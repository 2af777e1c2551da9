// Stand-in for the AWS SDK for Unity: AmazonMobileAnalyticsException, the error the service answers
// a delivery with.
using System;
using System.Net;

namespace Amazon.MobileAnalytics
{
	/// <summary>
	/// The stand-in delivers nothing, so nothing raises it.
	/// </summary>
	public class AmazonMobileAnalyticsException : Exception
	{
		public HttpStatusCode StatusCode { get; }

		public string ErrorCode { get; }
	}
}
