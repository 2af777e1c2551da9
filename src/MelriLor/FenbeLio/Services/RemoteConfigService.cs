using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.Core.Storage;

namespace MelriLor.FenbeLio.Services
{
	/// <summary>
	/// Fetches remote config resources and their payloads and keeps the last server set on the
	/// device for offline start.
	/// </summary>
	public class RemoteConfigService : OnlineService
	{
		#region Storage Keys
		private const string c_offlineResourcesKey = "pcub:rc:r";
		#endregion

		#region Fields
		private int m_appVersionForConfigs;

		private bool m_configUpdated;
		private bool m_configPayloadsLoaded;

		private Dictionary<string, RemoteConfigResource> m_resources 
			= new Dictionary<string, RemoteConfigResource>();
		#endregion

		#region Accessors
		/// <summary>
		/// Gets or sets the app version for config.
		/// The app version must be set correctly prior to any downloads of the config. This sets
		/// resource requests look for app specific config. This really means that you must set
		/// specifc configs for different builds for iOS / Android and associate them to a specific
		/// version of the app, using this in download requests and the server will deliver all correct config
		/// (including payload URLs).
		/// </summary>
		/// <value>The app version for config.</value>
		public int AppVersionForConfigs 
		{ 
			get { return m_appVersionForConfigs; }
			set { m_appVersionForConfigs = value; }
		}

		/// <summary>
		/// Gets a value indicating whether the remote config has been download and all payloads are downloaded or discovered
		/// as failed.
		/// </summary>
		/// <value>
		/// If <c>true</c>, payload downloads for remote config have finished.
		/// </value>
		public bool ConfigPayloadsLoaded
		{
			get { return m_configPayloadsLoaded; }
		}
		
		/// <summary>
		/// Gets a value indicating whether the remote config is currently up to date with the servers config.
		/// Will only be true if a request to update the config has been made onder this app execution.
		/// </summary>
		/// <value>
		/// If <c>true</c>, the remote config is configured from the current version on the server.
		/// </value>
		public bool ConfigLoadedFromServer
		{
			get { return m_configUpdated; }
		}
		
		/// <summary>
		/// Gets the active remote config resources
		/// </summary>
		/// <value>
		/// The resources dictionary, keyed by resource name.
		/// </value>
		public IDictionary<string, RemoteConfigResource> Resources
		{
			get { return m_resources; }
		}

		#endregion

		#region Methods
		/// <summary>
		/// Start the service
		/// Loads the locally stored resources
		/// </summary>
		public override void Start (IRequestManager requestManager, IOnlineServiceManager serviceManager)
		{
			base.Start (requestManager, serviceManager);

			m_configPayloadsLoaded = false;

			// Offline resources are loaded with ConfigLoadedFromServer left false.
			LoadOfflineResources();
		}
		
		/// <summary>
		/// Gets the specified resource. 
		/// Note, this can return null if no resource with the matching name is currently installed
		/// </summary>
		/// <returns>
		/// The resource.
		/// </returns>
		public RemoteConfigResource GetResource(string resourceName)
		{
			RemoteConfigResource resource;
			if(!m_resources.TryGetValue(resourceName, out resource))
			{
				resource = null;
			}
			return resource;
		}

		/// <summary>
		/// Kick off downloading any configured payloads.
		/// This will not check that the configurations have been setup correctly, it simply downloads
		/// the data that is currently cached by resources. If the download is faled or succeeded the onPayloadsRetrieved
		/// callback action is called and tells you whether this was successful or not.
		/// This callback is called regardless of success / failure of any of the downloads, however it will always say false
		/// if any of the downloads failed.
		/// Note that this is also returned as an operation if you prefer.
		/// </summary>
		public AsyncFenbeLioOperation<bool> DownloadConfigPayloads(Action<bool> onPayloadsRetrieved = null)
		{
			// Uses offline mode, so finishing here never sets ConfigLoadedFromServer.
			var asyncOp = new AsyncFenbeLioOperation<bool>(null);
			m_configPayloadsLoaded = false;
			DownloadConfigPayloads(false, asyncOp, onPayloadsRetrieved);

			return asyncOp;
		}

		/// <summary>
		/// This sends a request  to the server to request the latest configruation. It will not change the
		/// remote configuration until this request has been processed. 
		/// To be successful the request must have been successfully processeed and all resources and payloads downloaded.
		/// Calling this method should happen before the user has any time to use the config unless you want configurations
		/// to change during execution.
		/// </summary>
		public AsyncFenbeLioOperation<bool> RequestLatestConfig(bool forceGetAll, Action<bool> onConfigsRetrieved = null)
		{
			// Both flags are cleared first, so a reply completing the payload check can set them
			// again.
			m_configUpdated = false;
			m_configPayloadsLoaded = false;

			var req =new Request("/app_config/get") { RequiresSession = false };
			req.SetArgument("app_version_num", AppVersionForConfigs);
			// The platform is always sent as android, whatever device runs the code.
			req.SetArgument("platform", "android");

	        if (!forceGetAll)
	        {
				// Sending held versions lets the server leave out resources that have not changed.
				var versions = new Dictionary<string, object>();
				
			    foreach(var resource in m_resources.Values)
			    {
					versions[resource.Name] = resource.Version;
			    }
				req.SetArgument("resource_versions", versions);
	        }

			var retreivedOp = new AsyncFenbeLioOperation<bool>(req);
	        req.SetCompleteCallback((r) => OnConfigsRetreived(r, retreivedOp, onConfigsRetrieved));
	        m_requestManager.SendRequest(req);

			return retreivedOp;
		}
		#endregion

		#region Private Methods
		private void OnConfigsRetreived(Request req, 
			AsyncFenbeLioOperation<bool> retreivedOp, 
			Action<bool> onConfigsRetrieved)
		{
			bool success = false;
			IList<object> configs;
			// A failed request or a reply without resources leaves the current resources and
			// stored copy as they are.
			if(req.IsSuccessful && Helpers.TryGetTypedValue(req.ResponseData, "resources", out configs))
			{
				success = true;
				var resources = new Dictionary<string, RemoteConfigResource>();
				var resourcesTreeList = new List<IDictionary<string, object>>();
				for(int i = 0, size = configs.Count; i < size; ++i)
				{
					IDictionary<string, object> configData = configs[i] as IDictionary<string, object>;
					string configName = string.Empty;
					if(configData != null && Helpers.TryGetTypedValue(configData, "resource_name", out configName))
					{
						RemoteConfigResource resource;
						// An existing resource is reused so an unchanged payload keeps its
						// download.
						if(!m_resources.TryGetValue(configName, out resource))
						{
							resource = new RemoteConfigResource();
						}

						if(resource.LoadFromDataTree(configData, true))
						{
							resources[resource.Name] = resource;
							resourcesTreeList.Add(resource.ToDataTree());
						}
						else
						{
							// Debug.Break pauses the Unity editor only; the bad entry is left out
							// of the new set.
							UnityEngine.Debug.Break();
						}
					}
				}
				
				// The whole new set replaces the stored copy, so resources the server did not
				// return are dropped.
				KeyValueStorage.SetValue(c_offlineResourcesKey, JSON.Serialise(resourcesTreeList, false, false));
				KeyValueStorage.Flush();
				
				m_resources = resources;
			}
	        if (success)
	        {
				// Config is counted as loaded from the server only after every payload has ended.
				DownloadConfigPayloads(true, retreivedOp, onConfigsRetrieved);
	        }
	        else
	        {
				retreivedOp.Complete(false);
	            if (onConfigsRetrieved != null) onConfigsRetrieved(false);
	        }
		}

		private void DownloadConfigPayloads(bool online, 
			AsyncFenbeLioOperation<bool> asyncOp, 
			Action<bool> onPayloadsRetrieved = null)
		{
			// Each finishing download runs the check; the final direct call covers resources with
			// nothing to download.
			foreach(var resource in m_resources.Values)
			{
				resource.DownloadPayload(false, (ctx, WWW) => CheckLoadedStateAndNotify(online, asyncOp, onPayloadsRetrieved));
			}

			CheckLoadedStateAndNotify(online, asyncOp, onPayloadsRetrieved);
		}

		private void LoadOfflineResources()
		{
			m_resources.Clear();

			string serialisedData = null;
			// Entries that fail to parse are skipped; a later entry with the same name overwrites
			// an earlier one.
			if (KeyValueStorage.TryGetValue(c_offlineResourcesKey, out serialisedData))
			{
				var resourcesTreeList = JSON.Deserialise(serialisedData) as IList<object>;
				if(resourcesTreeList != null)
				{
					for(int i = 0, size = resourcesTreeList.Count; i < size; ++i)
					{
						var resourceTree = resourcesTreeList[i] as IDictionary<string, object>;
						if(resourceTree != null)
						{
							var resource = new RemoteConfigResource();
							if(resource.LoadFromDataTree(resourceTree, false))
							{
								m_resources[resource.Name] = resource;
							}
						}
					}
				}
			}
		}

		private void CheckLoadedStateAndNotify(bool isOnline, AsyncFenbeLioOperation<bool> payloadsAsyncOp, Action<bool> onPayloadsRetrieved)
		{
			// Completion happens once per request's operation; a download callback left from an
			// earlier request does nothing, even after a later request has cleared the flag.
			if(!payloadsAsyncOp.IsComplete)
			{
				bool configPayloadsLoaded = true;
				bool configPayloadsFailed = false;
				foreach(var resource in m_resources.Values)
				{
					// With no resources, everything counts as loaded and successful straight away.
					configPayloadsLoaded &= resource.PayloadLoadedState != RemoteConfigResource.PayloadState.Pending;
					configPayloadsFailed |= resource.PayloadLoadedState == RemoteConfigResource.PayloadState.Error;
				}
				
				if(configPayloadsLoaded)
				{
					if(isOnline)
						m_configUpdated = true;
					
					m_configPayloadsLoaded = true;

					if(payloadsAsyncOp != null)
						payloadsAsyncOp.Complete(!configPayloadsFailed);

					if(onPayloadsRetrieved != null)
						onPayloadsRetrieved(!configPayloadsFailed);
				}
			}
		}
		#endregion
	}
}
