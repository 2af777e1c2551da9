namespace MelriLor.FenbeLio
{
    /// <summary>
    /// Global access points, set by FenbeLioManager.Initialise; null before it runs.
    /// </summary>
    public static class CoreObjectManager
    {
        public static IRequestManager ServerConnection { get; set; }
        public static IOnlineServiceManager ServiceManager { get; set; }
        public static WWWDownloader Downloader { get; set; }
    }
}
