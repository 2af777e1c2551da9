/*
 * Shows an intro popup for whichever timed event TimeLockManager reports as current, and remembers
 * per event the UTC year its intro was last seen. ShouldShow decides whether to show it, Show
 * fills the dialog text and opens the popup, and the end of the exit animation records the year
 * and saves game data. The seen-year map is persisted through ToDictionary and FromDictionary,
 * keyed by the event ID's name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EventIntroController : MonoBehaviour
{
	[Serializable]
	public class TimedEventIntro
	{
		public TimedEvent.TimedEventID TimedEventId;

		public string IntroStringKey;
	}

	public Button ContinueButton;

	public Text DialogText;

	public TimedEventIntro[] TimedEventIntros;

	/// <summary>
	/// Key is the event ID as text, value is the UTC year of the last viewing.
	/// </summary>
	private Dictionary<string, int> m_seenEventIntros = new Dictionary<string, int>();

	private void Awake()
	{
		Popup popup = GetComponent<Popup>();
		// The continue button is hidden until the enter animation finishes, and the intro counts
		// as seen only once the exit animation ends.
		popup.OnEnterAnimationEnd += OnEnterAnimationEnd;
		popup.OnExitAnimationEnd += OnExitAnimationEnd;
	}

	private void OnEnterAnimationEnd()
	{
		ContinueButton.gameObject.SetActive(true);
	}

	private void OnExitAnimationEnd()
	{
		ContinueButton.gameObject.SetActive(false);
		MarkEventIntroAsSeen();
	}

	public void Show()
	{
		TimedEvent currentTimedEvent = TimeLockManager.Instance.GetCurrentTimedEvent();
		for (int i = 0; i < TimedEventIntros.Length; i++)
		{
			if (TimedEventIntros[i].TimedEventId == currentTimedEvent.ID)
			{
				// If no entry matches, the text from any earlier Show stays in the dialog.
				DialogText.SetText(TimedEventIntros[i].IntroStringKey);
				break;
			}
		}
		GetComponent<Popup>().OpenPopup();
	}

	public bool ShouldShow()
	{
		TimedEvent currentTimedEvent = TimeLockManager.Instance.GetCurrentTimedEvent();
		if (currentTimedEvent == null || TimedEventIntros == null || TimedEventIntros.Length == 0)
		{
			return false;
		}
		string key = currentTimedEvent.ID.ToString();
		if (m_seenEventIntros.ContainsKey(key))
		{
			int seenYear = m_seenEventIntros[key];
			DateTime utcNow = DateTime.UtcNow;
			if (seenYear == utcNow.Year)
			{
				return false;
			}
			// Only reached when the intro was seen in an earlier year, so a Halloween intro seen
			// last year stays hidden before October.
			if (currentTimedEvent.ID == TimedEvent.TimedEventID.HALLOWEEN && utcNow.Month < 10)
			{
				return false;
			}
		}
		return true;
	}

	public void MarkEventIntroAsSeen()
	{
		TimedEvent currentTimedEvent = TimeLockManager.Instance.GetCurrentTimedEvent();
		if (!(currentTimedEvent == null))
		{
			string key = currentTimedEvent.ID.ToString();
			// Indexer assignment overwrites an existing year instead of throwing on a duplicate
			// key.
			m_seenEventIntros[key] = DateTime.UtcNow.Year;
			ClickerGameController.Instance.SaveData(false);
		}
	}

	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		foreach (KeyValuePair<string, int> m_seenEventIntro in m_seenEventIntros)
		{
			dictionary.Add(m_seenEventIntro.Key, m_seenEventIntro.Value);
		}
		return dictionary;
	}

	public void FromDictionary(Dictionary<string, object> data)
	{
		m_seenEventIntros.Clear();
		TimedEvent[] events = TimeLockManager.Instance.events;
		object value = null;
		// Only keys naming a current event are loaded, so saved entries for other events are
		// dropped.
		for (int i = 0; i < events.Length; i++)
		{
			string text = events[i].ID.ToString();
			if (data.TryGetValue(text, out value))
			{
				m_seenEventIntros.Add(text, Convert.ToInt32(value));
			}
		}
	}
}
