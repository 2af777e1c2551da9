using UnityEngine;

namespace MelriLor.Analytics
{
    /// <summary>
    /// Hook that lets a project rewrite or admit events before AppsFlyer; its shouldSend is
    /// combined by OR with the whitelist.
    /// </summary>
    public abstract class AppsFlyerAppEventHandler : ScriptableObject
    {
        /// <summary>
        /// Process the given event before it goes to AppsFlyer.
        /// Returns the event you wish to send to AppsFlyer. Set `shouldSend` to `true` if this event should send,
        /// or `false` if it should not.
        /// You shouldn't send the event to AppsFlyer manually in this method.
        /// </summary>
        public abstract AnalyticEvent ProcessAppEvent(AnalyticEvent appEvent, out bool shouldSend);
    }
}
