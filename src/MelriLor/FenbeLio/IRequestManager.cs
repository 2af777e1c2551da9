namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Sends requests to the server and completes them; WWWRequestManager does the transfer and
    /// FenbeLioManager fronts it for the services.
    /// </summary>
    public interface IRequestManager
    {
        bool IsReady { get; }

        void SendRequest(Request r);

        /// <summary>
        /// Completes finished or timed-out requests; expected each frame.
        /// </summary>
        void UpdateRequests();

        /// <summary>
        /// An empty value removes the Accept-Language header.
        /// </summary>
        void SetLanguageAcceptHeader(string content);
    }
}
