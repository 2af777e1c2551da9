/*
 * Holds the list of store products and rebuilds it at startup from key-value storage entries
 * prefixed "st:p:". It then replaces that list with a definition fetched through a pluggable
 * downloader. Start loads the cached entries, initialises each product and, when online, starts a
 * download on StoreManager's coroutine runner. The downloader later hands the parsed definition to
 * Load, which clears m_updatingCatalogue, enables or rebuilds products and raises CatalogueUpdated
 * or CatalogueUpdateFailed. Pause and network callbacks call UpdateCatalogue again, and its flags
 * stop overlapping downloads and skip work once a load has succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;

namespace MelriLor.Store
{
    public class ProductCatalogue : ScriptableObject
    {
        /// <summary>
        /// Progress of the catalogue data: Defaults after RestoreDefaults or OnDisable, Cached
        /// after reading storage, Latest after a successful Load; OutOfDate is not assigned
        /// anywhere in this class.
        /// </summary>
        public enum CatalogueState
        {
            Defaults,
            Cached,
            OutOfDate,
            Latest
        }

        /// <summary>
        /// Raised after each successful Load.
        /// </summary>
        public event Action CatalogueUpdated;
        /// <summary>
        /// Raised on every Load failure path, and from Start when no download was started.
        /// </summary>
        public event Action CatalogueUpdateFailed;

        public CatalogueState State;
        public List<StoreProduct> Products = new List<StoreProduct>();
        public bool VerifyPurchases = true;

        /// <summary>
        /// Storage key holding the persisted VerifyPurchases flag; RestoreDefaults removes it.
        /// </summary>
        private static string VerifyPurchaseKey = "st:vp";
        /// <summary>
        /// Written into Export output and compared in Load, where a definition carrying a different
        /// version is rejected.
        /// </summary>
        public static int Version = 1;

        private IProductCatalogueDownloader m_downloader = null;
        /// <summary>
        /// True from the moment UpdateCatalogue starts a download until the next Load call,
        /// whatever that call's outcome; while set, UpdateCatalogue will not start a second
        /// download.
        /// </summary>
        private bool m_updatingCatalogue = false;
        /// <summary>
        /// Set only by a successful Load; while true, UpdateCatalogue does nothing unless
        /// forceUpdate is passed.
        /// </summary>
        private bool m_loaded = false;
        public IProductCatalogueDownloader Downloader
        {
            get
            {
                return m_downloader;
            }
            // Assigning a non-null downloader starts its Download coroutine at once, without
            // checking m_updatingCatalogue or m_loaded.
            set
            {
                m_downloader = value;

                if (m_downloader != null)
                {
                    Singleton<StoreManager>.Instance.StartCoroutine(m_downloader.Download());
                }
            }
        }

        #region UnityEngine Callbacks

        /// <summary>
        /// State returns to Defaults whenever the asset is disabled; Products is left as is.
        /// </summary>
        void OnDisable()
        {
            State = CatalogueState.Defaults;
        }

        void OnEnable()
        {
        }

        #endregion

        #region Public Api

        /// <summary>
        /// Subscribes to pause and network events, so a second call would subscribe twice. It
        /// restores products from storage and initialises each one before any download is
        /// attempted.
        /// </summary>
        public void Start()
        {
            MelriLor.Core.Application.ApplicationPaused +=OnApplicationPaused;
            NetworkState.NetworkStateChanged += OnNetworkStateChanged;

            LoadCatalogue();
            for (var i = 0; i < Products.Count; i++)
            {
                Products[i].Initialise();
            }
            Log.Debug("ProductCatalogue: Loaded");

            if (NetworkState.CurrentState == NetworkState.Status.Online)
            {
                UpdateCatalogue();
            }

            // Reached with no download in progress when offline, when no downloader is set, or
            // when already loaded; in each case subscribers receive the failure event.
            if (m_updatingCatalogue == false && CatalogueUpdateFailed != null)
            {
                CatalogueUpdateFailed();
            }
        }

        /// <summary>
        /// forceUpdate clears m_loaded so an already loaded catalogue downloads again; the download
        /// is still skipped while one is running or when no downloader is set.
        /// </summary>
        public void UpdateCatalogue(bool forceUpdate = false)
        {
            if (forceUpdate)
            {
                m_loaded = false;
            }

            if (m_updatingCatalogue == false && m_loaded == false && Downloader != null)
            {
                Singleton<StoreManager>.Instance.StartCoroutine(Downloader.Download());
                m_updatingCatalogue = true;
            }
        }

        /// <summary>
        /// Linear search by catalogue identifier that skips null entries and returns null when
        /// nothing matches; the setter is empty, so assignments are ignored.
        /// </summary>
        public StoreProduct this[string productIdentifier]
        {
            get
            {
                foreach (var product in Products)
                {
                    if (product != null && product.Identifier == productIdentifier)
                    {
                        return product;
                    }
                }

                return null;
            }
            private set { }
        }

        /// <summary>
        /// Direct list access; an index out of range throws from List&lt;T&gt;.
        /// </summary>
        public StoreProduct this[int index]
        {
            get
            {
                return Products[index];
            }
            private set { }
        }

        /// <summary>
        /// Searches each product's Purchasing entries for a matching purchase identifier, which is
        /// the GooglePlay value (see Purchasing.ProductIdentifier). Returns the Name of the first
        /// match, or null if none.
        /// </summary>
        public string GetBundleNameFromPurchaseProductIdentifier(string productIdentifier)
        {
            foreach (var product in Products)
            {
                foreach (var pp in product.ProductPurchasing)
                {
                    if (pp.ProductIdentifier == productIdentifier)
                    {
                        return pp.Name;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same search as GetBundleNameFromPurchaseProductIdentifier, but returns the owning
        /// product.
        /// </summary>
        public StoreProduct GetProductFromPurchaseProductIdentifier(string productIdentifier)
        {
            foreach (var product in Products)
            {
                foreach (var pp in product.ProductPurchasing)
                {
                    if (pp.ProductIdentifier == productIdentifier)
                    {
                        return product;
                    }
                }
            }

            return null;
        }

        public bool ContainsProduct(string identifier)
		{
			StoreProduct product;
			return TryGetProduct(identifier, out product);
		}

        /// <summary>
        /// Non-throwing lookup by catalogue identifier; product is null whenever false is returned.
        /// </summary>
        public bool TryGetProduct(string identifier, out StoreProduct product)
        {
            foreach (var p in Products)
            {
                if (p == null == false && p.Identifier == identifier)
                {
                    product = p;
                    return true;
                }
            }

            product = null;
            return false;
        }

        /// <summary>
        /// Builds a new list on every read, concatenating the Purchasing entries of all non-null
        /// products in list order.
        /// </summary>
        public List<Purchasing> StoreIdentifiers
        {
            get
            {
                var storeIdentifiers = new List<Purchasing>();
                foreach (var product in Products)
                {
                    if (product == null == false)
                    {
                        storeIdentifiers.AddRange(product.ProductPurchasing);
                    }
                }
                return storeIdentifiers;
            }
        }

        /// <summary>
        /// Deletes every persisted product entry and the verify flag from storage; the in-memory
        /// Products list and VerifyPurchases value are not changed.
        /// </summary>
        public void RestoreDefaults()
        {
            var keyspace = KeyValueStorage.GetKeySpace();
            foreach (var key in keyspace.Keys)
            {
                if (key.StartsWith("st:p:"))
                {
                    KeyValueStorage.Remove(key);
                }
            }

            KeyValueStorage.Remove(VerifyPurchaseKey);
            State = CatalogueState.Defaults;
        }

        /// <summary>
        /// Serialises the catalogue into the shape Load reads: verifyPurchases, a products list of
        /// each product's Save output, and version.
        /// </summary>
        public Dictionary<string, object> Export()
        {
            var catalogueDefinition = new Dictionary<string, object>();
            var productDefinitions = new List<object>();

            foreach (var product in Products)
            {
                var productDefinition = product.Save();
                productDefinitions.Add(productDefinition);
            }

            catalogueDefinition["verifyPurchases"] = VerifyPurchases;
            catalogueDefinition["products"] = productDefinitions;
            catalogueDefinition["version"] = Version;

            return catalogueDefinition;
        }

        /// <summary>
        /// Applies a downloaded definition. Every path starts by clearing m_updatingCatalogue, so a
        /// later UpdateCatalogue can retry after a failure; only success sets m_loaded and State to
        /// Latest.
        /// </summary>
        public bool Load(IDictionary<string, object> catalogueDefinition)
        {
            m_updatingCatalogue = false;
            if (catalogueDefinition == null)
            {
                Log.Debug("ProductCatalogue: load failed, no catalgue definition");
                if (CatalogueUpdateFailed != null)
                {
                    CatalogueUpdateFailed();
                }
                return false;
            }
            object obj;
            // A missing version key is accepted. The unboxing cast needs the value boxed as a
            // long, so an int or a double would throw.
            if (catalogueDefinition.TryGetValue("version", out obj) && (long)obj != Version)
            {
                Log.Debug("ProductCatalogue: load failed, version mismatch - catalogue ignored");
                if (CatalogueUpdateFailed != null)
                {
                    CatalogueUpdateFailed();
                }
                return false;
            }

            // Every existing product is disabled first. Products absent from the definition stay
            // in the list but disabled, and all of them stay disabled if the products checks below
            // fail.
            foreach (var storeProduct in Products)
            {
                storeProduct.Enabled = false;
            }

            if (catalogueDefinition.ContainsKey("verifyPurchases"))
            {
                bool verifyPurchase = (bool) catalogueDefinition["verifyPurchases"];
                // Storage is written only when the flag actually changes.
                if (VerifyPurchases != verifyPurchase)
                {
                    VerifyPurchases = verifyPurchase;
                    KeyValueStorage.SetValue<Value>(VerifyPurchaseKey, VerifyPurchases);
                }
            }

            if (!catalogueDefinition.ContainsKey("products"))
            {
                Log.Debug("ProductCatalogue: cant find products");
                if (CatalogueUpdateFailed != null)
                {
                    CatalogueUpdateFailed();
                }
                return false;
            }

            // The products value must be exactly a List<object>; any other collection type fails
            // the load.
            var productDefinitions = catalogueDefinition["products"] as List<object>;
            if (productDefinitions == null)
            {
                Log.Debug("ProductCatalogue: load failed, productDefinitions is not returning the correct object");
                if (CatalogueUpdateFailed != null)
                {
                    CatalogueUpdateFailed();
                }
                return false;
            }

            foreach (var productObj in productDefinitions)
            {
                // Entries that are not dictionaries, or that lack an identifier, are skipped
                // without any log.
                var productDefinition = productObj as Dictionary<string, object>;
                if (productDefinition == null)
                {
                    continue;    
                }
                
                if (!productDefinition.TryGetValue("identifier", out obj)) 
                {
                    continue;
                }
                
                var productIdentifier = obj as string;
                object classObj = null;
                // Without a class key the base StoreProduct type is used; with one, the value must
                // name a StoreProduct subclass.
                string productClass = "StoreProduct";
                if (productDefinition.TryGetValue("class", out classObj))
                {
                    productClass = classObj as string;
                }

                StoreProduct product = null;
                TryGetProduct(productIdentifier, out product);
                if (product == null)
                {
                    // CreateInstance resolves the type by name; if the result is not a
                    // StoreProduct, the entry is skipped.
                    product = ScriptableObject.CreateInstance(productClass) as StoreProduct;
                    if (product == null)
                    {
                        continue;
                    }
                    
                    product.Construct(productIdentifier);
                    
                    Products.Add(product);
                }
                else if (product.GetType().Name != productClass)
                {
                    // Reached when the identifier matches but the existing object's type name
                    // differs from the requested class; a fresh instance of that class takes the
                    // old object's place in the list.
                    var newProduct = ScriptableObject.CreateInstance(productClass) as StoreProduct;
                    if (newProduct == null)
                    {
                        continue;
                    }

                    newProduct.Construct(productIdentifier);
                    Products.Add(newProduct);
                    
                    Products.Remove(product);
                    
                    product = newProduct;
                }
                
                // A product whose own Load rejects its definition is removed from the catalogue
                // rather than left disabled.
                if (product.Load(productDefinition))
                {
                    product.Enabled = true;
                }
                else
                {
                    Products.Remove(product);
                }
            }
            
            // Flushes the storage writes made above, such as the verify flag, before announcing
            // the update.
            KeyValueStorage.Flush();
            State = CatalogueState.Latest;
            Log.Debug("ProductCatalogue: Updated");
            m_loaded = true;
            if (CatalogueUpdated != null)
            {
                CatalogueUpdated();
            }
            return true;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Recreates products from persisted entries. Each "st:p:" key must hold a DictionaryValue
        /// with the identifier under StoreProduct.IdentifierKey. Identifiers not yet in the list
        /// get a new base StoreProduct, because no class name is read here. Construct is called on
        /// found and new products alike.
        /// </summary>
        private void LoadCatalogue()
        {
            var keyspace = KeyValueStorage.GetKeySpace();
            var keys = keyspace.Keys;
            foreach (var key in keys)
            {
                if (key.StartsWith("st:p:"))
                {
                    KeyValue value;
                    if (!keyspace.TryGetValue(key, out value))
                    {
                        continue;           
                    }

                    var definitions = value as DictionaryValue;
                    if (definitions == null)
                    {
                        continue;    
                    }
                    
                    Value dValue;
                    if (!definitions.TryGetValue(StoreProduct.IdentifierKey, out dValue)) 
                    {
                        continue;
                    }

                    var productIdentifier = dValue.ToString();

                    var product = Products.Find(x => x.Identifier == productIdentifier);
                    if (product == null)
                    {
                        string productClass = "StoreProduct";
                        product = ScriptableObject.CreateInstance(productClass) as StoreProduct;
                        Products.Add(product);
                    }

                    product.Construct(productIdentifier);
                }
            }

            // The current field value serves as the default when no flag was persisted.
            VerifyPurchases = (bool)KeyValueStorage.GetValue<Value>(VerifyPurchaseKey, VerifyPurchases);

            State = CatalogueState.Cached;
        }
        #endregion


        /// <summary>
        /// Resuming tries an update, which does nothing once a load has succeeded.
        /// </summary>
        void OnApplicationPaused(bool paused)
        {
            if (!paused)
            {
                UpdateCatalogue();    
            }
        }

        /// <summary>
        /// Regaining connectivity retries only while the catalogue has not reached Latest.
        /// </summary>
        private void OnNetworkStateChanged(NetworkState.Status status)
        {
            if (State != CatalogueState.Latest && status == NetworkState.Status.Online)
            {
                UpdateCatalogue();
            }
        }
    }
}
