using System;
using UnityEngine;

namespace MelriLor.Advertising
{
    /// <summary>
    /// Base banner model with no ad network behind it; subclasses override Show, Hide, Refresh and
    /// Destroy and raise events through the Invoke helpers.
    /// </summary>
    public class Banner
    {
        public enum AdState
        {
            Invalid,        // we don't have an ad
            Loading,        // ad was requested and is loading
            Ready,          // we have an ad, ready to be shown
            Showing,        // ad is showing
            Hidden,         // ad is hidden
        }

        public enum AdSize
        {
            Size_320x50,
            Size_300x250,
            Size_320x90,
        }

        public enum AdPosition
        {
            Top,
            Bottom,
        }

        //////////////////////////////// DATA

        /// <summary>
        /// Who is providing this banner
        /// </summary>
        public string Provider { get; protected set; }

        /// <summary>
        /// Why did the banner fail to show?
        /// </summary>
        public string Error { get; protected set; }

        /// <summary>
        /// Has the user clicked the banner?
        /// </summary>
        public bool Clicked { get; protected set; }

        /// <summary>
        /// Current state.
        /// </summary>
        public AdState State { get; set; }

        /// <summary>
        /// Size of the banner.
        /// </summary>
        public AdSize Size { get; protected set; }

        /// <summary>
        /// Position affects alignment.
        /// </summary>
        public AdPosition Position { get; protected set; }

        //////////////////////////////// EVENTS

        /// <summary>
        /// Event callbacks.
        /// </summary>
        public event Action<Banner> OnShown;
        public event Action<Banner> OnFailedToShow;
        public event Action<Banner> OnDestroyed;

        //////////////////////////////// METHODS

        public Banner(AdPosition position, AdSize size)
        {
            Position = position;
            Size = size;
            // A new banner starts with no ad, so nothing may be shown until a subclass moves it on
            // to Ready.
            State = AdState.Invalid;
        }

        public virtual void Show() { }
        public virtual void Hide() { }
        public virtual void Refresh() { }
        /// <summary>
        /// Only sets the flag; no event is raised for a click, so listeners have to poll Clicked.
        /// </summary>
        public virtual void OnClicked()
        {
            Clicked = true;
        }
        public virtual void Destroy() { }

        //////////////////////////////// PROTECTED METHODS

        protected void InvokeShown()
        {
            // Events are null until someone subscribes; invoking a null delegate would throw.
            if (OnShown != null)
            {
                OnShown(this);
            }
        }

        protected void InvokeFailedToShow()
        {
            if (OnFailedToShow != null)
            {
                OnFailedToShow(this);
            }
        }

         /// <summary>
         /// Subclasses call this once their native banner is released so owners can drop their
         /// reference.
         /// </summary>
         protected void InvokeDestroyed()
        {
            if (OnDestroyed != null)
            {
                OnDestroyed(this);
            }
        }
   }
}
