namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Hosts the online services, so a service can find the others it depends on in Start.
    /// </summary>
    public interface IOnlineServiceManager
    {
        /// <summary>
        /// Returns null when no service of that type is hosted.
        /// </summary>
        T GetService<T>() where T : OnlineService;
    }
}
