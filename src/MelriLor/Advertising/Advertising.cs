using System;
using System.Collections.Generic;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Entry point to the ad network: rewarded videos by placement, and the offerwall's credit
    /// events.
    /// </summary>
    public static class Advertising
    {
        /// <summary>
        /// The loaded video of each placement; a placement with none has no entry.
        /// </summary>
        private static Dictionary<string, Video> s_videos = new Dictionary<string, Video>();

        /// <summary>
        /// Raised with the credit just earned and the total the network says it owes.
        /// </summary>
        public static event Action<int, int> OfferwallAdCredited;

        public static event Action OfferwallOpened;

        public static event Action OfferwallClosed;

        public static bool IsVideoAvailable(string placementId)
        {
            return s_videos.ContainsKey(placementId);
        }

        /// <summary>
        /// Requests a video for the placement; IsVideoAvailable reports when it is ready.
        /// </summary>
        public static void CacheVideo(string placementId)
        {
            // The network loads a video as soon as it is asked, so it is ready at once.
            if (!s_videos.ContainsKey(placementId))
            {
                Video video = new Video();
                video.PlacementId = placementId;
                video.State = Video.AdState.Ready;
                s_videos.Add(placementId, video);
            }
        }

        public static bool CanRequestVideos()
        {
            // Requests are answered at once, so none is ever pending and a new one may be made.
            return true;
        }

        public static Video GetVideo(string placementId)
        {
            // The video is handed over to be shown; the placement must be cached again for the
            // next one.
            Video video;
            if (s_videos.TryGetValue(placementId, out video))
            {
                s_videos.Remove(placementId);
            }
            return video;
        }

        /// <summary>
        /// Asks the network for the offerwall credits; any credit owed arrives through
        /// OfferwallAdCredited.
        /// </summary>
        public static void LoadOfferCredits()
        {
            // The network has no offerwall, so no credit is ever owed and nothing is raised.
        }
    }
}
