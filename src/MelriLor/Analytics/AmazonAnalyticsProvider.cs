/*
 * Forwards analytics sessions and events to the Amazon Mobile Analytics manager. Every public
 * override first calls CreateManagerIfNeeded, which builds one manager from Cognito credentials
 * made from the serialized identifiers and regions, and keeps it in m_manager for all later calls.
 * Send maps each attribute by its TypeCode: numeric values become metrics, strings are split into
 * chunks of at most 255 characters, and any other type becomes a string attribute. When delivery
 * fails, the manager calls OnAnalyticsError, which writes the undelivered events and the exception
 * to Crashlytics.
 */
using System;
using System.Collections.Generic;
using Amazon.CognitoIdentity;
using Amazon.Runtime;
using Amazon.MobileAnalytics.MobileAnalyticsManager;
using Amazon.MobileAnalytics.Model;
using UnityEngine;
using MelriLor.Core;
using Fabric.Crashlytics;

namespace MelriLor.Analytics
{
    public class AmazonAnalyticsProvider : AnalyticsProvider
    {
        /// <summary>
        /// Public fields are serialized by Unity on this ScriptableObject, so the values stored in
        /// the provider asset replace these initializers.
        /// </summary>
        public string AccountIdentifier = "YOUR_AWS_ACCOUNT_ID";
        public string MobileAnalyticsApplicationIdentifier = String.Empty;
        public string IdentityPoolIdentifier = String.Empty;
        public string UnauthenticatedRole = String.Empty;
        public string AuthenticatedRole = String.Empty;
        public Amazon.RegionEndpoint CognitoRegion = Amazon.RegionEndpoint.USEast1;
        public Amazon.RegionEndpoint MobileAnalyticsRegion = Amazon.RegionEndpoint.USEast1;

        /// <summary>
        /// Null until the first call to CreateManagerIfNeeded; shared by the session, Send and
        /// MonetisationEvent methods.
        /// </summary>
        MobileAnalyticsManager m_manager;

        private void CreateManagerIfNeeded()
        {
            // An Amazon.UnityInitializer must exist before the manager is built; if none does, one
            // is added to the Analytics singleton's game object.
            if (Amazon.UnityInitializer.Instance == null)
            {
                Singleton<Analytics>.Instance.gameObject.AddComponent<Amazon.UnityInitializer>();
            }

            // Credentials and manager are built only on the first call; later calls reuse
            // m_manager and skip this block.
            if (m_manager == null)
            {
                var credentials = new CognitoAWSCredentials(AccountIdentifier, IdentityPoolIdentifier, UnauthenticatedRole, AuthenticatedRole, CognitoRegion);

                m_manager = MobileAnalyticsManager.GetOrCreateInstance(MobileAnalyticsApplicationIdentifier, credentials, MobileAnalyticsRegion);
                // The error handler is subscribed inside the run-once block, so each delivery
                // error reaches OnAnalyticsError once from this provider.
                m_manager.MobileAnalyticsErrorEvent += OnAnalyticsError;
                UnityEngine.Application.stackTraceLogType = StackTraceLogType.ScriptOnly;
                UnityEngine.Debug.logger.LogWarning("Pinpoint", "Pinpoint logs are hooked up and ready to go.");
            }
        }

        /// <summary>
        /// Writes a header line and then one Crashlytics line per event, serialized as JSON; an
        /// empty list writes nothing at all.
        /// </summary>
        private void LogEvents(List<Amazon.MobileAnalytics.Model.Event> events)
        {
            if (events.Count > 0)
            {
                Crashlytics.Log("--- Pinpoint Undelivered event logs ---");
            }
            foreach (var evt in events)
            {
                Crashlytics.Log($"Pinpoint {evt.MarshallToJson()}");
            }
        }

        /// <summary>
        /// Only AmazonMobileAnalyticsException is handled; any other exception type is ignored.
        /// Both branches log the undelivered events. They differ only in the label: a 400 response
        /// whose error code is a validation, serialization or bad-request code is recorded as "Lost
        /// Data", and every other case as "Other Error".
        /// </summary>
        private void OnAnalyticsError(object sender, MobileAnalyticsErrorEventArgs args)
        {
            UnityEngine.Application.stackTraceLogType = StackTraceLogType.ScriptOnly;
            Amazon.MobileAnalytics.AmazonMobileAnalyticsException mobileAnalyticsException = args.Exception as Amazon.MobileAnalytics.AmazonMobileAnalyticsException;
            if (mobileAnalyticsException != null)
            {
                if (mobileAnalyticsException.StatusCode == System.Net.HttpStatusCode.BadRequest
                    && (mobileAnalyticsException.ErrorCode.Equals("ValidationException", StringComparison.OrdinalIgnoreCase)
                        || mobileAnalyticsException.ErrorCode.Equals("SerializationException", StringComparison.OrdinalIgnoreCase)
                        || mobileAnalyticsException.ErrorCode.Equals("BadRequestException", StringComparison.OrdinalIgnoreCase)))
                {
                    LogEvents(args.UndeliveredEvents);
                    Crashlytics.RecordCustomException("Pinpoint", "Lost Data", mobileAnalyticsException.ToString());
                }
                else
                {
                    LogEvents(args.UndeliveredEvents);
                    Crashlytics.RecordCustomException("Pinpoint", "Other Error", mobileAnalyticsException.ToString());
                }
            }
        }

        /// <summary>
        /// Starts a new session.
        /// </summary>
        public override void ResumeSession()
        {
            // The null check covers the case where creation did not leave a manager, so a session
            // call then does nothing.
            CreateManagerIfNeeded();
            if (m_manager != null)
            {
                m_manager.ResumeSession();
            }
        }

        /// <summary>
        /// Ends the current session.
        /// </summary>
        public override void PauseSession()
        {
            CreateManagerIfNeeded();
            if (m_manager != null)
            {
                m_manager.PauseSession();
            }
        }

        /// <summary>
        /// Sends an analytic event to Amazon.
        /// </summary>
        public override void Send(AnalyticEvent analyticEvent)
        {
            CreateManagerIfNeeded();
            if (m_manager == null) return;

            // Each attribute is converted by its runtime TypeCode, then the whole event is
            // recorded once at the end.
            var amazonEvent = new CustomEvent(analyticEvent.Name);

            foreach (var keyPair in analyticEvent.Attributes)
            {
                var key = keyPair.Key;
                var type = keyPair.Value.GetTypeCode();

                // Example: an int 42 becomes metric 42.0; a 600-character string goes through
                // AddEventString; a bool true falls to the default case and becomes attribute
                // "True".
                switch (type)
                {
                    // SHORT, USHORT, INT, UINT, LONG, ULONG, FLOAT, DOUBLE
                    case TypeCode.Int16:                        // SHORT
                    case TypeCode.UInt16:                       // USHORT
                    case TypeCode.Int32:
                    case TypeCode.UInt32:                       // UINT
                    case TypeCode.Int64:
                    case TypeCode.UInt64:                       // ULONG
                    case TypeCode.Single:                       // FLOAT
                    case TypeCode.Double:
                        // Every listed numeric type is widened to double here, so integers and
                        // floats all arrive as metrics.
                        amazonEvent.AddMetric(key, keyPair.Value.ToDouble(null));
                        break;

                    // STRING
                    case TypeCode.String:                       // STRING
                        AddEventString(amazonEvent, key, keyPair.Value.ToString());
                        break;

                    // Unsupported / Catchall.. Convert to string
                    default:
                        // Types without a case, such as bool, char, decimal or DateTime, are sent
                        // as their ToString text without the 255-character split.
                        amazonEvent.AddAttribute(key, keyPair.Value.ToString());
                        break;
                }
            }

            m_manager.RecordEvent(amazonEvent);
        }

        /// <summary>
        /// A null or empty value becomes a single space so the attribute is still recorded. A null
        /// event or a null or empty name adds nothing.
        /// </summary>
        private void AddEventString(CustomEvent amazonEvent, string name, string value)
        {
            if (String.IsNullOrEmpty(value))
            {
                value = " ";
            }

            if (amazonEvent != null && !String.IsNullOrEmpty(name))
            {
                // 1024 is the max length for anything, but 255 is the hard limit if we're going to attempt
                // to trim it cleanly.
                if (value.Length > 255)
                {
                    // Example for a 600-character value: i=0 adds "name0" with characters 0–254,
                    // i=1 adds "name1" with 255–509, i=2 adds "name2" with the last 90; i=3 stops
                    // since 765 ≥ 600. A value of exactly 255 characters stays under the plain
                    // name, while longer ones never appear under it.
                    for (int i = 0; i*255 < value.Length; ++i)
                    {
                        int startChar = i * 255;
                        amazonEvent.AddAttribute(String.Format("{0}{1}", name, i), value.Substring(startChar, Math.Min(255, value.Length - startChar)));
                    }
                }
                else
                {
                    amazonEvent.AddAttribute(name, value);
                }
            }
        }

        /// <summary>
        /// Sends an analytic monetisation event to Amazon.
        /// </summary>
        public override void MonetisationEvent(string product, float price, string currency_code, string localised_price, int quantity, Dictionary<string, object> transactionData)
        {
            CreateManagerIfNeeded();
            if (m_manager != null)
            {
                // Only price, product id, formatted price, quantity and currency are recorded;
                // this provider does not read transactionData.
                var monetizationEvent = new MonetizationEvent();
                monetizationEvent.ItemPrice = price;
                monetizationEvent.ProductId = product;
                monetizationEvent.ItemPriceFormatted = localised_price;
                monetizationEvent.Quantity = quantity;
                monetizationEvent.Currency = currency_code;

                m_manager.RecordEvent(monetizationEvent);
            }
        }
    }
}
