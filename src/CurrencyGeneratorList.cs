/*
 * Groups a fixed array of ten generators that belong to one sector, filled from the manager by
 * this sector's index. It tracks whether the sector is purchased, its cost read from data, and an
 * environment rarity that is the lowest level rarity among its generators once every one is
 * bought. Generators read EnvironmentRarityMultiplier into their output, so every rarity change
 * tells each generator its data changed. PopulateGenerators must run before ResetData,
 * UpdateRarityBonus, DebugUnlock or the string lookup, since these dereference every slot.
 */
using System;
using System.Collections.Generic;

public class CurrencyGeneratorList
{
	#region Fields
	
	private bool m_isPurchased = false;
	private bool m_everPurchased = false;
	private ClickerConstants.Rarity m_environmentRarity;
	/// <summary>
	/// Slots stay null until PopulateGenerators fills all ten from the manager.
	/// </summary>
	private CurrencyGenerator[] m_generators = new CurrencyGenerator[10];
	
	#endregion
	
	#region Events
	
	public Action<CurrencyGeneratorList> OnEnvironmentRarityChanged = null;
	
	#endregion
	
	#region Constructors
	
	public CurrencyGeneratorList(CurrencyGeneratorManager manager, int index)
	{
		Manager = manager;
		Index = index;
		// Goes through the setter so that sector 0 starts as purchased and ever purchased.
		IsPurchased = false;
	}
	
	#endregion
	
	#region Enum
	
	public enum PurchaseState 
	{
		Purchased,
		
		PurchasableVisible,
		PurchasableInvisible,
		
		NotPurchasableVisible,
		NotPurchasableInvisible,
	}
	
	#endregion
	
	#region Properties
	
	public int Index { get; private set; }
	
	public bool IsPurchased 
	{ 
		get
		{ 
			return m_isPurchased;
		} 
		// Sector 0 ignores false, so ResetData never locks the first sector.
		set
		{ 
			// first one is always purchased
			if (Index == 0)
			{
				m_isPurchased = true;
			}
			else
			{
				m_isPurchased = value;
			}
			
			// only set this flag once
			if (m_isPurchased)
			{
				// Only this setter and the EverPurchased setter write the flag, and this one only
				// ever sets it to true.
				m_everPurchased = true;
			}
		} 
	}
	public bool EverPurchased 
	{ 
		get 
		{
			if (Index == 0) // always true for the first sector
			{
				return true;
			}
			else
			{
				return m_everPurchased;
			}
		}
		set
		{
			m_everPurchased = value;
		}
	}
	public bool IsPurchaseable 
	{ 
		get
		{
			return ClickerGameController.Instance.CurrentCashTotal >= Price;
		} 
	}
	
	public double EnvironmentRarityMultiplier
	{
		get
		{
			double toReturn;
			double addedBonus;
			
			// The added bonus is discarded; only the multiplier is used here.
			Manager.GetEnvironmentMultiplier(EnvironmentRarity, out toReturn, out addedBonus);
			
			return toReturn;
		}
	}
	
	public ClickerConstants.Rarity EnvironmentRarity 
	{
		get
		{
			return m_environmentRarity;
		}
		private set
		{
			m_environmentRarity = value;
			
			// Each generator is told its data changed because its ModifiedValue depends on this
			// sector's rarity multiplier.
			for (var i = 0; i < m_generators.Length; i++)
			{
				m_generators[i].FireOnDataChangedEvent();
			}
		}
	}
	
	public string ObjectId { get; private set; }
	public double Price { get; private set; }
	public string GooglePlayAchievement { get; private set; }
	public string Name 
	{ 
		get 
		{
			return ObjectId + "_Name";
		} 
	}
	public string Description
	{
		get
		{
			return ObjectId + "_Description";
		}
	}
	private CurrencyGeneratorManager Manager { get; set; }
	public int NumGenerators
	{
		get
		{
			return m_generators.Length;
		}
	}
	
	#endregion
	
	#region Methods
	
	public CurrencyGenerator GetGenerator(int i) 
	{
		return m_generators[i];
	}
	
	public CurrencyGenerator GetGenerator(string objectId) 
	{
		for (int i = 0; i < m_generators.Length; i++)
		{
			if (m_generators[i].ObjectId == objectId) 
			{
				return m_generators[i];
			}
		}
		
		return null;
	}
	
	public void PopulateGenerators() 
	{
		for (int i = 0; i < m_generators.Length; i++)
		{
			m_generators[i] = Manager.GetGenerator(Index, i);
		}
	}
	
	public void SetData(Dictionary<string, object> data) 
	{
		if (data != null) 
		{
			if (data.ContainsKey("ObjectId")) 
			{
				ObjectId = data["ObjectId"].ToString();
			}
			
			if (data.ContainsKey("Cost")) {
				Price = Convert.ToDouble(data["Cost"]);
			}
			
			if (data.ContainsKey("GooglePlayAchievement")) {
				GooglePlayAchievement = data["GooglePlayAchievement"].ToString();
			}
		}
	}
	
	public void ResetData()
	{
		IsPurchased = false;
		// Setting Bronze here also fires a data-changed event on all ten generators.
		EnvironmentRarity = ClickerConstants.Rarity.Bronze;
	}
	
	public bool Purchase() 
	{
		if (!IsPurchased && IsPurchaseable)
		{
			ClickerGameController gameController = ClickerGameController.Instance;
			
			// If RemoveCash returns false, nothing is changed and the method falls through to
			// return false.
			if (gameController.RemoveCash(Price))
			{
				IsPurchased = true;
				gameController.SaveableActions += 1;
				
				// autosave
				gameController.SaveData();
				
				gameController.ForceBuyMulitplierUpdate();
				
				// analytics
				if (Index >= 0)
				{
					ClickerAnalytics.Instance.ReportCasinoPurchase(Index + 1);
				}
				
				// achievements
				
				if (Index > 0)
				{
					// Sector 0 reports no achievement; on Android the id comes from the
					// GooglePlayAchievement data field instead.
					string id = "Environment_" + Index;
					
					if (UnityEngine.Application.platform == UnityEngine.RuntimePlatform.Android)
					{
						id = GooglePlayAchievement;
					}
					
					gameController.ReportAchievement(id, 100);
				}
				
				if (ClickerGameController.SectorPurchased != null)
				{
					ClickerGameController.SectorPurchased(Index);
				}
				
				// all done.
				return true;
			}
		}
		
		return false;
	}
	
	public void UpdateRarityBonus(bool silent)
	{
		// Count is only a starting value. If generators are purchased at Gold, Silver and Gold,
		// the result is Silver. The first unpurchased generator forces Bronze and stops the loop.
		ClickerConstants.Rarity newRarity = ClickerConstants.Rarity.Count;	// will always be the lowest level rarity
		
		for (var i = 0; i < m_generators.Length; i++)
		{
			if (!m_generators[i].IsPurchased)
			{
				// once we find an unpurchased generator, we can break.
				newRarity = ClickerConstants.Rarity.Bronze;
				break;	
			}
			else
			{
				if (m_generators[i].CurrentLevel.Rarity < newRarity)
				{
					newRarity = m_generators[i].CurrentLevel.Rarity;
				}
			}
		}
		
		// Count survives only if the loop never runs. The rarity is updated even when silent, but
		// the sound and the event happen only when not silent and a listener is attached.
		if (newRarity != ClickerConstants.Rarity.Count && newRarity != EnvironmentRarity)
		{
			// all the machines are purchased and this is a new rarity, so update it and fire the environment rarity changed event
			EnvironmentRarity = newRarity;
			
			if (!silent)
			{
				if (OnEnvironmentRarityChanged != null)
				{
					switch (newRarity)
					{
					case ClickerConstants.Rarity.Silver:
						SoundManager.Instance.PlaySoundType(ClickerSound.silverTrophy, 0.3f);
						break;
					case ClickerConstants.Rarity.Gold:
						SoundManager.Instance.PlaySoundType(ClickerSound.goldTrophy, 0.3f);
						break;
					case ClickerConstants.Rarity.Platinum:
						SoundManager.Instance.PlaySoundType(ClickerSound.platinumTrophy, 0.3f);
						break;
					}
					
					OnEnvironmentRarityChanged(this);
				}
			}
		}
		
	}
	
	public void DebugUnlock()
	{
		IsPurchased = true;
		
		// now refresh price, etc.
		ClickerGameController gameController = ClickerGameController.Instance;
		gameController.ForceBuyMulitplierUpdate();
		
		for (var i = 0; i < m_generators.Length; i++)
		{
			// Each generator's DebugUnlock adds to its count, fires its own events and saves, so
			// this saves once per generator.
			m_generators[i].DebugUnlock();
		}
	}
	
	#endregion
}
