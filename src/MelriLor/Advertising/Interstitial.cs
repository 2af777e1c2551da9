using System;
using UnityEngine;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Base interstitial model; setting State runs OnStateChanged, so every assignment, including
    /// the one in the constructor, goes through that hook.
    /// </summary>
    public class Interstitial
    {
        public enum AdState
        {
            Invalid,        // we don't have an ad
            Loading,        // ad was requested and is loading
            Ready,          // we have an ad, ready to be shown
            Showing,        // ad is showing
            Shown,          // ad has been shown
            Finished,       // interstitial is finished
        }

        private AdState m_state;

        //////////////////////////////// DATA

        /// <summary>
        /// The current state of the interstitial.
        /// </summary>
        public AdState State 
        {
            get
            {
                return m_state;
            }

            // Every assignment raises its side effects, even when the value is unchanged, so
            // setting Finished twice fires Finished twice.
            set
            {
                m_state = value;
                OnStateChanged();
            }
        }

        /// <summary>
        /// Finished event.
        /// </summary>
        public event System.Action<Interstitial> Finished;

        /// <summary>
        /// Who provided this interstitial?
        /// </summary>
        public string Provider { get; protected set; }

        /// <summary>
        /// What Placement (zone) did this interstitial come from (if any)?
        /// </summary>
        public string PlacementId { get; protected set; }

        /// <summary>
        /// Description of the error.
        /// </summary>
        public string Error { get; protected set; }

        /// <summary>
        /// Did the user click on the interstitial?
        /// </summary>
        public bool Clicked { get; protected set; }

        /// <summary>
        /// Is this a TestAd?
        /// </summary>
        public bool TestAd { get; protected set; }

        //////////////////////////////// METHODS

        // Constructor
        public Interstitial()
        {
            // Set through the property rather than the field so the hook runs; Invalid raises
            // nothing, and no handlers can be attached yet anyway.
            State = AdState.Invalid;
        }

        /// <summary>
        /// Implementation of the Show functionality. Return <c>true</c> to show an internal interstitial asset.
        /// </summary>
        public virtual bool Show()
        {
            return false;  // just don't show anything, interstitital has no asset
        }

        /// <summary>
        /// Called if the user clicks on the interstitial.
        /// </summary>
        public virtual void OnClicked()
        {
            Clicked = true;
        }

        public virtual void Destroy() { }

        //////////////////////////////// PRIVATE

        private void OnStateChanged()
        {
            // Only Finished has a side effect; the other states just store the value.
            switch(State)
            {
                case AdState.Finished:
                    if (Finished != null)
                    {
                        Finished(this);
                    }
                    break;
            }
        }
    }
}
