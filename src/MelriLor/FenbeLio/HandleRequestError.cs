namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Called for a completed request whose status carries the error code it was registered for.
    /// </summary>
    public delegate void HandleRequestError(Request request);
}
