/*
 * Tracks two timed multipliers, a main boost and an extra boost, each with a value, an ending
 * timestamp and an in-progress flag, and saves them through ToDictionary and FromDictionary.
 * FromDictionary restores every field and then calls ReloadData, which finds boosts that ran out
 * while the game was closed, records what share of the offline time each one covered, and resets
 * them to 1. While the game runs, Update ends a timer once it passes its stamp, but only after
 * ClickerGameController has raised both its active and running events and focus has not since been
 * lost. Wheel results are also counted here and reported as achievements at fixed thresholds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This class manages the the state of our AdBoost and time remaining, maintaining this state between game restarts.
/// </summary>

public class AdBoostManager : MonoBehaviour
{
	public delegate void MultiplierChanged();
	/// <summary>
	/// Raised from the CurrentMultiplier setter on every assignment, so listeners also hear resets
	/// to 1 and loads from saved data.
	/// </summary>
	public event MultiplierChanged onMultiplierChanged;

	public delegate void ExtraMultiplierChanged();
	public event ExtraMultiplierChanged onExtraMultiplierChanged;

	public Action<int> WheelSpun;

    public bool ForceGoToBoost = false;

	/// <summary>
	/// These counters are saved by ToDictionary, restored by FromDictionary and compared with the
	/// thresholds below in ChoseZoneFunction.
	/// </summary>
	private int TimesTripleGot = 0;
	private int TimesQuadGot = 0;
	private int TimesSpun = 0;

	public Action<int> ChoseZone = null;

	#region Instance Management
	private static AdBoostManager _instance;

	public static AdBoostManager Instance
	{
		get
		{
			// The instance is found lazily on first access. If no AdBoostManager is in the scene
			// it stays null, and the search runs again on every access until one is found.
			if (_instance == null)
			{
				_instance = FindObjectOfType<AdBoostManager>();
			}
			return _instance;
		}
	}
	#endregion

	// ---------------------------Default Members----------------------------
	private int _currentMultiplier = 1;
	/// <summary>
	/// DateTime.MinValue marks no active boost, and ProgressComplete writes it back on expiry.
	/// </summary>
	public DateTime EndingStamp = DateTime.MinValue;
	private bool InProgress { get; set; }

	private int _extraMultiplier = 1;

	/// <summary>
	/// InFocus becomes true only through ApplicationActiveEvent and false only when
	/// OnApplicationFocus reports a loss, so Update stays idle until the controller raises that
	/// event.
	/// </summary>
	private bool InFocus { get; set; }
	private bool IsRunning { get; set; }

	public bool ShowedAd { get; set; }

	public int CurrentMultiplier
	{
		get
		{
			return _currentMultiplier;
		}
		// The event fires even when the value is unchanged, for example when ProgressComplete sets
		// 1 over an existing 1.
		private set
		{
			_currentMultiplier = value;


			if (onMultiplierChanged != null)
			{
				onMultiplierChanged();
			}
		}
	}

	public int ExtraMultiplier
	{
		get
		{
			return _extraMultiplier;
		}
		private set
		{
			_extraMultiplier = value;


			if (onExtraMultiplierChanged != null)
			{
				onExtraMultiplierChanged();
			}
		}
	}

	public bool HasSpunWheelOnce { get; set; }

	public double BoostTimeRemaining
	{
		get
		{
			// For example, a boost ending at 12:10 with the time now 12:04 gives 360. A past
			// stamp, or DateTime.MinValue, gives a negative span that is clamped to 0.
			double seconds = EndingStamp.Subtract(DateTime.Now).TotalSeconds;
			if (seconds > 0)
			{
				return seconds;	
			}
			else
			{
				return 0;	
			}
		}
	}

	public bool CompleteOnLogin { get; set; }
	public int PreviousMultiplier { get; set; }
	public double PreviousBonus { get; set; }

	public string Get3x_10TimesID = "ACHIEVEMENT_ID_GET_3X_10_TIMES";
	public string Get4x_10TimesID = "ACHIEVEMENT_ID_GET_4X_10_TIMES";
	public string Spin10TimesID = "ACHIEVEMENT_ID_SPIN_10_TIMES";
	public string Spin100TimesID = "ACHIEVEMENT_ID_SPIN_100_TIMES";

	/// <summary>
	/// Each achievement is reported with 100 on every spin once its count is at or above its
	/// threshold, so later spins report it again.
	/// </summary>
	private readonly int GET3X10_10 = 10;
	private readonly int GET4X_10 = 10;
	private readonly int SPIN_10 = 10;
	private readonly int SPIN_100 = 100;

	public DateTime ExtraEndingStamp = DateTime.MinValue;

	public double ExtraBoostTimeRemaining
	{
		get
		{
			double seconds = ExtraEndingStamp.Subtract(DateTime.Now).TotalSeconds;
			if (seconds > 0)
			{
				return seconds;
			}
			else
			{
				return 0;
			}
		}
	}

	private bool ExtraInProgress { get; set; }

	public bool ExtraCompleteOnLogin { get; set; }
	public int ExtraPreviousMultiplier { get; set; }
	public double ExtraPreviousBonus { get; set; }

	void Awake()
	{
		InFocus = false;
		IsRunning = false;

		// These handlers are subscribed in Awake and never removed here, so the flags can be set
		// before Start runs.
		ClickerGameController.ApplicationActiveEvent += OnApplicationActive;
		ClickerGameController.ApplicationRunningEvent += OnApplicationRunning;
	}

	/// <summary>
	/// The ChoseZone callback runs before the counters change. Zone 3 counts a triple, zone 4
	/// counts a quad, and any zone counts a spin. Counters still grow when no controller exists,
	/// but achievements are reported only when one does.
	/// </summary>
	public void ChoseZoneFunction(int zone)
	{
		if(ChoseZone != null)
		{
			ChoseZone(zone);
		}

		if(zone == 3)
		{
			TimesTripleGot++;
		}
		else if (zone == 4)
		{
			TimesQuadGot++;
		}

		TimesSpun++;

		ClickerGameController cGC = ClickerGameController.Instance;

		if (cGC == null)
		{
			return;
		}

		// For example, with TimesSpun at 10, 11 or 12, each of those spins reports the 10-spin
		// achievement again.
		if (TimesSpun >= SPIN_10)
		{
			cGC.ReportAchievement(Spin10TimesID, 100);
		}

		if(TimesSpun >= SPIN_100)
		{
			cGC.ReportAchievement(Spin100TimesID, 100);
		}

		if(TimesTripleGot >= GET3X10_10)
		{
			cGC.ReportAchievement(Get3x_10TimesID, 100);
		}

		if(TimesQuadGot >= GET4X_10)
		{
			cGC.ReportAchievement(Get4x_10TimesID, 100);
		}
	}

	void Start()
	{
		// These subscriptions are made in Start and not Awake, so OddballManager and its
		// PerksManager must exist by then. Both the add and remove events share one handler.
		OddballManager.Instance.PerksManager.OnPerkAdded += OnOddballPerkChanged;
		OddballManager.Instance.PerksManager.OnPerkRemoved += OnOddballPerkChanged;
	}

	void OnApplicationFocus(bool focused)
	{
		// Only a loss of focus is handled here. Regaining focus waits for ApplicationActiveEvent.
		if (!focused)
		{
			InFocus = focused;
		}
	}

	void OnApplicationActive()
	{
		InFocus = true;
	}

	void OnApplicationRunning()
	{
		IsRunning = true;
	}

	/// <summary>
	/// The keys must match those read in FromDictionary. Stamps are stored as DateTime values and
	/// read back through string conversion.
	/// </summary>
	public Dictionary<string, object> ToDictionary()
	{
		Dictionary<string, object> data = new Dictionary<string, object>();
		data.Add("CurrentMultiplier", CurrentMultiplier);
		data.Add("EndStamp", EndingStamp);
		data.Add("HasSpunWheelOnce", HasSpunWheelOnce);
		data.Add("ExtraMultiplier", ExtraMultiplier);
		data.Add("ExtraEndStamp", ExtraEndingStamp);

		data.Add("TimesTripleGot", TimesTripleGot);
		data.Add("TimesQuadGot", TimesQuadGot);
		data.Add("TimesSpun", TimesSpun);

		return data;
	}

	//--------------------Save/Load Methods
	public void FromDictionary(Dictionary<string, object> data)
	{
		object tempObject = null;

		if (data.TryGetValue("CurrentMultiplier", out tempObject))
		{
			CurrentMultiplier = JSONTools.ReadInt(tempObject);
		}

		if (data.TryGetValue("EndStamp", out tempObject))
		{
			// Converting through a string lets either a DateTime or its text form be parsed.
			// Convert.ToDateTime uses the current culture and throws on text it cannot read.
			string timestamp = Convert.ToString(tempObject);
			EndingStamp = Convert.ToDateTime(timestamp);
		}

		if (data.TryGetValue("HasSpunWheelOnce", out tempObject))
		{
			HasSpunWheelOnce = Convert.ToBoolean(tempObject);
		}

		if (data.TryGetValue("ExtraMultiplier", out tempObject))
		{
			ExtraMultiplier = JSONTools.ReadInt(tempObject);
		}

		if (data.TryGetValue("ExtraEndStamp", out tempObject))
		{
			string timestamp = Convert.ToString(tempObject);
			ExtraEndingStamp = Convert.ToDateTime(timestamp);
		}

		if (data.TryGetValue("TimesTripleGot", out tempObject))
		{
			TimesTripleGot = JSONTools.ReadInt(tempObject);
		}

		if (data.TryGetValue("TimesQuadGot", out tempObject))
		{
			TimesQuadGot = JSONTools.ReadInt(tempObject);
		}

		if (data.TryGetValue("TimesSpun", out tempObject))
		{
			TimesSpun = JSONTools.ReadInt(tempObject);
		}

		// ReloadData runs only after all fields are loaded, because it reads both multipliers,
		// both stamps and the controller's last save time.
		ReloadData();
	}

	/// <summary>
	/// Each boost above 1 is marked in progress. If its stamp has already passed, its value goes to
	/// the Previous properties, the CompleteOnLogin flag is set, and the boost is reset to 1 with a
	/// MinValue stamp. Boosts still running keep their stamps and are later ended by Update.
	/// </summary>
	public void ReloadData()
	{
		if (CurrentMultiplier > 1)
		{
			InProgress = true;

			TimeSpan remaining = EndingStamp.Subtract(DateTime.Now);
			if (remaining.TotalSeconds <= 0)
			{
				CompleteOnLogin = true;

				PreviousMultiplier = CurrentMultiplier;

				//Get when the boost was previously updated
                //Compare that time to now to see how long the boost had been active before it expired
                //Then use that to check how many other additional boosts were active
				DateTime timeStamp = ClickerGameController.Instance.LastTimeStamp;

				if (ExtraMultiplier > 1)
				{
					// While an extra boost is active, the span starts at the later of the last
					// save and the extra boost's end. Example: the start is 10:00, the boost ends
					// at 10:30 and it is now 12:00, so 1800 / 7200 gives a PreviousBonus of 0.25.
					timeStamp = timeStamp > ExtraEndingStamp ? timeStamp : ExtraEndingStamp;
				}

				TimeSpan boostRemaining = EndingStamp.Subtract(timeStamp);
				double boostSeconds = boostRemaining.TotalSeconds;
				double totalSeconds = DateTime.Now.Subtract(timeStamp).TotalSeconds;

				PreviousBonus = boostSeconds / totalSeconds;

				// The ratio is negative when the boost ended before the start point, and it is
				// clamped to 0 in that case.
				if (PreviousBonus < 0)
				{
					PreviousBonus = 0;
				}

				// Assigning through the property raises onMultiplierChanged after
				// PreviousMultiplier and PreviousBonus are already set.
				CurrentMultiplier = 1;
				EndingStamp = DateTime.MinValue;
			}
			else
			{
				CompleteOnLogin = false;
			}
		}
		else
		{
			InProgress = false;
		}

		if (ExtraMultiplier > 1)
		{
			ExtraInProgress = true;

			TimeSpan remaining = ExtraEndingStamp.Subtract(DateTime.Now);
			if (remaining.TotalSeconds <= 0)
			{
				ExtraPreviousMultiplier = ExtraMultiplier;

				ExtraCompleteOnLogin = true;

				//Get when the boost was previously updated
				//Compare that time to now to see how long the boost had been active before it expired
				//Then use that to check how many other additional boosts were active
				DateTime timeStamp = ClickerGameController.Instance.LastTimeStamp;

				TimeSpan boostRemaining = ExtraEndingStamp.Subtract(timeStamp);
				double boostSeconds = boostRemaining.TotalSeconds;
				double totalSeconds = DateTime.Now.Subtract(timeStamp).TotalSeconds;

				ExtraPreviousBonus = boostSeconds / totalSeconds;

				ExtraMultiplier = 1;
				ExtraEndingStamp = DateTime.MinValue;
			}
			else
			{
				ExtraCompleteOnLogin = false;
			}
		}
		else
		{
			ExtraInProgress = false;
		}
	}

	/// <summary>
	/// The current boost is first ended, which saves and sets 1. Then the new value and a fresh
	/// timer of AdBoostExpirationMinutes are applied and saved again, so listeners see two changes
	/// and two saves are made.
	/// </summary>
	public void SetMultiplier(int multiplier)
	{
		ForceTimerComplete();
		
		CurrentMultiplier = multiplier;
		EndingStamp = DateTime.Now.AddMinutes(SettingsManager.Instance.AdBoostExpirationMinutes);
		InProgress = true;
		
		ClickerGameController.Instance.SaveableActions += 1;
		ClickerGameController.Instance.SaveData(false);
		
		TutorialManager.Instance.StartTutorial(Tutorial.TutorialType.EnableNotifications);
	}

	/// <summary>
	/// The extra boost lasts the given number of seconds from now. Any running extra boost is ended
	/// and saved first.
	/// </summary>
	public void SetExtraMultiplier(int extra, int seconds)
	{
		ExtraProgressComplete();

		ExtraMultiplier = extra;
		ExtraEndingStamp = DateTime.Now.AddSeconds(seconds);
		ExtraInProgress = true;

		ClickerGameController.Instance.SaveableActions += 1;
		ClickerGameController.Instance.SaveData(false);
	}

	void OnOddballPerkChanged(OddballPerksManager manager, Oddball oddball)
	{
		// The extra value is recomputed from the drone values only while an extra boost is active.
		// Its ending stamp is left as it is.
		if (ExtraMultiplier > 1)
		{
			ExtraMultiplier = FairieManager.Instance.IVIDroneMultiplierValue + manager.GetDroneMultiplierBonus();
		}
	}

	/// <summary>
	/// Each purchase raises an active boost by one and restarts the full timer, for example from 2
	/// to 3 with a new expiration. Nothing happens when no boost is active.
	/// </summary>
	public void OnBoosterPurchased()
	{
		if (InProgress || CurrentMultiplier != 1)
		{
			SetMultiplier(CurrentMultiplier + 1);
		}
	}

	// Update is called once per frame
	void Update()
	{
		// A timer that passes while the app is unfocused is ended on the first frame after focus
		// returns.
		if (IsRunning && InFocus && InProgress && DateTime.Now > EndingStamp)
		{
			ForceTimerComplete();
		}

		if (IsRunning && InFocus && ExtraInProgress && DateTime.Now > ExtraEndingStamp)
		{
			ExtraProgressComplete();
		}
	}

	private void ForceTimerComplete()
	{
		ProgressComplete();

		InProgress = false;
	}

	private void ProgressComplete()
	{
		CurrentMultiplier = 1;
		InProgress = false;
		EndingStamp = DateTime.MinValue;

		// Every completion, including the ones triggered by SetMultiplier and Reset, counts a
		// saveable action and saves at once.
		ClickerGameController.Instance.SaveableActions += 1;
		ClickerGameController.Instance.SaveData(false);
	}

	private void ExtraProgressComplete()
	{
		ExtraMultiplier = 1;
		ExtraEndingStamp = DateTime.MinValue;
		ExtraInProgress = false;

		ClickerGameController.Instance.SaveableActions += 1;
		ClickerGameController.Instance.SaveData(false);
	}

	/// <summary>
	/// Both boosts are cleared with two saves. Unity also calls a method named Reset in the editor
	/// when the component is reset.
	/// </summary>
	public void Reset()
	{
		ForceTimerComplete();
		ExtraProgressComplete();
	}
}
