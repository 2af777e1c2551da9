using System;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Entry point to the ad network: rewarded videos by placement, and the offerwall's credit
    /// events.
    /// </summary>
    public static class Advertising
    {
        /// <summary>
        /// Raised with the credit just earned and the total the network says it owes.
        /// </summary>
        public static event Action<int, int> OfferwallAdCredited;

        public static event Action OfferwallOpened;

        public static event Action OfferwallClosed;

        public static bool IsVideoAvailable(string placementId)
        {
            throw new NotImplementedException("Step 12 of 19: ads: MelriLor.Advertising.Advertising and the ad network's Java side");
        }

        /// <summary>
        /// Requests a video for the placement; IsVideoAvailable reports when it is ready.
        /// </summary>
        public static void CacheVideo(string placementId)
        {
            throw new NotImplementedException("Step 12 of 19: ads: MelriLor.Advertising.Advertising and the ad network's Java side");
        }

        public static bool CanRequestVideos()
        {
            throw new NotImplementedException("Step 12 of 19: ads: MelriLor.Advertising.Advertising and the ad network's Java side");
        }

        public static Video GetVideo(string placementId)
        {
            throw new NotImplementedException("Step 12 of 19: ads: MelriLor.Advertising.Advertising and the ad network's Java side");
        }

        /// <summary>
        /// Asks the network for the offerwall credits; the answer arrives through
        /// OfferwallAdCredited.
        /// </summary>
        public static void LoadOfferCredits()
        {
            throw new NotImplementedException("Step 12 of 19: ads: MelriLor.Advertising.Advertising and the ad network's Java side");
        }
    }
}
