/*
 * Keeps the downloadable guest-enemy asset bundle in step between inbox messages, remote config
 * and local key-value storage. An inbox message sets the expiry and spawn frequency. If no
 * download has started yet, the message also reloads the stored URL, CRC and version and fetches
 * the bundle through the Unity cache when the stored expiry lies in the future. ProcessAssetBundle
 * instead takes a bundle that remote config has already downloaded. Both paths load each
 * GameObject in the bundle, hand them to FairieManager as special presents, and then unload the
 * bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using MelriLor.Core;
using MelriLor.Core.Storage;
using MelriLor.FenbeLio.Services;
using UnityEngine;

public class SpecialEnemyMessageHandler : MonoBehaviour 
{	
	/// <summary>
	/// Keys under which the payload description, expiry and spawn frequency persist between
	/// sessions.
	/// </summary>
	private const string payloadDataURLKey = "SpecialEnemy_URL";
	private const string payloadDataCRCKey = "SpecialEnemy_CRC";
	private const string payloadDataVersionKey = "SpecialEnemy_VERSION";
	private const string payloadExpireKey = "SpecialEnemy_EXPIRE";
	private const string payloadRespawnTimer = "SpecialEnemy_SpawnFrequency";

	/// <summary>
	/// Static, so a single download request is shared by every instance of the handler.
	/// </summary>
	private static WWW payload;

	private Dictionary<string,Value> payloadData;

	private string url;
	private uint crc;
	private int ver;

	/// <summary>
	/// Expiry in milliseconds since the Unix epoch, the unit LoadPayloadDataFromLocal reads back.
	/// </summary>
	private long expire;

	public Action<GameObject[]> onPayloadLoaded;

	/// <summary>
	/// Set once a cached download starts and not cleared here, so later messages skip reloading
	/// from storage.
	/// </summary>
	private bool isDownloading;

	private IEnumerator Start()
	{
		// Waits until the game controller exists and reports ready, because loading writes to
		// FairieManager.
		yield return new WaitUntil(() => ClickerGameController.Instance != null && ClickerGameController.Instance.GoodToGo);

		LoadPayloadDataFromLocal();
	}
		
	public void ProcessAssetBundle(RemoteConfigResource resource)
	{
		// The stored description changes only when the URL is unset or new; a resource with the
		// same URL keeps the stored CRC and version.
		if(url == null || url != resource.PayloadDescription.URL)
		{
			url = resource.PayloadDescription.URL;
			crc = resource.PayloadDescription.CRC;
			ver = resource.PayloadDescription.Version;
		}

		GameObject[] loadedGameObjects = resource.Payload.assetBundle.LoadAllAssets<GameObject>();

		List<GameObject> presents = new List<GameObject>();

		foreach(GameObject asset in loadedGameObjects)
		{
			presents.Add(asset);
		}

		FairieManager.Instance.SetSpecialPresent(presents);

		// Unload(false) frees the bundle but leaves the loaded GameObjects alive for
		// FairieManager.
		resource.Payload.assetBundle.Unload(false);

		SavePayloadData();
	}

	// The inbox hands a SpecialEnemy message here: its frequency and expiry; the remote config brings the payload.
	public IEnumerator ProcessMessage(Message message)
	{	
		expire = message.ExpiryTime;

		object json;
		if(message.Data.TryGetValue("frequency_timer", out json))
		{
			// The timer arrives in minutes and is stored in minutes for later sessions, while
			// FairieManager gets seconds; for example, 5 becomes 300.
			double inMinutes = Convert.ToDouble(json);
			KeyValueStorage.SetValue(payloadRespawnTimer, inMinutes);
			FairieManager.Instance.SpecialEnemySpawnFrequency = inMinutes * 60d;
		}

		if(!isDownloading)
		{
			LoadPayloadDataFromLocal();
		}

		// Persists the new expiry even when the payload description is unchanged.
		SavePayloadData();

		yield return null;
	}

	private void SavePayloadData()
	{
		KeyValueStorage.SetValue(payloadDataURLKey, url ?? string.Empty);
		KeyValueStorage.SetValue(payloadDataCRCKey, crc);
		KeyValueStorage.SetValue(payloadDataVersionKey, ver);
		KeyValueStorage.SetValue(payloadExpireKey, expire);
		KeyValueStorage.Flush();
	}

	private void LoadPayloadDataFromLocal()
	{
		// A missing expiry reads as 0, which the check below treats as having no payload.
		long expireLocal = (long)KeyValueStorage.GetValue(payloadExpireKey, 0);

		DateTime date = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		date = date.AddMilliseconds(expireLocal);
		// The stored milliseconds are added to the epoch; a moment at or before now counts as
		// expired, and nothing is loaded.
		bool isExpired = date <= DateTime.Now;

		if(!isExpired && expireLocal != 0)
		{
			url = (string)KeyValueStorage.GetValue(payloadDataURLKey, string.Empty);
			crc = (uint)KeyValueStorage.GetValue(payloadDataCRCKey, 0);
			ver = (int)KeyValueStorage.GetValue(payloadDataVersionKey, string.Empty);
			// Spawn frequency defaults to 3 minutes, which becomes 180 seconds.
			double inMinutes = (double)KeyValueStorage.GetValue(payloadRespawnTimer, 3);
			FairieManager.Instance.SpecialEnemySpawnFrequency = inMinutes * 60d;

			if(!string.IsNullOrEmpty(url))
			{
				isDownloading = true;

				//from RemoteConfigResource.cs
				// Now we can fetch the payload via WWW, but provide CRC checking and local caching of the content
				if(payload != null)
				{
					StopCoroutine(DownloadPayload());
					payload = null;
				}

				// LoadFromCacheOrDownload reuses a cached bundle matching the url and version and
				// checks its content against crc.
				payload = WWW.LoadFromCacheOrDownload(url, ver, crc);

				StartCoroutine(DownloadPayload());
			}
		}
	}

	IEnumerator DownloadPayload() {
		yield return payload;

		// On failure only a debug line is logged, and FairieManager keeps whatever presents it
		// already had.
		if (payload.isDone && string.IsNullOrEmpty(payload.error)) {
			GameObject[] loadedGameObjects = payload.assetBundle.LoadAllAssets<GameObject> ();

			List<GameObject> presents = new List<GameObject> ();

			foreach (GameObject asset in loadedGameObjects) {
				presents.Add (asset);
			}

			FairieManager.Instance.SetSpecialPresent (presents);

			payload.assetBundle.Unload (false);
		} else {
			Log.Debug("Failed to download special enemy payload: " + payload.error);
		}
	}

	public void RemoveSpecialEnemyContent()
	{
		// Passing null clears the special presents from FairieManager.
		FairieManager.Instance.SetSpecialPresent(null);
	}
}
