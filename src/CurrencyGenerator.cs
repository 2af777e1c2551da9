using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// One money-making machine. Its payout is scaled by count, level bonuses, perks, boosts, investors
/// and location rarity, and it pays out on a timer that halves with each speed upgrade.
/// </summary>
public class CurrencyGenerator : IListItem
{
	#region Fields
	
	private const float SliderThreshold = 0.5f;
	
	private bool? m_isPurchased = null;
	private bool m_isActive = true;
	private bool? _isPurchaseable = null;
	
	private double m_currentCount = 0;
	private double m_currentTimer = 0;
	private double m_valueModifier = 1;
	private double m_modifiedTime = 0;
	
	#endregion
	
	#region Events
	
	public Action<CurrencyGenerator> OnDataChanged = null;
	public Action<CurrencyGenerator, PurchaseInfo> OnPurchased = null;
	public Action<CurrencyGenerator> OnPurchaseableStateChanged = null;
	public Action<CurrencyGenerator, int, int> OnLevelUp = null;
	public Action<CurrencyGenerator> OnDataReset = null;
	
	#endregion
	
	#region Constructors
	
	public CurrencyGenerator(CurrencyGeneratorManager manager)
	{
		Manager = manager;
		ClickerGameController.Instance.onChangePurchaseMultiplier += OnPurchaseMultiplierChanged;
	}
	
	#endregion
	
	#region Structs
	
	public class PurchaseInfo
	{
		public PurchaseInfo()
		{
			
		}
		
		public bool IsUnlocked { get; set; }
		public int NumPurchased { get; set; }
		public GeneratorLevel PreviousLevel { get; set; }
		public GeneratorLevel CurrentLevel { get; set; }
		public double PreviousCount { get; set; }
		public double CurrentCount { get; set; }
	}
	
	#endregion
	
	#region Properties
	
	public string ObjectId { get; set; }
	public string ItemName { get; set; }
	public ClickerConstants.TopicType ItemTopic { get; set; }
	public double Price { get; set; }
	public bool IsPurchased 
	{ 
		get
		{ 
			// The null state means "not yet initialised"; Update turns it into false on the first
			// frame, and until then this reads as false.
			return m_isPurchased != null && (bool)m_isPurchased;
		} 
		set
		{ 
			m_isPurchased = value;
			
			// this isPurchased will be used for achievements
			// so once it is set to true, it will never go back to false
			if (value)
			{
				EverPurchased = true;
			}
		} 
	}
	public ClickerConstants.UpgradeType UpgradeType { get; set; }
	public ClickerConstants.CashType CashType
	{
		get
		{
			return ClickerConstants.CashType.Money;
		}
		set
		{
		}
	}
	public double Reward { get; set; }
	public double StartingPrice { get; private set; }
	public double StartingTime { get; private set; }
	public double StartingValue { get; private set; }
	public double Inflation { get; private set; }
	public int GeneratorListIndex { get; private set; }
	public CurrencyGeneratorList GeneratorList { get; private set; }
	public ClickerSound OnPurchasedSound { get; private set; }
	public bool IsActive 
	{ 
		get
		{ 
			return m_isActive;
		} 
		set
		{ 
			m_isActive = value;
			FireOnDataChangedEvent();
		} 
	}
	public int Index 
	{
		get 
		{ 
			// Unique slot across all locations, assuming six topics per location. For example,
			// location 2 with topic 3 gives 2 * 6 + 3 = 15.
			return this.GeneratorListIndex * 6 + (int)ItemTopic;
		}
	}
	
	#region Internal
	
	private double CurrentBasePrice { get; set; }
	private double StoredPrice { get; set; }
	
	public bool IsPurchaseable 
	{
		get 
		{ 
			return _isPurchaseable != null && (bool)_isPurchaseable;
		} 
		private set
		{
			// only fire the event the first time or when it changes
			if (!_isPurchaseable.HasValue || _isPurchaseable.Value != value)
			{
				_isPurchaseable = value;
				
				if (OnPurchaseableStateChanged != null)
				{
					OnPurchaseableStateChanged(this);
				}
			}
		}
	}
	
	public double CurrentCount 
	{
		get
		{
			if (!IsPurchased)
			{
				return 0;
			}
			
			// Once purchased, the count includes the Game upgrade multiplier and is never below 1.
			// The stored count itself excludes that multiplier.
			return Mathd.Max(m_currentCount + Manager.GetMultiplier(ItemTopic, ClickerConstants.UpgradeType.Game), 1);
		}
		set
		{
			m_currentCount = value;
		}
	}
	
	private double CurrentTimer 
	{ 
		get 
		{
			// The setter stores the raw duration, but the getter divides it by 2^speedups and by
			// the Speed multiplier. For example, 8s with 2 speedups and a multiplier of 1 gives 8
			// / 4 / 1 = 2s.
			return m_currentTimer / ModifiedTime / Manager.GetMultiplier(ItemTopic, ClickerConstants.UpgradeType.Speed);
		} 
		set
		{
			m_currentTimer = value;
		}
	}
	
	private double CurrentValue 
	{ 
		get
		{ 
			return StartingValue * CurrentCount;
		} 
	}
	public bool EverPurchased { get; private set; }
	
	public double ModifiedValue 
	{ 
		get 
		{
			if (!IsActive)
			{
				return 0;
			}
			
			double multiplier = 1;
			OddballManager oddballManager = OddballManager.Instance;
			
			OddballPerksManager.RoomPerk roomPerk = null;
			roomPerk = oddballManager.PerksManager.GetRoomPerk(GeneratorListIndex, (int)ItemTopic);
			
			multiplier *= ShopManager.Instance.CoinClonerMultiplier;
			multiplier *= ValueModifier;
			
			// An extra ad boost replaces the normal ad multiplier instead of stacking with it.
			if (AdBoostManager.Instance.ExtraMultiplier > 1)
			{
				multiplier *= AdBoostManager.Instance.ExtraMultiplier;
			}
			else
			{
				multiplier *= AdBoostManager.Instance.CurrentMultiplier;
			}
			
			double machineProfit = Manager.GetMultiplier(ItemTopic, ClickerConstants.UpgradeType.Profit);
			if (machineProfit > 0)
			{
				if (roomPerk != null)
					machineProfit *= (1 + roomPerk.BonusUpgrade);
				
				// The profit multiplier is a percentage: 50 becomes 50 / 100 + 1 = 1.5.
				double valuePercentage = machineProfit / 100 + 1;	// convert to decimal
				multiplier *= valuePercentage;
			}
			
			double investorMultiplier = InvestorManager.Instance.InvestorModifier;
			if (investorMultiplier > 0)
			{
				multiplier *= (investorMultiplier / 100 + 1);
			}

			double value = CurrentValue;
			
			if (roomPerk != null)
				value *= (roomPerk.BonusOutput + 1);
			
			double environmentMultiplier = 1;
			if (GeneratorList != null)
			{
				environmentMultiplier = GeneratorList.EnvironmentRarityMultiplier;
			}
			
			// An active machine always yields at least 1 per cycle.
			return Mathd.Max((value * multiplier * environmentMultiplier), 1);
		} 
	}
	
	private double ValueModifier 
	{ 
		get 
		{
			return m_valueModifier;
		}
		set
		{
			m_valueModifier = value;
		}
	}
	
	private double ModifiedTime 
	{
		get
		{
			// This is 2 raised to the number of speed upgrades, computed in float. Five upgrades
			// gives 32.
			return Mathf.Pow(2, (float)m_modifiedTime);
		}
		set
		{
			m_modifiedTime = value;
		}
	}
	
	public double ValuePerSecond
	{
		get
		{
			// Payout per cycle divided by cycle length in seconds.
			return ModifiedValue / CurrentTimer;
		}
	}
	
	public double TimerPercentage
	{
		get
		{
			return m_waitTimer / CurrentTimer;
		}
	}
	
	public double RemainingTime
	{
		get
		{
			// Adds a fixed 0.8s on top of what is left of the current cycle.
			return 0.8 + CurrentTimer - m_waitTimer;
		}
	}
	
	#endregion
	
	#region Firing
	
	public void FireOnDataChangedEvent()
	{
		if (OnDataChanged != null)
		{
			OnDataChanged(this);
		}
	}
	
	private void FireOnPurchasedEvent(PurchaseInfo purchaseInfo)
	{
		if (OnPurchased != null)
		{
			OnPurchased(this, purchaseInfo);
		}
	}
	
	private void FireOnLevelUpEvent(int oldLevel, int newLevel)
	{
		if (OnLevelUp != null)
		{
			OnLevelUp(this, oldLevel, newLevel);
		}
	}
	
	private void FireOnDataResetEvent()
	{
		if (OnDataReset != null)
		{
			OnDataReset(this);
		}
	}
	
	#endregion
	
	#region Level
	
	private GeneratorLevel m_currentLevel;
	public GeneratorLevel CurrentLevel 
	{ 
		get 
		{
			if (m_currentLevel == null)
			{
				// Lazily starts at the level for a count of 0, so callers never see null here.
				m_currentLevel = Manager.GetLevelForCount(0);
			}
			
			return m_currentLevel;
		} 
		
		private set
		{ 
			m_currentLevel = value; 
		}
	}
	
	#endregion
	
	#region Manager
	
	private CurrencyGeneratorManager Manager { get; set; }
	
	#endregion
	#endregion
	
	#region Methods
	
	private void OnPurchaseMultiplierChanged(int amount)
	{
		// The displayed price covers a whole batch of "amount" units, so it must be rebuilt
		// whenever the batch size changes.
		RefreshPrice(amount);
		FireOnDataChangedEvent();
	}
	
	public void SetData(Dictionary<string, object> data) 
	{
		if (data == null) {
			return;
		}
		
		if (data.ContainsKey("ObjectId")) 
		{
			ObjectId = data["ObjectId"].ToString();
			ItemName = ObjectId + "_Games";
		}
		
		if (data.ContainsKey("StartingPrice")) 
		{
			double tempCurrencyGeneratorPrice = JSONTools.ReadDouble(data["StartingPrice"]);
			
			StartingPrice = tempCurrencyGeneratorPrice;
			CurrentBasePrice = StartingPrice;
		}
		
		if (data.ContainsKey("StartingTime")) 
		{
			StartingTime = JSONTools.ReadDouble(data["StartingTime"]);
			CurrentTimer = StartingTime;
		}
		
		if (data.ContainsKey("StartingValue")) 
		{
			var tempStartingValue = JSONTools.ReadDouble(data["StartingValue"]);
			StartingValue = tempStartingValue;
		}
		
		if (data.ContainsKey("Inflation")) 
		{
			Inflation = JSONTools.ReadDouble(data["Inflation"]);
		}
		
		if (data.ContainsKey("Games")) 
		{
			string type = data["Games"].ToString();
			ItemTopic = (ClickerConstants.TopicType)Enum.Parse(typeof(ClickerConstants.TopicType),type);
		}
		
		if (data.ContainsKey("UnlockSound"))
		{
			OnPurchasedSound = (ClickerSound)Enum.Parse(typeof(ClickerSound), data["UnlockSound"].ToString());
		}
		
		if (data.ContainsKey("locationId")) 
		{
			// Stays -1 for any location string not listed below.
			GeneratorListIndex = -1;
			string locationString = data["locationId"].ToString();
			
			switch (locationString)
			{
			case "Location1": 
				GeneratorListIndex = 0;
				break;
			case "Location2":
				GeneratorListIndex = 1;
				break;
			case "Location3":
				GeneratorListIndex = 2;
				break;
			case "Location4":
				GeneratorListIndex = 3;
				break;
			case "Location5":
				GeneratorListIndex = 4;
				break;
			case "Location6":
				GeneratorListIndex = 5;
				break;
			case "Location7":
				GeneratorListIndex = 6;
				break;
			}
		}

		// Runs after every field is read, because the price depends on both StartingPrice and
		// Inflation.
		RefreshPrice(ClickerGameController.Instance.PurchaseMulitplier);
		FireOnDataChangedEvent();
	}
	
	public void PopulateGeneratorList()
	{
		GeneratorList = Manager.GetGeneratorList(GeneratorListIndex);
	}
	
	public void ResetData()
	{
		// Passing false clears the elapsed wait without paying out.
		ForceTimerComplete(false);
		
		CurrentCount = 0;
		CurrentBasePrice = StartingPrice;
		Price = StartingPrice;
		CurrentTimer = StartingTime;
		ModifiedTime = 0;
		ValueModifier = 1;
		IsPurchased = false;
		IsActive = true;
		// Both counts are zero here, because IsPurchased was just set to false.
		CurrentLevel = Manager.GetLevel((int)CurrentCount);
		
		FireOnDataChangedEvent();
		FireOnDataResetEvent();
	}
	
	/// <summary>
	/// Saved under this generator's ObjectId. Dictionary.Add throws if two generators share an id.
	/// </summary>
	public void ToDictionary(Dictionary<string, object> data)
	{
		Dictionary<string, object> toReturn = new Dictionary<string, object>();
		
		toReturn.Add("IsPurchased", IsPurchased);
		toReturn.Add("IsActive", IsActive);
		toReturn.Add("CurrentCount", CurrentCount);
		toReturn.Add("CurrentBasePrice", CurrentBasePrice);
		toReturn.Add("CurrentValue", CurrentValue);
		toReturn.Add("EverPurchased", EverPurchased);
		
		if (GeneratorList != null)
		{
			toReturn.Add("Casino", GeneratorList.Name);
		}
		
		toReturn.Add("WaitTimer", m_waitTimer);
		
		
		data.Add(ObjectId, toReturn);
	}
	
	public void FromDictionary(Dictionary<string, object> data)
	{
		object value = null;
		
		if (data.TryGetValue("IsPurchased", out value)) 
		{
			IsPurchased = Convert.ToBoolean(value);
		}
		
		if (data.TryGetValue("CurrentCount", out value)) 
		{
			CurrentCount = JSONTools.ReadDouble(value);
		}
		
		if (data.TryGetValue("CurrentBasePrice", out value)) 
		{
			CurrentBasePrice = JSONTools.ReadDouble(value);
		}
		
		if (data.TryGetValue("WaitTimer", out value)) 
		{
			m_waitTimer = JSONTools.ReadDouble(value);
		}
		
		if (data.TryGetValue("IsActive", out value))
		{
			IsActive = Convert.ToBoolean(value);
		}
		
		if (data.TryGetValue("EverPurchased", out value))
		{
			EverPurchased = Convert.ToBoolean(value);
		}
		else if (IsPurchased)
		{
			EverPurchased = true;
		}
		
		// Level and speed are reset to zero so the RefreshGeneratorLevel call below replays every
		// level bonus from the start, without stacking on values that were already applied.
		CurrentLevel = Manager.GetLevelForCount(0);
		CurrentTimer = StartingTime;
		ModifiedTime = 0;
		
		RefreshPrice(ClickerGameController.Instance.PurchaseMulitplier);
		RefreshGeneratorLevel(true);
		
		// Keeps the restored progress within a single cycle before the timers are rebuilt from it.
		m_waitTimer = Mathd.Clamp(m_waitTimer, 0, CurrentTimer);	// this is neccesary because during testing you may be moving around saved data between different generators which an throw this out of the ration (not that you would ever see it happen otherwise)
		RecalculateTimers();
		
		FireOnDataChangedEvent();
	}
	
	public double AmountEarned(double totalSeconds, bool includeRemainder)
	{
		double toReturn;
		
		if (IsPurchased && IsActive)
		{
			// Number of cycles that fit in the time. For example, 10s with a 3s timer gives 3.33
			// cycles, or 3 whole cycles when the remainder is excluded.
			double multiplier = totalSeconds / CurrentTimer;
			if (includeRemainder)
			{
				toReturn = multiplier * ModifiedValue;
			}
			else 
			{
				toReturn = Math.Floor(multiplier) * ModifiedValue;
			}
		}
		else
		{
			toReturn = 0;
		}
		
		return toReturn;
	}
	
	public bool IsSuperSpeed 
	{
		get
		{
			if (!IsPurchased)
			{
				return false;
			}
			
			// Below half a second, ProgressComplete pays continuously by elapsed time instead of
			// in whole cycles.
			return CurrentTimer < SliderThreshold;
		}
	}
	
	public void Update(float deltaTime)
	{
		// Re-evaluated every frame. The setter only notifies listeners when the value changes.
		IsPurchaseable = ClickerGameController.Instance.CurrentCashTotal >= Price;
		
		if (m_isPurchased == null)
		{
			// init the value to false if this was never purchased
			IsPurchased = false;
		}
		
		if (IsPurchased)
		{
			UpdateTimers(deltaTime);
		}
	}
	
	private void RefreshPrice(int amount)
	{
		StoredPrice = CurrentBasePrice;
		double total = 0;
		
		// Sums the prices of "amount" successive units, each one Inflation times the one before.
		// Only the very first unit of an unowned machine stays at base price. With base 10,
		// inflation 1.1 and 3 units: 11 + 12.1 + 13.31 = 36.41 when owned, or 10 + 11 + 12.1 =
		// 33.1 when not owned. StoredPrice is left holding the last unit's price.
		for (var i = 0; i < amount; i++)
		{
			if (IsPurchased || i != 0)
			{
				StoredPrice *= Inflation;
			}
			total += StoredPrice;
		}
		
		Price = total;
	}
	
	private GeneratorLevel RefreshGeneratorLevel(bool silent)
	{
		// Returns the level from before the refresh, so callers can compare old and new.
		GeneratorLevel toReturn = CurrentLevel;
		
		// refresh the "level" we are using
		GeneratorLevel nextLevel = Manager.GetLevelForCount((int)CurrentCount);
		if (nextLevel != null && CurrentLevel != nextLevel)
		{
			var start = CurrentLevel.Level + 1;		// add 1 for two reasons, 1) to get the next level up so multiple levelups are correctly represented. and 2) so that the don't get the previous levelup applied to their start but rather to all of the calculations up until more of the generators are unlocked
			var end = nextLevel.Level;
			
			for (var i = start; i <= end; i++)
			{
				// Walks every level that was passed, so buying many units at once still applies
				// each level's bonus.
				GeneratorLevel generatorLevel = Manager.GetLevel(i);	// get the upgraded level, which otherwise might not be represented in nextLevel if they buy 25+ at a time
				
				if (generatorLevel.Bonus > 1) 
				{
					UpgradeTopic(generatorLevel.Type, generatorLevel.Bonus);
				}
				
				// Every level gained halves the cycle time.
				UpgradeTopic(ClickerConstants.UpgradeType.Speed, 2);	// speed can go up many times because each method is cumulative
				
				// analytics
				ClickerAnalytics.Instance.ReportMachineLevelup(this, generatorLevel);
				
				if (!silent)
				{
					FireOnLevelUpEvent(i - 1, i);
				}
			}
		}
		
		CurrentLevel = nextLevel;
		
		return toReturn;
	}
	
	#region Timers
	
	private float m_timerStarted = 0;
	private float m_timerEnded = 0;
	private double m_waitTimer = 0;
	
	private void UpdateTimers(float deltaTime) 
	{
		if (IsPurchased && m_timerStarted == 0) 
		{
			// ensure the timer has been started
			StartClickTimer();
		}
		
		if (IsPurchased) 
		{
			m_waitTimer += deltaTime;
			
			// The current cycle's end time has passed.
			if (m_timerStarted + m_waitTimer > m_timerEnded) 
			{
				ProgressComplete();
			}
			
			// Wraps progress back to zero once a full cycle has elapsed.
			if (CurrentTimer - m_waitTimer < 0) 
			{
				m_waitTimer = 0d;
			}
		}
	}
	
	private void StartClickTimer() 
	{
		// The start time is only taken from the clock when no timer is running.
		if (m_timerStarted == 0f) 
		{
			m_timerStarted = UnityEngine.Time.realtimeSinceStartup;
		}
		
		m_waitTimer = 0d;
		m_timerEnded = m_timerStarted + (float)CurrentTimer;
	}
	
	private void StopClickTimer()
	{
		m_timerStarted = 0;
		m_timerEnded = 0;
	}
	
	
	/// <summary>
	/// Recalculates the timers.
	/// 
	/// Meant for rebalancing the timers after purchasing multiple generators (and thus pushing the end time sooner) or when 
	/// loading saved game data.
	/// </summary>
	public void RecalculateTimers()
	{
		// Backdates the start by the progress already made, so the current cycle keeps its place.
		m_timerStarted = UnityEngine.Time.realtimeSinceStartup - (float)m_waitTimer;
		m_timerEnded = m_timerStarted + (float)CurrentTimer;
	}
	
	private void ForceTimerComplete(bool addCash = true) 
	{
		ProgressComplete(addCash);
		StopClickTimer();
	}
	
	private void ForceTimerRestart() 
	{
		StopClickTimer();
		StartClickTimer();
	}
	
	private void ProgressComplete(bool addCash = true) {
		if (addCash)
		{
			// record how much extra time we have since the last timeout
			var timeOverflow = (float)m_waitTimer;
			var timeClicked = m_timerStarted + timeOverflow;
			
			if (CurrentTimer >= SliderThreshold)
			{
				// More than one cycle has elapsed: one full payout is made, and the leftover time
				// carries into the next cycle.
				if (timeOverflow > m_timerEnded - m_timerStarted) 
				{
					// we hit more than one timer, ensure the overflow is registered
					ClickerGameController.Instance.AddCash(ModifiedValue);
					
					m_timerStarted = m_timerEnded;
					m_waitTimer = timeClicked - m_timerEnded;
					m_timerEnded += (float)CurrentTimer;
				} else 
				{
					// Within one cycle, the payout is proportional to the elapsed time.
					double percent = ModifiedValue / CurrentTimer * timeOverflow;
					ClickerGameController.Instance.AddCash(percent);
					
					m_timerStarted = timeClicked;
					m_waitTimer = 0d;
					m_timerEnded = m_timerStarted  + (float)CurrentTimer;
				}
			}
			else
			{
				// In super speed, payment follows elapsed time alone, and the end time is reset to
				// the start.
				double percent = ModifiedValue / CurrentTimer * timeOverflow;
				ClickerGameController.Instance.AddCash(percent);
				
				m_timerStarted = timeClicked;
				m_waitTimer = 0d;
				m_timerEnded = m_timerStarted;
			}
		} 
		else
		{
			m_waitTimer = 0d;
		}
	}
	
	#endregion
	
	public void UpgradeTopic(ClickerConstants.UpgradeType type, double value) 
	{
		switch (type)
		{
		case ClickerConstants.UpgradeType.Profit:
			m_valueModifier *= value;
			FireOnDataChangedEvent();
			break;
		case ClickerConstants.UpgradeType.Speed:
			// A Speed upgrade raises the exponent by one. The timer is then completed or restarted
			// so it matches the new, shorter cycle.
			m_modifiedTime++;
			
			if (IsPurchased) 
			{
				// Progress already reaches the new, shorter cycle, so the cycle is paid out now.
				if (m_waitTimer >= CurrentTimer) 
				{
					ForceTimerComplete();
					
				} else 
				{
					ForceTimerRestart();
				}
				FireOnDataChangedEvent();
			}
			
			break;
		default:
			break;
		}
	}
	
	public void DowngradeTopic(ClickerConstants.UpgradeType type, float value)
	{
		if (type == ClickerConstants.UpgradeType.Speed)
		{
			UpgradeTopic(type, 1 / value);
		}
		else
		{
			UpgradeTopic(type, -1 * value);
		}
	}
	
	public void Purchase() 
	{
		if (IsPurchaseable)
		{
			ClickerGameController gameController = ClickerGameController.Instance;
			
			// Nothing changes unless the cash is actually removed.
			if (gameController.RemoveCash(Price))
			{
				IsPurchased = true;
				IsActive = true;
				double oldCount = CurrentCount;
				
				// this will cascade to the running total as well, which is in turn serialized to the user as it is defined in ClickerGameController rather than this object
				CurrentCount = m_currentCount + gameController.PurchaseMulitplier;
				gameController.LifeTimeUpgrades += gameController.PurchaseMulitplier;
				
				// set the new price for the next purchase
				CurrentBasePrice = StoredPrice;
				
				// start the timer
				m_waitTimer = 0d;
				RecalculateTimers();

				// this will cascade and populate the next item's price
				RefreshPrice(gameController.PurchaseMulitplier);
				
				// refresh the level and fire level events (but only levels below the first will show up since CurrentLevel is populated here, you will only be able to show the first plaque and fire the first levelup
				GeneratorLevel previousLevel = RefreshGeneratorLevel(false);
				
				PurchaseInfo purchaseInfo = new PurchaseInfo()
				{
					IsUnlocked = true,
					NumPurchased = gameController.PurchaseMulitplier,
					PreviousLevel = previousLevel,
					CurrentLevel = CurrentLevel,
					PreviousCount = oldCount,
					CurrentCount = CurrentCount
				};
				
				// fire purchased event
				FireOnPurchasedEvent(purchaseInfo);
				
				// achievement updates
				Achievements.AchievementManager.Instance.OnRoomBought(gameController.PurchaseMulitplier);
				Achievements.AchievementManager.Instance.OnRoomStateChanged();
				
				// this function can update the maximum room, and that function will also check for room updates (3 silver, 3 gold, 3 plat) and fire the correct events
				gameController.UpdateMaximumRoomRarity();
				// Any of the ten machines could be the last one that lifts the location's lowest
				// rarity.
				GeneratorList.UpdateRarityBonus(false);

				// update how many generators are unlocked
				Manager.UpdateNumGeneratorsUnlocked();

				// and fire the purchased event for sectors
				Manager.OnCurrencyGeneratorPurchasedEvent(this);

				// recalculate the number of investors
				InvestorManager.Instance.CalculateNewInvestors();
				
				// autosave
				gameController.SaveData();
				
				ClickerAnalytics.Instance.RecordTap();
				ClickerAnalytics.Instance.ReportMachineFunnel(this);
			}
		}
	}
	
	/// <summary>
	/// For a machine that is already owned. It relies only on RemoveCash, not on IsPurchaseable.
	/// </summary>
	public void PurchaseMore()
	{
		ClickerGameController gameController = ClickerGameController.Instance;
		
		if (gameController.RemoveCash(Price))
		{
			double oldCount = CurrentCount;
			
			// this will cascade to the running total as well, which is in turn serialized to the user as it is defined in ClickerGameController rather than this object
			CurrentCount = m_currentCount + gameController.PurchaseMulitplier;
			
			// set the new price for the next purchase
			CurrentBasePrice = StoredPrice;
			
			gameController.LifeTimeUpgrades += gameController.PurchaseMulitplier;
			
			// this will cascade and populate the next item's price
			RefreshPrice(ClickerGameController.Instance.PurchaseMulitplier);
			
			// refresh the level and fire level events (but only levels below the first will show up since CurrentLevel is populated here, you will only be able to show the first plaque and fire the first levelup
			GeneratorLevel previousLevel = RefreshGeneratorLevel(false);
			
			PurchaseInfo purchaseInfo = new PurchaseInfo()
			{
				IsUnlocked = false,
				NumPurchased = gameController.PurchaseMulitplier,
				PreviousLevel = previousLevel,
				CurrentLevel = CurrentLevel,
				PreviousCount = oldCount,
				CurrentCount = CurrentCount
			};
			
			// fire purchasedEvent
			FireOnPurchasedEvent(purchaseInfo);

			// Only a rarity increase can change the maximum room rarity.
			if (purchaseInfo.CurrentLevel.Rarity > purchaseInfo.PreviousLevel.Rarity)
			{
				// the maximum room is based on the lowest level, so re-calculate these values assuming that we might have purchased the only room for this level
				gameController.UpdateMaximumRoomRarity();
			}
			
			GeneratorList.UpdateRarityBonus(false);
			
			Achievements.AchievementManager.Instance.OnRoomStateChanged();
			
			// autosave
			gameController.SaveableActions += 1;
			gameController.SaveData();

			ClickerAnalytics.Instance.RecordTap();
			
			// tutorial
			if (!TutorialManager.Instance.IsComplete(Tutorial.TutorialType.SilverRoom))
			{
				// The arguments 0 and true are passed through unchanged to the manager's count.
				int totalSilver = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Silver, 0, true);
				
				if (totalSilver >= 3)
				{
					TutorialManager.Instance.SilverRoomTutorialCondition = true;
				}
			}
		}
	}
	
	public void DebugUnlock()
	{
		IsPurchased = true;
		
		// now refresh price, etc.
		ClickerGameController gameController = ClickerGameController.Instance;
		
		double oldCount = CurrentCount;
		
		// this will cascade to the running total as well, which is in turn serialized to the user as it is defined in ClickerGameController rather than this object
		CurrentCount = m_currentCount + gameController.PurchaseMulitplier;
		gameController.LifeTimeUpgrades += gameController.PurchaseMulitplier;
		
		// set the new price for the next purchase
		CurrentBasePrice = StoredPrice;
		
		// start the timer
		m_waitTimer = 0d;
		RecalculateTimers();
		
		// this will cascade and populate the next item's price
		RefreshPrice(gameController.PurchaseMulitplier);
		
		// refresh the level and fire level events (but only levels below the first will show up since CurrentLevel is populated here, you will only be able to show the first plaque and fire the first levelup
		GeneratorLevel previousLevel = RefreshGeneratorLevel(false);
		
		PurchaseInfo purchaseInfo = new PurchaseInfo()
		{
			IsUnlocked = true,
			NumPurchased = gameController.PurchaseMulitplier,
			PreviousLevel = previousLevel,
			CurrentLevel = CurrentLevel,
			PreviousCount = oldCount,
			CurrentCount = CurrentCount
		};
		
		// fire purchased event
		FireOnPurchasedEvent(purchaseInfo);
		
		// this function can update the maximum room, and that function will also check for room updates (3 silver, 3 gold, 3 plat) and fire the correct events
		if (purchaseInfo.CurrentLevel.Rarity > purchaseInfo.PreviousLevel.Rarity)
		{
			gameController.UpdateMaximumRoomRarity();
		}
		
		Manager.UpdateNumGeneratorsUnlocked();
		InvestorManager.Instance.CalculateNewInvestors();
		
		// autosave
		gameController.SaveData();
	}
	
	#endregion
}
