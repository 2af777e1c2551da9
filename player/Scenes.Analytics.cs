// The analytics part of the "Game" scene: Analytics with its two providers (Amazon Mobile Analytics
// and AppsFlyer, assets in the project, made here) and ClickerAnalytics, which reports the game's
// events through it; and in the first scene AppsFlyerManager, which starts the SDK with the
// AppsFlyerConfig resource, beside "AppsFlyerTrackerCallbacks", the object the SDK answers.
using System.Collections.Generic;
using MelriLor.Analytics;
using MelriLor.AppsFlyerCore;
using UnityEngine;

namespace Player
{
	public static partial class Scenes
	{
		/// <summary>The events AppsFlyer is sent: rooms bought, the tutorial funnel, calls to action, purchases.</summary>
		static readonly string[] s_appsFlyerEvents = { "funnel.room", "funnel.nuf", "CTA_Event", "Real Purchase Success" };

		/// <summary>Adds the Analytics and ClickerAnalytics objects under root.</summary>
		public static void AddAnalytics(GameObject root)
		{
			var amazon = ScriptableObject.CreateInstance<AmazonAnalyticsProvider>();
			var appsFlyer = ScriptableObject.CreateInstance<AppsFlyerAnalyticsProvider>();
			Set(appsFlyer, "m_eventsToTrack", s_appsFlyerEvents);

			var analytics = new GameObject("Analytics");
			analytics.transform.SetParent(root.transform);
			analytics.AddComponent<Analytics>().Providers = new List<AnalyticsProvider> { amazon, appsFlyer };

			var clickerAnalytics = new GameObject("ClickerAnalytics");
			clickerAnalytics.transform.SetParent(root.transform);
			clickerAnalytics.AddComponent<ClickerAnalytics>();
		}

		static void AddAppsFlyer(GameObject loader)
		{
			Obj("AppsFlyerManager", loader.transform).AddComponent<AppsFlyerManager>();
			Obj("AppsFlyerTrackerCallbacks", loader.transform).AddComponent<AppsFlyerMelriLorCallbacks>();
		}
	}
}
