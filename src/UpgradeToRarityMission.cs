/*
 * Counts purchases that move a generator into one rarity tier, across every non-null generator in
 * a 6 by 10 grid, until a target is reached. Init subscribes while the mission is incomplete.
 * Reaching the target completes the mission and unsubscribes from the grid. Rarity is saved as its
 * integer value and cast back on load. Titles and descriptions exist for Silver, Gold and
 * Platinum; any other rarity yields empty strings.
 */
using System.Collections.Generic;

public class UpgradeToRarityMission : Mission {

	ClickerConstants.Rarity m_rarity;
	int m_toDo;
	int m_done;

	public UpgradeToRarityMission(MissionType.MissionCategory category, int toDo, ClickerConstants.Rarity rarity, int done, int reward, bool complete)
		: base(category, reward, complete)
    {
		m_done = done;
		m_toDo = toDo;
		m_rarity = rarity;
		
		Init();
    }
    public UpgradeToRarityMission(Dictionary<string, object> dict)
    : base(dict)
    {
        object val = null;
        if (dict.TryGetValue("m_rarity", out val))
			m_rarity = (ClickerConstants.Rarity)System.Convert.ToInt32(val);
		
		if (dict.TryGetValue("m_toDo", out val))
			m_toDo = System.Convert.ToInt32(val);

		if (dict.TryGetValue("m_done", out val))
			m_done = System.Convert.ToInt32(val);

		Init();
	}

    public override Dictionary<string, object> ToDictionary()
    {
        var retVal = new Dictionary<string, object>();

        AddCommonDictionary(retVal);

		retVal.Add("m_rarity", (int)m_rarity);
		retVal.Add("m_toDo", m_toDo);
		retVal.Add("m_done", m_done);

		return retVal;
	}

	void Init()
	{
		if(!Complete)
		{
			CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;
			
			for (int i = 0; i < 6; ++i) 
			{
				for(int j = 0; j < 10; ++j)
				{
					CurrencyGenerator gen = manager.GetGenerator (i, j);
					if (gen != null) 
					{
						gen.OnPurchased += OnPurchased;
					}
				}

			}
		}
	}

	void OnPurchased (CurrencyGenerator currentGen, CurrencyGenerator.PurchaseInfo info)
	{
		// Counts only the purchase that enters the tier. For a Gold mission, previous Silver and
		// current Gold counts, while previous Gold and current Gold does not; a purchase that
		// crosses several levels still counts once.
		if(info.PreviousLevel.Rarity != m_rarity && info.CurrentLevel.Rarity == m_rarity)
		{
			++m_done;
		}
		else
		{
			return;
		}

		// Reached only after a counted event, so a restored count already at the target waits for
		// the next qualifying upgrade.
		if(m_done >= m_toDo)
		{
			SetCompleted();
			
			CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;

			for (int i = 0; i < 6; ++i) 
			{
				for(int j = 0; j < 10; ++j)
				{
					CurrencyGenerator gen = manager.GetGenerator (i, j);
					if (gen != null) 
					{
						gen.OnPurchased -= OnPurchased;
					}
				}			
			}
		}
	}

	public override string GetDescription ()
	{
		// Each tier uses its own localization key, and its fallback text holds {0} for the target
		// count.
		if(m_rarity == ClickerConstants.Rarity.Silver)
		{
			string silverDescription = LocalizationManager.Instance.GetLocalizedText("Silver_Lining_Desc", "Upgrade {0} Rooms to Silver");

			return string.Format(silverDescription, m_toDo);
		}
		else if(m_rarity == ClickerConstants.Rarity.Gold)
		{	
			string silverDescription = LocalizationManager.Instance.GetLocalizedText("Golden_Ladies_Desc", "Upgrade {0} Rooms to Gold");
			
			return string.Format(silverDescription, m_toDo);
		}
		else if(m_rarity == ClickerConstants.Rarity.Platinum)
		{	
			string silverDescription = LocalizationManager.Instance.GetLocalizedText("So_Shiny!_Desc", "Upgrade {0} Rooms to Platinum");
			
			return string.Format(silverDescription, m_toDo);
		}

		return string.Empty;
	}
	public override string GetTitle ()
	{
		if(m_rarity == ClickerConstants.Rarity.Silver)
		{
			return LocalizationManager.Instance.GetLocalizedText("Silver_Lining_Name", "Silver Lining");
		}
		else if(m_rarity == ClickerConstants.Rarity.Gold)
		{	
			return LocalizationManager.Instance.GetLocalizedText("Golden_Ladies_Name", "Golden Ladies");
		}
		else if(m_rarity == ClickerConstants.Rarity.Platinum)
		{	
			return LocalizationManager.Instance.GetLocalizedText("So_Shiny!_Name", "So Shiny!");
		}
		
		return string.Empty;
	}

	public override string GetProgress ()
	{
		return string.Format("{0} / {1}", m_done, m_toDo);
	}
}
