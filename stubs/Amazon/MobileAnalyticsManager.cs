// Stand-in for the AWS SDK for Unity: MobileAnalyticsManager and the events it records. Nothing is sent:
// each recorded event is kept in MobileAnalyticsManager.RecordedEvents and logged.
using System;
using System.Collections.Generic;
using System.Linq;
using Amazon.CognitoIdentity;
using UnityEngine;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager
{
	public class MobileAnalyticsManager
	{
		private static Dictionary<string, MobileAnalyticsManager> s_instances = new Dictionary<string, MobileAnalyticsManager>();
		private static List<CustomEvent> s_recordedEvents = new List<CustomEvent>();

		private string m_appId;

		private MobileAnalyticsManager(string appId)
		{
			m_appId = appId;
		}

		/// <summary>
		/// Every event recorded by any manager, oldest first.
		/// </summary>
		public static List<CustomEvent> RecordedEvents { get { return s_recordedEvents; } }

		/// <summary>
		/// Raised when a delivery fails; the stand-in delivers nothing, so it is never raised.
		/// </summary>
		public event EventHandler<MobileAnalyticsErrorEventArgs> MobileAnalyticsErrorEvent;

		/// <summary>
		/// One manager per application id, shared by every caller that asks for it.
		/// </summary>
		public static MobileAnalyticsManager GetOrCreateInstance(string appId, CognitoAWSCredentials credentials, RegionEndpoint regionEndpoint)
		{
			MobileAnalyticsManager manager;
			if (!s_instances.TryGetValue(appId, out manager))
			{
				manager = new MobileAnalyticsManager(appId);
				s_instances[appId] = manager;
			}
			return manager;
		}

		public void ResumeSession()
		{
			Debug.Log("Amazon Mobile Analytics [" + m_appId + "]: session resumed");
		}

		public void PauseSession()
		{
			Debug.Log("Amazon Mobile Analytics [" + m_appId + "]: session paused");
		}

		public void RecordEvent(CustomEvent customEvent)
		{
			s_recordedEvents.Add(customEvent);
			Debug.Log("Amazon Mobile Analytics [" + m_appId + "]: " + customEvent);
		}
	}

	public class CustomEvent
	{
		public CustomEvent(string eventType)
		{
			EventType = eventType;
			Attributes = new Dictionary<string, string>();
			Metrics = new Dictionary<string, double>();
		}

		public string EventType { get; private set; }

		public Dictionary<string, string> Attributes { get; private set; }

		public Dictionary<string, double> Metrics { get; private set; }

		public void AddAttribute(string attributeName, string attributeValue)
		{
			Attributes[attributeName] = attributeValue;
		}

		public void AddMetric(string metricName, double metricValue)
		{
			Metrics[metricName] = metricValue;
		}

		public override string ToString()
		{
			return EventType
				+ " attributes {" + string.Join(", ", Attributes.Select(a => a.Key + "=" + a.Value)) + "}"
				+ " metrics {" + string.Join(", ", Metrics.Select(m => m.Key + "=" + m.Value)) + "}";
		}
	}

	/// <summary>
	/// A purchase, recorded under the event type "_monetization.purchase".
	/// </summary>
	public class MonetizationEvent : CustomEvent
	{
		public MonetizationEvent() : base("_monetization.purchase")
		{
		}

		public string ProductId { get; set; }

		public double Quantity { get; set; }

		public double ItemPrice { get; set; }

		public string ItemPriceFormatted { get; set; }

		public string Currency { get; set; }

		public override string ToString()
		{
			return string.Format("{0} product {1} quantity {2} price {3} ({4} {5})", EventType, ProductId, Quantity, ItemPrice, ItemPriceFormatted, Currency);
		}
	}

	public class MobileAnalyticsErrorEventArgs : EventArgs
	{
		public Exception Exception { get; }

		public List<Amazon.MobileAnalytics.Model.Event> UndeliveredEvents { get; }
	}
}
