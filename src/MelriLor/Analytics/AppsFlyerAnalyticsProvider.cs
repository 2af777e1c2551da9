/*
 * Forwards selected analytics events and purchase receipts to AppsFlyer. An event is sent when its
 * name is in the serialized list, or when the optional handler asset accepts it; the handler may
 * also return a different event to send instead. Attribute values are sent as strings.
 * Monetisation events only trigger receipt validation when the transaction data carries string
 * Signature and PurchaseData entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

namespace MelriLor.Analytics
{
    /// <summary>
    /// An AnalyticsProvider that passes events along to AppsFlyer.
    /// </summary>
    public class AppsFlyerAnalyticsProvider : AnalyticsProvider
    {
        [SerializeField]
        private string[] m_eventsToTrack;

        [SerializeField]
        private string m_googleIABPublicKey;

        [SerializeField]
        private AppsFlyerAppEventHandler m_appEventHandler;

        // Lookup for events we want to track.
        private HashSet<string> m_optimisedEventsToTrack;

        /// <inheritdoc/>
        public override void ResumeSession() { }

        /// <inheritdoc/>
        public override void PauseSession() { }
        
        /// <inheritdoc/>
        public override void Send(AnalyticEvent analyticEvent)
        {
            InitEventsIfNecessary();

            bool shouldSend = false;

            // The |= lets either the name list or the handler enable sending; neither can veto the
            // other.
            shouldSend |= m_optimisedEventsToTrack.Contains(analyticEvent.Name);

            if (m_appEventHandler != null)
            {
                bool handlerAccepted;
                // The handler's returned event replaces the original, so the name and attributes
                // sent afterwards are the handler's.
                analyticEvent = m_appEventHandler.ProcessAppEvent(analyticEvent, out handlerAccepted);
                shouldSend |= handlerAccepted;
            }

            if (!shouldSend) return;

            var attributesToSend = new Dictionary<string, string>();
            foreach (var attribute in analyticEvent.Attributes)
            {
                // Every value is converted with ToString, so numbers are sent as text in the
                // current culture's format.
                attributesToSend[attribute.Key] = attribute.Value.ToString();
            }
            AppsFlyer.trackRichEvent(analyticEvent.Name, attributesToSend);
        }

        /// <inheritdoc/>
        public override void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<string, object> transactionData)
        {
            object signature, purchaseData;
            // Both keys must be present and hold strings; otherwise nothing is sent to AppsFlyer
            // for this purchase.
            if (transactionData != null && transactionData.TryGetValue("Signature", out signature) && signature is string &&
                transactionData.TryGetValue("PurchaseData", out purchaseData) && purchaseData is string)
            {
                AppsFlyer.validateReceipt(m_googleIABPublicKey, purchaseData as string, signature as string, price.ToString(), currency_code, null);
            }
        }

        private void InitEventsIfNecessary()
        {
            if (m_optimisedEventsToTrack == null)
            {
                // The set is built once from the serialized array; later changes to
                // m_eventsToTrack are not seen.
                m_optimisedEventsToTrack = new HashSet<string>(m_eventsToTrack);
            }
        }
    }
}
