/*
 * Fetches the remote GameData config and passes its game_data text to OnRemoteConfigLoaded, with a
 * timer that limits how often it refreshes. LoadConfigs starts a request only when the timer has
 * passed and no operation is in flight, and OnRemoteConfigDownloaded handles the result. A failed
 * download that still has a cached resource chains into OnRemoteConfigPayloadLoaded, which reads
 * the cached copy. Each finishing path sets the next refresh to 300 seconds on success or 10
 * seconds on failure, and listeners get null when no text was read.
 */
using System;

using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

public class RemoteConfigManager
{
	/// <summary>
	/// Given to the config service as the app version before every request.
	/// </summary>
	public const int RemoteConfigAppVersion = 4;
	public const string RemoteConfigResourceName = "GameData";
    public const string SpecialEnemyResourceName = "SpecialEnemy";

    const float RefreshTimeSuccess = 300.0f; // 5 minutes
    const float RefreshTimeFailure = 10.0f; // 10 seconds

    // -- Events --
    public Action OnRemoteConfigLoading;
    public Action<string> OnRemoteConfigLoaded;

    // -- Members --
    AsyncFenbeLioOperation<bool> m_fenbelioOperation;

    /// <summary>
    /// Starts at zero, so the first LoadConfigs call can proceed. For example, a success at 100 s
    /// of real time blocks refreshes until just after 400 s.
    /// </summary>
    float m_nextRefreshTime;

	// -- Initialisation --
	public RemoteConfigManager(TIRPCubedManager fenbelioManager)
	{
        m_fenbelioOperation = null;
        m_nextRefreshTime = 0.0f;
	}
	
	// -- Public Functions --
	public void LoadConfigs()
    {
        // Calls inside the refresh window do nothing and raise no event.
        if (!CanRefreshConfigs) return;

        // The operation field is non-null while a download or cached load is running; each
        // callback clears it first, and the cache fallback sets it again.
        if (m_fenbelioOperation != null) return;

        RemoteConfigService remoteConfigService = CoreObjectManager.ServiceManager.GetService<RemoteConfigService>();
        if (remoteConfigService == null) return;

        remoteConfigService.AppVersionForConfigs = RemoteConfigAppVersion;
        // OnRemoteConfigLoading is raised only once a request has actually been issued, after all
        // three guards pass.
        m_fenbelioOperation = remoteConfigService.RequestLatestConfig(false, OnRemoteConfigDownloaded);

        if (OnRemoteConfigLoading != null) OnRemoteConfigLoading();
	}

    public bool CanRefreshConfigs { get { return Time.realtimeSinceStartup > m_nextRefreshTime; } }

    // -----------------------------------------------------------------------
    void OnRemoteConfigDownloaded(bool success)
    {
        m_fenbelioOperation = null;
        string assetString = null;

        if (success)
        {
            RemoteConfigService remoteConfigService = CoreObjectManager.ServiceManager.GetService<RemoteConfigService>();
            RemoteConfigResource remoteConfigResource = remoteConfigService.GetResource(RemoteConfigResourceName);
            if (remoteConfigResource != null && remoteConfigResource.Payload != null && remoteConfigResource.Payload.assetBundle != null)
            {
                TextAsset gameData = remoteConfigResource.Payload.assetBundle.LoadAsset<TextAsset>("game_data");
                if (gameData != null)
                {
                    MelriLor.Core.Log.Debug($"RemoteConfigService payload loaded successfully");
                    // The text is read out before Unload(true), which also destroys assets already
                    // loaded from the bundle, such as this TextAsset.
                    assetString = gameData.text.Clone().ToString();
                    m_nextRefreshTime = Time.realtimeSinceStartup + RefreshTimeSuccess;
                    remoteConfigResource.Payload.assetBundle.Unload(true);
                }
            }

            // The special-enemy bundle is forwarded whenever it is present, even if game_data
            // itself could not be read.
            RemoteConfigResource SpecialEnemyResource = remoteConfigService.GetResource(SpecialEnemyResourceName);
            if (SpecialEnemyResource != null && SpecialEnemyResource.Payload != null && SpecialEnemyResource.Payload.assetBundle != null)
            {
                TIRPCubedManager.Instance.transform.GetComponent<SpecialEnemyMessageHandler>().ProcessAssetBundle(SpecialEnemyResource);
            }
        }
        else
        {
            RemoteConfigService remoteConfigService = CoreObjectManager.ServiceManager.GetService<RemoteConfigService>();
            RemoteConfigResource remoteConfigResource = remoteConfigService.GetResource(RemoteConfigResourceName);
            if (remoteConfigResource != null)
            {
                // download of new config failed, but we have a cached copy already which we can use until download is successful
                m_fenbelioOperation = remoteConfigService.DownloadConfigPayloads(OnRemoteConfigPayloadLoaded);
                // Returning here skips the event; listeners hear about this attempt only when
                // OnRemoteConfigPayloadLoaded finishes.
                return;
            }
        }

        // Reached on a successful download without readable game_data, or on a failure with no
        // cached resource. In both cases listeners get null, and a retry is allowed after 10
        // seconds.
        if (assetString == null)
        {
            Log.Warning($"RemoteConfigService failed to download config successfully");
            m_nextRefreshTime = Time.realtimeSinceStartup + RefreshTimeFailure;
        }

        if (OnRemoteConfigLoaded != null) OnRemoteConfigLoaded(assetString);
    }

    // -----------------------------------------------------------------------
    void OnRemoteConfigPayloadLoaded(bool success)
    {
        // Mirrors the success branch of OnRemoteConfigDownloaded for the cached copy, but does not
        // forward the special-enemy resource.
        m_fenbelioOperation = null;
        string assetString = null;

        if (success)
        {
            RemoteConfigService remoteConfigService = CoreObjectManager.ServiceManager.GetService<RemoteConfigService>();
            RemoteConfigResource remoteConfigResource = remoteConfigService.GetResource(RemoteConfigResourceName);
            if (remoteConfigResource != null && remoteConfigResource.Payload != null && remoteConfigResource.Payload.assetBundle != null)
            {
                TextAsset gameData = remoteConfigResource.Payload.assetBundle.LoadAsset<TextAsset>("game_data");
                if (gameData != null)
                {
                    MelriLor.Core.Log.Debug($"RemoteConfigService payload loaded from cache successfully");
                    assetString = gameData.text.Clone().ToString();
                    remoteConfigResource.Payload.assetBundle.Unload(true);
                    m_nextRefreshTime = Time.realtimeSinceStartup + RefreshTimeSuccess;
                }
            }
        }

        if (assetString == null)
        {
            Log.Warning($"RemoteConfigService failed to load config from cache");
            m_nextRefreshTime = Time.realtimeSinceStartup + RefreshTimeFailure;
        }

        if (OnRemoteConfigLoaded != null) OnRemoteConfigLoaded(assetString);
    }
}
