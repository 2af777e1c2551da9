using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Advertising;

/// <summary>
/// Plays rewarded videos through a single placement.
/// </summary>
public class AdvertisingManager : SingletonInstance<AdvertisingManager>
{
	private const string 	PlacementID		= "DefaultRewardedVideo";

	private Action<bool>	m_onVideoComplete;

	public WelcomeBackController welcomeads;
		
	public bool VideoAvailable
	{
		get 
		{
			return Advertising.IsVideoAvailable(PlacementID);
		}
	}

	public bool ShouldShowVideoAdvert
	{
		get 
		{
			// Check to see if advert should be shown (check level)
			return true;
		}
	}

	public void CacheVideo(Action<bool> onVideoReady = null)
	{
		Advertising.CacheVideo(PlacementID);

		StartCoroutine(CheckVideoStatus (onVideoReady));
	}

	/// <summary>
	/// Polls every frame for up to 15 seconds. The callback, if given, runs once with whether a
	/// video became available.
	/// </summary>
	IEnumerator CheckVideoStatus (Action<bool> onVideoCacheFinished)
	{
		//If there's already a video cached or available then just callback straight away, whether it is ready or not.
		// Checking advertising for ads will call the cache  if there's no ads available.
		if (Advertising.IsVideoAvailable (PlacementID))
		{
			if (onVideoCacheFinished != null)
			{
				onVideoCacheFinished(true);
			}
			yield break;
		}
		
		// Real time is used, so the wait is not affected by Time.timeScale.
		float timeout = Time.realtimeSinceStartup + 15;
		while (!Advertising.IsVideoAvailable(PlacementID) && Time.realtimeSinceStartup < timeout)
		{
			yield return null;
		}
		
		if (Advertising.IsVideoAvailable(PlacementID))
		{
			if (onVideoCacheFinished != null)
			{
				onVideoCacheFinished(true);
			}
		}
		else
		{
			if (onVideoCacheFinished != null)
			{
				onVideoCacheFinished(false);
			}
		}
	}

	public bool ShowVideo(Action<bool> onVideoComplete = null)
	{
		Debug.Log("ShowVideo " + gameObject.name);

		if (Advertising.IsVideoAvailable(PlacementID) && ShouldShowVideoAdvert)
		{
			MelriLor.Advertising.Video ad = Advertising.GetVideo(PlacementID);

			// The completion coroutine starts only if Show succeeds. Otherwise false is returned
			// and onVideoComplete is never called.
			if (ad.Show())
			{
				StartCoroutine (ShowVideoCoroutine(ad, onVideoComplete));
				
				return true;
			}
		}

		Debug.Log("Failed to show video");
		return false;
	}

	IEnumerator ShowVideoCoroutine(MelriLor.Advertising.Video ad, Action<bool> onVideoComplete)
	{
		MusicManager.Instance.MuteMusic();
		SoundManager.Instance.ClearSounds();

		TutorialManager.Instance.VideoPlaying = true;

		// Stored so that CompleteAdPlay invokes it.
		m_onVideoComplete = onVideoComplete;
				
		// Wait for ad to finish.
		yield return new WaitUntil(() =>  ad.State != Video.AdState.Showing);

		//Giving resultant is null wont make this work, so give it the state to know that itsn't one that needs awarding
		if (ad.State == Video.AdState.Finished || ad.AwardUser)
		{
			Debug.LogFormat("State is... {0}" , ad.State);
			CompleteAdPlay (ad, onVideoComplete);
			yield break;
		}
		
		// After showing ends without Done or an award, waits up to 10 real seconds for either one
		// to arrive.
		float timeOutTime = Time.realtimeSinceStartup + 10f;
		
		yield return new WaitUntil(() => ad.AwardUser || ad.State == Video.AdState.Finished || Time.realtimeSinceStartup > timeOutTime);
		
		CompleteAdPlay (ad, onVideoComplete);
	}

	void CompleteAdPlay(Video ad, Action<bool> onVideoComplete)
	{
		//reset the state
		if (ad != null)
		{
			// The callback receives AwardUser only, so a Done state without an award passes false.
			bool awardAd = ad.AwardUser;
			
			if (m_onVideoComplete != null)
			{
				m_onVideoComplete(awardAd);
			}
			
			// Cleared so a later completion cannot call the same callback again.
			m_onVideoComplete = null;

			if(awardAd)
			{
				ClickerAnalytics.Instance.ReportIVIComplete();
			}
		}
		
		// Music and the tutorial flag are restored even when ad is null.
		MusicManager.Instance.RestoreMusicSetting();
		
		TutorialManager.Instance.VideoPlaying = false;
	}
}
