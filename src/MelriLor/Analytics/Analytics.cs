/*
 * Unity singleton that fans analytics out to a list of provider assets. Focus changes resume or
 * pause every provider's session, and Send passes an event to each provider in list order. Helpers
 * build events; ProductPurchasedEvent also sends a monetisation event to every provider at once
 * but returns the purchase event unsent, so the caller must call Send on it.
 */
using System;
using System.Collections.Generic;
using MelriLor.Core;
using Fabric.Crashlytics;

namespace MelriLor.Analytics
{
    public class Analytics : Singleton<Analytics>
    {
        public List<AnalyticsProvider> Providers = new List<AnalyticsProvider>();

        void Awake()
        {
            
        }

        void Start()
        {
        }
        
        /// <summary>
        /// Unity passes true when the application gains focus and false when it loses it, so
        /// sessions follow focus.
        /// </summary>
        void OnApplicationFocus(bool focus)
        {
            if (focus == true)
            {
                ResumeSession();
            }
            else
            {
                PauseSession();
            }
        }

        static public void ResumeSession()
        {
            foreach (var provider in Instance.Providers)
            {
                provider.ResumeSession();
            }
        }

        static public void PauseSession()
        {
            foreach (var provider in Instance.Providers)
            {
                provider.PauseSession();
            }
        }

        static public AnalyticEvent UserInfoEvent()
        {
            // Each value goes through the generic Add, so a null or empty string parameter is
            // logged and left out of the event.
            return Analytics.Event("User Info")
                .Add("Platform", Parameters.OS)
                .Add("OS", Parameters.OsVersion)
                .Add("Version", Parameters.AppVersion)
                .Add("VersionCode", Parameters.AppVersionCode)
                .Add("Language", Parameters.Language)
                .Add("Locale", Parameters.Locale)
                .Add("Device", Parameters.DeviceName)
                .Add("DeviceType", Parameters.DeviceType)
                .Add("Carrier", Parameters.Carrier)
                .Add("UDID", Parameters.UDID)
            ;
        }

        static public AnalyticEvent ProductPurchasedEvent(string product_id, string category, float price, string localised_price, 
            string currency_code, bool verified, string receipt, Dictionary<string, object> transactionData = null)
        {
            // A null or empty id returns null before any provider is notified, so callers must
            // check the result before calling Send.
            if (string.IsNullOrEmpty(product_id))
            {
                return null;
            }

            foreach (var provider in Analytics.Instance.Providers)
            {
                // Quantity is always 1 here, matching the fixed "Amount" attribute below.
                provider.MonetisationEvent(product_id, price, currency_code,localised_price,1, transactionData);
            }

            var totalTimeSpent = Singleton<TIRPCubedManager>.Instance.FenbeLioID;
            var total = ClickerAnalytics.Instance.InitialTimeStamp;

            // The attribute name of the AddString call is the value of
            // Parameters.AdvertisingIDType, so the key varies with that value; "Verified Status"
            // is set to the literal "Unknown".
            var analyticsEvent = Analytics.Event("Real Purchase Success")
                .Add("Type", product_id)
                .Add("Category", category)
                .Add("Amount", 1)
                .Add("Price", price)
                .Add("CurrencyCode", currency_code)
                .Add("LocalisedPrice", localised_price)
                .Add("Receipt", receipt)
                .AddString(Parameters.AdvertisingIDType, Parameters.AdvertisingID)
                .AddString("ov:Cohort", total.ToString())
                .AddString("FenbeLioID", totalTimeSpent.ToString())
                .Add("Verified Status", "Unknown");

            return analyticsEvent;
        }

        static public AnalyticEvent Event(string name)
        {
            return new AnalyticEvent(name);
        }

        static public void Send(AnalyticEvent analyticEvent)
        {
            foreach (var provider in Instance.Providers)
            {
                // Each provider is wrapped on its own, so an exception in one is sent to
                // Crashlytics and the remaining providers still receive the event.
                try
                {
                    provider.Send(analyticEvent);
                }
                catch (Exception ex)
                {
                    Log.Error($"Analytics | Could not send MonetisationEvent with provider");
                    Crashlytics.RecordCustomException("AnalyticsException", ex.Message, ex.StackTrace);
                }
            }
        }
    }
}
