namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Routes each completed request to the handlers registered for its server error code or its
    /// HTTP status code.
    /// </summary>
    public interface IRequestErrorHandler
    {
        void HandleErrors(Request request);

        void AddErrorHandler(Error errorCode, HandleRequestError handler);

        void AddErrorHandler(int httpStatusCode, HandleRequestError handler);

        void RemoveErrorHandler(Error errorCode, HandleRequestError handler);

        void RemoveErrorHandler(int httpStatusCode, HandleRequestError handler);
    }
}
