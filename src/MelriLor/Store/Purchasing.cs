/*
 * Holds one product's identifier for each supported store, plus the pricing reported back. Unity
 * serialises it, while Pricing stays hidden from the inspector.
 */
using System;

using UnityEngine;
namespace MelriLor.Store
{
    [Serializable]
    public class Purchasing
    {
        /// <summary>
        /// the name given to the product on defintion (editor)
        /// </summary>
        public string Name;
        public string GooglePlay;
        public string iTunesConnect;
        public string Amazon;

        /// <summary>
        /// the pricing returned from the store.
        /// </summary>
        [HideInInspector]
        public IPurchaseInformation Pricing; 
 
		/// <summary>
		/// Only Name is set; the store identifiers stay null until assigned.
		/// </summary>
		public Purchasing(string name)
		{
			this.Name =  name;
		}
        
        /// <summary>
        /// Always returns the GooglePlay identifier, whatever store is in use; ProductCatalogue's
        /// purchase-identifier lookups compare against this value.
        /// </summary>
        public string ProductIdentifier
        {
            get { return GooglePlay; }
        }

        /// <summary>
        /// Maps a StoreType to its field; a value outside the three cases reads as null and is
        /// ignored on write.
        /// </summary>
        public string this[StoreType store]
        {
            get
            {
                switch (store)
                {
                    case StoreType.GooglePlay:
                        return GooglePlay;
                    case StoreType.iTunesConnect:
                        return iTunesConnect;
                    case StoreType.Amazon:
                        return Amazon;
                }
                return null;
            }
            set
            {
                switch (store)
                {
                    case StoreType.GooglePlay:
                        GooglePlay = value;
                        break;
                    case StoreType.iTunesConnect:
                        iTunesConnect = value;
                        break;
                    case StoreType.Amazon:
                        Amazon = value;
                        break;
                }
            }
        }
    }
}
