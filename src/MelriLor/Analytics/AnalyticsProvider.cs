using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Base class for analytic providers. Implements is a scriptable object.
    /// </summary>
    public abstract class AnalyticsProvider : ScriptableObject
    {
        /// <summary>
        /// Starts a new session.
        /// </summary>
        public abstract void ResumeSession();

        /// <summary>
        /// Ends the current session.
        /// </summary>
        public abstract void PauseSession();

        /// <summary>
        /// Sends an analytic event.
        /// </summary>
        public abstract void Send(AnalyticEvent analyticEvent);

        /// <summary>
        /// Sends a monetisation event.
        /// </summary>
        public abstract void MonetisationEvent(string type, float price, string currency_code, string formatted_price, int quantity, Dictionary<string, object> transactionData);
    }
}
