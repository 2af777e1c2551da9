// Stand-in for the AWS SDK for Unity: the Amazon Mobile Analytics model types that the game's
// interfaces (src/Amazon/MobileAnalytics) and AmazonAnalyticsProvider name.
using System.Collections.Generic;
using System.Text.Json;

namespace Amazon.MobileAnalytics.Model
{
	/// <summary>
	/// One event as delivered to the service; the stand-in delivers none, so it only reaches the game
	/// through MobileAnalyticsErrorEventArgs.UndeliveredEvents.
	/// </summary>
	public class Event
	{
		public string EventType { get; set; }

		public Dictionary<string, string> Attributes { get; set; }

		public Dictionary<string, double> Metrics { get; set; }

		public string MarshallToJson()
		{
			return JsonSerializer.Serialize(new Dictionary<string, object>
			{
				{ "eventType", EventType },
				{ "attributes", Attributes },
				{ "metrics", Metrics }
			});
		}
	}

	public class PutEventsRequest
	{
	}

	public class PutEventsResponse
	{
	}
}
