namespace Amazon.MobileAnalytics.MobileAnalyticsManager.Internal
{
    /// <summary>
    /// A factory interface for delivery policies.
    /// </summary>
    public interface IDeliveryPolicyFactory
    {
        /// <summary>
        /// Gets the new instance of IDeliveryPolicy based on the relative connectivity between the device and 
        /// Amazon Mobile Analytics service.
        /// 
        /// The method returns a policy that can restrict or allows event delivery during times the client 
        /// may find itself to have poor to good connectivity with the service.
        /// </summary>
        /// <returns>The HTTP policy.</returns>
        IDeliveryPolicy NewConnectivityPolicy();
    }

    /// <summary>
    /// An interface that defines the connectivity capabilities of any concrete policy class.
    /// </summary>
    public interface IDeliveryPolicy
    {
        /// <summary>
        /// Determines whether this policy allows http communication with the Amazon Mobile Analytics service.
        /// </summary>
        /// <returns><c>true</c> if this instance is allowed; otherwise, <c>false</c>.</returns>
        bool IsAllowed();
    }
}
