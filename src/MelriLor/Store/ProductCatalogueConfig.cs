/*
 * Feeds the product catalogue from a remote configuration resource. When the FenbeLioManager on
 * the same object changes ready state and offers a RemoteConfigService, this component registers
 * itself as the catalogue's downloader, which starts Download straight away. Download can ask the
 * service for the latest config and waits for the request. It then parses the "catalogue" JSON
 * string from the GameData resource and passes the result to ProductCatalogue.Load.
 */
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;

namespace MelriLor.Store
{
    /// <summary>
    /// Supplies the catalogue through the remote configuration service once the FenbeLioManager on
    /// the same object is ready.
    /// </summary>
    [RequireComponent(typeof(FenbeLioManager))]
    public class ProductCatalogueConfig : Singleton<ProductCatalogueConfig>, IProductCatalogueDownloader
    {
        public static string ProductCatalogueResourceName = "GameData";

        private FenbeLioManager m_fenbelio;
        private RemoteConfigService m_remoteConfigService;

        public bool UpdateRemoteConfigs = true;

        void Start()
        {
            m_fenbelio = GetComponent<FenbeLioManager>();
            // Runs on every ready-state change. Assignment happens only when the service lookup
            // succeeds and the catalogue exists, and each assignment starts another download.
            m_fenbelio.ReadyStateChanged += (fenbelio, ready) =>
            {
                m_remoteConfigService = m_fenbelio.GetService<RemoteConfigService>();
                if (m_remoteConfigService != null && StoreManager.Instance.Catalogue != null)
                {
                    StoreManager.Instance.Catalogue.Downloader = this;
                }
            };
        }

        /// <summary>
        /// Any missing step (no resource, an empty string, JSON that is not an object) leaves
        /// definition null, and Load reports that through CatalogueUpdateFailed. Load expects
        /// integers as long and arrays as List&lt;object&gt;, so the deserializer's output must use
        /// those types.
        /// </summary>
        private void LoadCatalogueFromResource()
        {
            Dictionary<string, object> definition = null;
            var resource = m_remoteConfigService.GetResource(ProductCatalogueResourceName);
            if (resource != null)
            {
                var catalogueJson = resource.GetResourceValue("catalogue", string.Empty);
                if (!string.IsNullOrEmpty(catalogueJson))
                {
                    var def = Json.Deserialize(catalogueJson);
                    if (def != null)
                    {
                        definition = def as Dictionary<string, object>;
                    }
                }
            }

            StoreManager.Instance.Catalogue.Load(definition);
        }

        public IEnumerator Download()
        {
            if (UpdateRemoteConfigs)
            {
                bool useCache = true;
                bool retrieveLatest = false;
                // Passes true when nothing has come from the server yet or when the resource is
                // absent; otherwise passes false.
                if (!m_remoteConfigService.ConfigLoadedFromServer)
                {
                    retrieveLatest = true;
                }
                else
                {
                    var resource = m_remoteConfigService.GetResource(ProductCatalogueResourceName);
                    if (resource == null)
                    {
                        retrieveLatest = true;
                    }
                }

                if (useCache)
                {
                    var operation = m_remoteConfigService.RequestLatestConfig(retrieveLatest);
                    while (!operation.IsComplete)
                    {
                        yield return null;
                    }

                    // After a failed request it waits sixty seconds, then still loads from
                    // whatever config the service holds.
                    if (!operation.IsSuccessful)
                    {
                        yield return new WaitForSeconds(60f);    
                    }
                        
                }
            }
            
            LoadCatalogueFromResource();
        }
    }
}
