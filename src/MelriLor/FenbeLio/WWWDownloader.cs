/*
 * A MonoBehaviour that runs Unity coroutines to wait on WWW downloads, then hands the caller's
 * context object and the finished WWW to a callback.
 */
using UnityEngine;
using System;
using System.Collections;
using MelriLor.FenbeLio.Services;

namespace MelriLor.FenbeLio
{
	public class WWWDownloader : MonoBehaviour
	{
		public WWW DownloadPayload(PayloadDescription payloadDescription, object context, Action<object, WWW> onDownloadFinished)
		{
			WWW www = null;
			// URLs ending in .unity3d, in any letter case, load through Unity's cache by version
			// and CRC; others are plain downloads.
			if (payloadDescription.URL.EndsWith(".unity3d", StringComparison.CurrentCultureIgnoreCase))
			{
				www = WWW.LoadFromCacheOrDownload(payloadDescription.URL, payloadDescription.Version, payloadDescription.CRC);
			}
			else
			{
				www = new WWW(payloadDescription.URL);
			}
			StartCoroutine(DoWWWDownload(www, context, onDownloadFinished));
			return www;
		}
		
		public void DownloadWWW(WWW www, object context, Action<object, WWW> onDownloadFinished)
		{
			StartCoroutine(DoWWWDownload(www, context, onDownloadFinished));
		}
		
		public IEnumerator DoWWWDownload(WWW www, object context, Action<object, WWW> onDownloadFinished)
		{
			yield return www;
			if(onDownloadFinished != null)
			{
				onDownloadFinished(context, www);
			}
		}
	}
}
