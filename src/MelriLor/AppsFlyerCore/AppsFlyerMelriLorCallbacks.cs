using MelriLor.Analytics;
using MelriLor.Core;
using UnityEngine;

namespace MelriLor.AppsFlyerCore
{
    /// <summary>
    /// Implements the callbacks from the AppsFlyer class so we can forward them to
    /// the singleton.
    /// </summary>
    public class AppsFlyerMelriLorCallbacks : MonoBehaviour
    {
        /// <summary>
        /// Called from native.
        /// </summary>
        public void didReceiveConversionData(string conversionData)
        {
            // Accessing Instance may create the manager if it does not exist yet, in which case no
            // handlers are attached and only the stored property keeps the result.
            Singleton<AppsFlyerManager>.Instance.NotifyReceivedConversionData(conversionData);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void didReceiveConversionDataWithError(string error)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyReceivedConversionDataWithError(error);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void didFinishValidateReceipt(string validateResult)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyFinishedValidateReceipt(validateResult);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void didFinishValidateReceiptWithError(string error)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyFinishedValidateReceiptWithError(error);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void onAppOpenAttribution(string validateResult)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyAppOpenedAttribution(validateResult);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void onAppOpenAttributionFailure(string error)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyAppOpenedAttributionFailure(error);
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void onInAppBillingSuccess()
        {
            Singleton<AppsFlyerManager>.Instance.NotifyInAppBillingSuccess();
        }

        /// <summary>
        /// Called from native.
        /// </summary>
        public void onInAppBillingFailure(string error)
        {
            Singleton<AppsFlyerManager>.Instance.NotifyInAppBillingFailure(error);
        }
    }
}
