using System;

using Amazon.MobileAnalytics.Model;

namespace Amazon.MobileAnalytics.MobileAnalyticsManager.Internal
{
    /// <summary>
    /// Interface that defines operations for event delivery.
    /// </summary>
    public interface IDeliveryClient : IDisposable
    {
        /// <summary>
        /// Enqueues the event for delivery. The event is added to a non-blocking job queue for eventual processing by 
        /// a background thread. This method doesn't block on disk I/O to store the event and in doing so ensures that the
        /// calling thread can return to the caller as soon a possible. If the queue is full, the method blocks till the 
        /// background thread makes some space for the new job to be submitted.
        /// 
        /// As a side-effect, an attempt is made to deliver any event in the local storage.
        /// 
        /// </summary>
        /// <param name="eventObject">Event object.</param>
        void EnqueueEventsForDelivery(Amazon.MobileAnalytics.Model.Event eventObject);

        /// <summary>
        /// Method to attempt send any events residing in the local storage. The method employs a background thread to perform
        /// this operation and doesn't block the calling thread on it.
        /// 
        /// Any events that don't get delivered to the service are tried at a later point in time. The client buffers a 
        /// maximum of 100 events or 1 MB of size in the local storage. Any more events recorded when there are already 
        /// 100 events or 1 MB of size sitting in the local storage will be lost.
        /// 
        /// </summary>
        void AttemptDelivery();
    }
}
