/*
 * Keeps a video cached through AdvertisingManager, requesting one on Start, on regaining focus and
 * when the multiplier returns to 1. Failures retry indefinitely with a delay that grows 5 seconds
 * per attempt up to a cap. m_caching stops a second routine from starting while one is pending.
 */
using System.Collections;
using UnityEngine;
using MelriLor.Advertising;
using MelriLor.Core;

public class AdBoostVideoCacher : Singleton<AdBoostVideoCacher> 
{
	#region Members

	private bool m_caching = false;

	private int m_attempts;
	private int m_attemptsCutoff = 5;
	private float m_cooldownTime = 5;

	private Coroutine m_cachingRoutine;

	public static System.Action<bool> OnVideoReadyEvent;
	public static System.Action OnVideoAttemptsMaxxedEvent;

	#endregion

	#region MonoBehaviour

	private void Start()
	{
		AdBoostManager.Instance.onMultiplierChanged += OnMultiplierChanged;

		CacheVideo();
	}

	void OnApplicationFocus(bool focused)
	{
		if(focused && AdvertisingManager.Instance != null)
		{
			// A forced reset stops any pending routine and restarts with the attempt count at
			// zero.
			CacheVideo(true);
		}
	}

	#endregion

	#region Events

	private void OnMultiplierChanged()
	{
		if(AdBoostManager.Instance.CurrentMultiplier == 1)
		{
			CacheVideo();	
		}
	}

	#endregion

	#region Functions

	/// <summary>
	/// Caches the video, if resetRoutine is true I'll force it anyway.
	/// </summary>
	/// <param name="resetRoutine">If set to <c>true</c> reset routine.</param>
	public void CacheVideo(bool resetRoutine = false)
	{
		if(resetRoutine)
		{
			if(m_cachingRoutine != null)
				StopCoroutine(m_cachingRoutine);

			m_caching = false;
		}

		if(!m_caching)
		{
			m_attempts = 0;
			m_caching = true;
			m_cachingRoutine = StartCoroutine(PreCacheVideo());
		}
	}

	private IEnumerator PreCacheVideo()
	{
		// Delay grows with failures and is capped by the cutoff: attempts 0 waits 0s, 3 waits 15s,
		// and 7 waits min(7,5)×5 = 25s.
		float cooldown = Mathf.Min(m_attempts, m_attemptsCutoff) * m_cooldownTime;
		Log.Debug("AdBoostVideoCacher::PreCacheVideo " + m_attempts + " " + cooldown);
		yield return new WaitForSeconds(cooldown);

		// Polls every 5 seconds until video requests are allowed.
		while(!Advertising.CanRequestVideos())
		{
			yield return new WaitForSeconds(5);
		}

		AdvertisingManager.Instance.CacheVideo(OnVideoReady);
	}

	private void OnVideoReady(bool ready)
	{
		Log.Debug("AdBoostVideoCacher::OnVideoReady " + ready);
		m_caching = false;

		if(!ready)
		{
			m_attempts++;

			// Equality means the event fires only on the fifth consecutive failure, while retries
			// continue afterwards.
			if(m_attempts == m_attemptsCutoff && OnVideoAttemptsMaxxedEvent != null)
			{
				OnVideoAttemptsMaxxedEvent();
			}

			// This retry is stored in m_cachingRoutine so a later reset can stop it.
			m_caching = true;
			m_cachingRoutine = StartCoroutine(PreCacheVideo());
		}
		else
		{
			m_attempts = 0;

			if(OnVideoReadyEvent != null)
			{
				OnVideoReadyEvent(ready);
			}
		}
	}

	#endregion
}
