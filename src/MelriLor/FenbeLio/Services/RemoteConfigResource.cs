/*
 * Holds one named, versioned config resource: a string key/value table plus an optional payload
 * description and the download for it. LoadFromDataTree fills it from a server reply or a saved
 * copy, and ToDataTree writes back the same keys, so the result can be stored and loaded again.
 * DownloadPayload starts the download through CoreObjectManager.Downloader, and PayloadLoadedState
 * reports progress from the WWW that call returned.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;

namespace MelriLor.FenbeLio.Services
{
/// <summary>
/// A remote configuration resource. This describes a resource, with a current version etc.
/// and essentially is a bag of data including a ResourceData dictionary that can be read to
/// get the data for the services, along with a downloadable payload.
/// </summary>
public class RemoteConfigResource
{
	public enum ResourceState
	{
		NotInitialised,
		LoadedOffline,
		LoadedOnline
	}

	public enum PayloadState
	{
		None,
		Pending,
		Error,
		Downloaded
	}

	private ResourceState m_resourceState = ResourceState.NotInitialised;

	private string m_name = string.Empty;
	private string m_version = string.Empty;

	private PayloadDescription m_payloadData = null;
	private Dictionary<string, string> m_kvpData = new Dictionary<string, string>();

	public string Name { get { return m_name; } }
	public string Version { get { return m_version; } }
	public ResourceState State { get { return m_resourceState; } }

	/// <summary>
	/// None without a description, and Pending when a description exists but no download has
	/// started yet. The error is checked before isDone, so a finished but failed download reports
	/// Error.
	/// </summary>
	public PayloadState PayloadLoadedState
	{
		get
		{
			if(PayloadDescription != null)
			{
				if(Payload != null)
				{
					// Catch the error case
					if(!string.IsNullOrEmpty(Payload.error)) return PayloadState.Error;

					return Payload.isDone ? PayloadState.Downloaded : PayloadState.Pending;
				}
				else
				{
					return PayloadState.Pending;
				}
			}
			else
			{
				return PayloadState.None;
			}
		}
	}

	public Dictionary<string, string> ResourceData { get { return m_kvpData; } }
	public PayloadDescription PayloadDescription { get { return m_payloadData; } }
	public WWW Payload { get; private set; }

	public string GetResourceValue(string key, string defaultSetting)
	{
		string value;
		
		if(!m_kvpData.TryGetValue(key, out value))
		{
			value = defaultSetting;
		}
		
		return value;
	}

	/// <summary>
	/// Without force, a download starts only when a description exists and there is either no
	/// download yet or the last one errored; downloads that are in flight or finished are not
	/// restarted.
	/// </summary>
	public void DownloadPayload(bool force, Action<object, WWW> onDownloadFinished)
	{
		if(force || (PayloadDescription != null && (Payload == null || !string.IsNullOrEmpty(Payload.error))))
		{
			Payload = CoreObjectManager.Downloader.DownloadPayload(PayloadDescription, this, onDownloadFinished);
		}
	}

	public bool LoadFromDataTree(IDictionary<string, object> dataTree, bool online)
	{
		string resourceVersion;
		string resourceName;

		// When name or version is missing, the method returns false before changing any field.
		if(!Helpers.TryGetTypedValue(dataTree, "resource_version", out resourceVersion) ||
			!Helpers.TryGetTypedValue(dataTree, "resource_name", out resourceName))
		{
			return false;
		}
		
		m_version = resourceVersion;
		m_name = resourceName;

		IDictionary<string, object> dataTbl;
		if(Helpers.TryGetTypedValue(dataTree, "key_values", out dataTbl))
		{
			// The old table is cleared only when key_values is present, so a tree without it keeps
			// the previous pairs; non-string values are dropped.
			m_kvpData.Clear();
			foreach(KeyValuePair<string, object> kvp in dataTbl)
			{
			    if (kvp.Value is string)
			        m_kvpData.Add(kvp.Key, kvp.Value as string);
			}
		}

		m_resourceState = online ? ResourceState.LoadedOnline : ResourceState.LoadedOffline;

		IDictionary<string, object> payloadData;
		if(Helpers.TryGetTypedValue(dataTree, "payload", null, out payloadData))
		{
			var newPayloadData = PayloadDescription.CreateFromDataTree(payloadData);
			// The description and download are replaced only when the hash or CRC differ, so an
			// unchanged payload keeps its existing WWW and is not fetched again.
			if(m_payloadData == null || m_payloadData.Hash != newPayloadData.Hash || newPayloadData.CRC != m_payloadData.CRC)
			{
				m_payloadData = newPayloadData;
				Payload = null;
			}
		}
		else
		{
			m_payloadData = null;
			Payload = null;
		}
		return true;
	}

	/// <summary>
	/// The load state is not written out; it is set again from the online argument when the tree is
	/// next loaded.
	/// </summary>
	public Dictionary<string, object> ToDataTree()
	{
		var kvpData = new Dictionary<string, object>();
		foreach(var kvp in m_kvpData)
		{
			kvpData[kvp.Key] = kvp.Value;
		}
		var td = new Dictionary<string, object>()
		{
			{"resource_name", Name},
			{"resource_version", Version},
			{"key_values", kvpData}
		};
		if(m_payloadData != null)
		{
			td["payload"] = m_payloadData.ToDataTree();
		}
		return td;
	}

	public override string ToString ()
	{
		return string.Format ("[RemoteConfigResource: Name={0}, Version={1}, State={2}, ResourceData={3}, PayloadDescription={4}]", Name, Version, State, MelriLor.Core.JSON.Serialise(ResourceData, false, false), PayloadDescription);
	}
}
}
