using System;
using UnityEngine;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Base video model whose reward outcome is tied to State: any state before Shown clears the
    /// reward.
    /// </summary>
    public class Video
    {
        public enum AdState
        {
            Invalid,        // we don't have an ad
            Loading,        // ad was requested and is loading
            Ready,          // we have an ad, ready to be shown
            Showing,        // ad is showing
            Shown,          // ad has been shown
            Finished,       // video is finished
        }

        public enum RewardState
        {
            Undetermined,   // we don't know yet
            Skipped,        // user is awarded nothing
            Reward,         // user should receive an award
        }

        private AdState m_state;

        //////////////////////////////// DATA

        /// <summary>
        /// Provider of the video (where did it come from?).
        /// </summary>
        public string Provider { get; protected set; }
        
        /// <summary>
        /// The Placement (zone) this ad came from (if any).
        /// </summary>
        public string PlacementId { get; set; }

        /// <summary>
        /// Error (if any) with the video.
        /// </summary>
        public string Error { get; protected set; }

        /// <summary>
        /// Is this a test ad? Watching / skipping won't award an actual user reward.
        /// </summary>
        public bool TestAd { get; protected set; }

        /// <summary>
        /// The state reward state. Generically, this can be any of the states in 
        /// RewardState but if this is a rewarded video, only Skipped and Reward
        /// are valid states.
        /// </summary>
        public RewardState RewardUserState { get; protected set; }

        /// <summary>
        /// Should the user receive a reward?
        /// </summary>
        /// <value><c>true</c> if the user earned the reward; otherwise, <c>false</c>.</value>
        public bool AwardUser
        {
            // False while the outcome is Undetermined or Skipped, so a video that has not reported
            // yet never awards.
            get { return RewardUserState == RewardState.Reward; }
        }

        /// <summary>
        /// The current state of the video.
        /// </summary>
        public virtual AdState State 
        {
            get
            {
                return m_state;
            }

            set
            {
                m_state = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Event callbacks.
        /// </summary>
        public event System.Action<Video> Rewarded;

        //////////////////////////////// METHODS

        // Constructor
        public Video()
        {
            State = AdState.Invalid;
        }

        /// <summary>
        /// Implementation of the Show functionality. Return <c>true</c> to show an internal video asset.
        /// </summary>
        public virtual bool Show()
        {
            return false;  // just don't show anything, interstitital has no asset
        }

        /// <summary>
        /// Records the outcome before raising Rewarded, so handlers read the final AwardUser. The
        /// event fires for a skip as well, so handlers must check AwardUser.
        /// </summary>
        public virtual void Skipped(bool didSkip)
        {
            RewardUserState = didSkip ? RewardState.Skipped : RewardState.Reward;

            if (Rewarded != null)
            {
                Rewarded(this);
            }
        }

        public virtual void Destroy()
        {
            // Going back to Invalid also resets RewardUserState to Undetermined through
            // OnStateChanged.
            State = AdState.Invalid;
        }

        private void OnStateChanged()
        {
            // Any state from before the video was shown means a previous outcome is stale, so it
            // is cleared; Shown and Finished keep whatever Skipped recorded.
            switch (State)
            {
                case AdState.Invalid:
                case AdState.Loading:
                case AdState.Ready:
                case AdState.Showing:
                    // no longer valid
                    RewardUserState = RewardState.Undetermined;
                    break;

                case AdState.Shown:
                    break;

                case AdState.Finished:
                    break;
            }
        }
    }
}
