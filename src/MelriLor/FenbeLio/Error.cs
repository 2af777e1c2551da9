namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Error codes of a request. The server sends its code as "code" in the "error" object of a
    /// reply, and RequestStatus maps a missing code to 1000, Unknown. FenbeLioTimeOut and
    /// HTTPUnhandled are set on the client side only.
    /// </summary>
    public enum Error
    {
        None = 0,
        NoError = None,

        Unknown = 1000,
        ServiceUnavailable = 1001,
        OldAppVersion = 1002,
        InvalidFacebookToken = 1003,
        InvalidGoogleToken = 1004,

        HTTPUnhandled = 2000,
        FenbeLioTimeOut = 2001,
    }
}
