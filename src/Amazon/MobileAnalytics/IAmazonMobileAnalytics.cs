using System;

using Amazon.Runtime;
using Amazon.MobileAnalytics.Model;

namespace Amazon.MobileAnalytics
{
    /// <summary>
    /// Interface for accessing AmazonMobileAnalytics
    /// </summary>
    public interface IAmazonMobileAnalytics : IDisposable
    {
        #region PutEvents

        /// <summary>
        /// PutEvents Asynchronous API
        /// Programmatically sending events to Amazon Mobile Analytics.
        /// </summary>
        /// <param name="request">The request object containing all the detail necessary
        ///  to make a valid request.</param>
        /// <param name="callback">An Action delegate that is invoked when the operation completes.</param>
        /// <param name="options">Used to set AsyncState. Other options are not used and should not be passed in.</param>
        void PutEventsAsync(PutEventsRequest request, AmazonServiceCallback<PutEventsRequest, PutEventsResponse> callback, AsyncOptions options = null);

        #endregion
    }
}
