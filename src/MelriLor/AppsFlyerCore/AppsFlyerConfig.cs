using System;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.AppsFlyerCore
{
    /// <summary>
    /// Contains information for the AppsFlyer service.
    /// </summary>
    public class AppsFlyerConfig : ScriptableObject
    {
        /// <summary>
        /// Developer key for AppsFlyer.
        /// </summary>
        public string DevKey;

        /// <summary>
        /// Whether In-App purchases are sandboxed (not executed with a real payment method).
        /// </summary>
        public bool SandboxPurchases;

        /// <summary>
        /// Whether debug logging is enabled.
        /// </summary>
        public bool EnableDebugLogging;
    }

    /// <summary>
    /// A manager for AppsFlyer.
    /// </summary>
    public class AppsFlyerManager : Singleton<AppsFlyerManager>
    {
        /// <summary>
        /// Information resulting from the conversion data process.
        /// </summary>
        public string ConversionData { get; private set; }

        /// <summary>
        /// Error when conversion data processing fails.
        /// </summary>
        public string ConversionError { get; private set; }

        /// <summary>
        /// Attribution link.
        /// </summary>
        public string AttributionLink { get; private set; }

        /// <summary>
        /// Error when attribution fails.
        /// </summary>
        public string AttributionError { get; private set; }

        /// <summary>
        /// Fired when we receive conversion data.
        /// </summary>
        public event Action<string> ReceivedConversionData;

        /// <summary>
        /// Fired when conversion data fails to be processed.
        /// </summary>
        public event Action<string> ReceivedConversionDataWithError;

        /// <summary>
        /// Fired when receipt validation finishes successfully.
        /// </summary>
        public event Action<string> FinishedValidateReceiptSuccess;

        /// <summary>
        /// Fired when receipt validation fails.
        /// </summary>
        public event Action<string> FinishedValidateReceiptWithError;

        /// <summary>
        /// Fired when an attribution succeeds.
        /// </summary>
        public event Action<string> AppOpenedAttribution;
        
        /// <summary>
        /// Fired when an attribution fails.
        /// </summary>
        public event Action<string> AppOpenedAttributionFailure;

        /// <summary>
        /// Fired when In-App-Billing is successfully validated.
        /// </summary>
        public event Action InAppBillingValidateSuccess;

        /// <summary>
        /// Fired when In-App-Billing fails validation.
        /// </summary>
        public event Action<string> InAppBillingValidateFailure;

        private AppsFlyerConfig m_config;

        /// <summary>
        /// Without a config the SDK is never initialised, and m_config stays null, which turns off
        /// debug logging in the Notify methods.
        /// </summary>
        private void Start()
        {
            AppsFlyerConfig config = ProjectConfig.Instance.GetConfig<AppsFlyerConfig>();
            if (config == null)
            {
                Debug.LogWarning("AppsFlyerConfig is not set on ConfigManager! AppsFlyer will not function!", this);
                return;
            }

            m_config = config;

            // The dev key and app id are set before debug logging and the listeners are
            // registered.
            AppsFlyer.init(config.DevKey);
            AppsFlyer.setAppID(Parameters.BundleIdentifier);

            if (config.EnableDebugLogging)
            {
                AppsFlyer.setIsDebug(true);
            }

            // Native code delivers results by object name and method name, so
            // "AppsFlyerTrackerCallbacks" must be the name of a scene object that carries
            // AppsFlyerMelriLorCallbacks with these exact method names.
            AppsFlyer.createValidateInAppListener("AppsFlyerTrackerCallbacks", "onInAppBillingSuccess", "onInAppBillingFailure");
            AppsFlyer.loadConversionData("AppsFlyerTrackerCallbacks", "didReceiveConversionData", "didReceiveConversionDataWithError");
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyReceivedConversionData(string conversionData)
        {
            if (m_config != null && m_config.EnableDebugLogging)
            {
                Debug.Log(conversionData);
            }
            // The latest result is kept so late subscribers can read it; earlier values are
            // overwritten.
            ConversionData = conversionData;
            if (ReceivedConversionData != null)
            {
                ReceivedConversionData(conversionData);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyReceivedConversionDataWithError(string error)
        {
            if (m_config != null && m_config.EnableDebugLogging)
            {
                Debug.Log(error);
            }
            ConversionError = error;
            if (ReceivedConversionDataWithError != null)
            {
                ReceivedConversionDataWithError(error);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyFinishedValidateReceipt(string validateResult)
        {
            if (FinishedValidateReceiptSuccess != null)
            {
                FinishedValidateReceiptSuccess(validateResult);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyFinishedValidateReceiptWithError(string error)
        {
            if (FinishedValidateReceiptWithError != null)
            {
                FinishedValidateReceiptWithError(error);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyAppOpenedAttribution(string validateResult)
        {
            // The attribution result is stored even though the parameter is named validateResult.
            AttributionLink = validateResult;

            if (AppOpenedAttribution != null)
            {
                AppOpenedAttribution(validateResult);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyAppOpenedAttributionFailure(string error)
        {
            AttributionError = error;

            if (AppOpenedAttributionFailure != null)
            {
                AppOpenedAttributionFailure(error);
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyInAppBillingSuccess()
        {
            if (InAppBillingValidateSuccess != null)
            {
                InAppBillingValidateSuccess();
            }
        }

        /// <summary>
        /// Called from the callbacks component, since we can't fire events directly from native calls.
        /// </summary>
        public void NotifyInAppBillingFailure(string error)
        {
            if (InAppBillingValidateFailure != null)
            {
                InAppBillingValidateFailure(error);
            }
        }
    }
}
