using UnityEngine;

using MelriLor.Core.Storage;
using MelriLor.Core;

/// <summary>
/// Popup that asks the player to rate the game and records when they agree.
/// </summary>
public class RateGamePopup : SingletonInstance<RateGamePopup>
{
	public Popup Popup;

	bool m_RateGameShown = false;
	int m_RateGameCounter = 0;
	int m_RateGameNext;

	readonly int[] ShowPopupOnCount = {1, 3, 5, 10, 20};
	
	void Start () 
	{
	}
	
	public void ShowRateGame()
	{
		// Asked on the calls that ShowPopupOnCount lists (the 1st, 3rd, 5th...), m_RateGameNext
		// indexing the next; never again once the player has rated, now or in an earlier session.
		if (m_RateGameShown || (bool)KeyValueStorage.GetValue("HasRatedGame", false) || m_RateGameNext >= ShowPopupOnCount.Length)
			return;

		if (++m_RateGameCounter == ShowPopupOnCount[m_RateGameNext])
		{
			m_RateGameNext++;
			Popup.OpenPopup();
		}
	}
	
	public void DoRateGame()
	{
		// Stops before recording anything when offline, so the rated flag is set only when the
		// store link is opened.
		if (ClickerHelpers.ShowErrorIfOffine ())
			return;
		
		m_RateGameShown = true;
		
		// Stored persistently so the rated state survives restarts, unlike the field above.
		KeyValueStorage.SetValue("HasRatedGame", true);
		
		string URL = MelriLor.Core.Links.RateGame();

		UnityEngine.Application.OpenURL(URL);
	}
	
	public void OnRateGamePressed()
	{
		ClickerAnalytics.Instance.ReportNUFFunnel((int)Tutorial.TutorialType.DismissRateGame + 1);
		DoRateGame();
		Popup.ClosePopup();
	}
	
	public void OnLaterPressed()
	{
		// Reports the same funnel step as rating, so both choices count as dismissing the popup.
		ClickerAnalytics.Instance.ReportNUFFunnel((int)Tutorial.TutorialType.DismissRateGame + 1);
		Popup.ClosePopup();
	}
}
