/*
 * Declares storage for serialized events, keyed by app id: add an event, fetch up to a limit,
 * delete by row ids, and count or size the store.
 */
using System;
using System.Collections.Generic;
using ThirdParty.Json.LitJson;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager.Internal
{
	public interface IEventStore : IDisposable
	{
		void PutEvent(string value, string appId);
		List<JsonData> GetEvents(string appid, int maxAllowed);
		void DeleteEvent(List<string> rowIds);
		long NumberOfEvents(string appId);
		long DatabaseSize { get; }
	}
}
