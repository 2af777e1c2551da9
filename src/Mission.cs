/*
 * Base class for missions that carry a category, a gold reward and complete, collected and new
 * flags, and that round-trip through a string-keyed dictionary. Subclasses supply the text and
 * ToDictionary, calling AddCommonDictionary to write the shared keys. The dictionary constructor
 * reads those keys back, leaving any absent key at its default. Completion goes through
 * SetCompleted, which also raises the mission manager's DoCTA flag. Collect does nothing until the
 * mission is complete and not yet collected.
 */
using System;
using System.Collections.Generic; 

public abstract class Mission
{   
    protected MissionType.MissionCategory m_category;
    
    public abstract string GetDescription();
    public abstract string GetTitle();
    public abstract string GetProgress();
    public abstract Dictionary<string, object> ToDictionary();

    public Mission(MissionType.MissionCategory category, int reward, bool complete)
    {
        m_category = category;
        Complete = complete;
        GoldReward = reward;
        NewMission = true;
    }

    /// <summary>
    /// Uses Convert rather than casts, so boxed long, double or string values from a deserializer
    /// still load. Collected is neither written nor read here, so a restored mission starts
    /// uncollected.
    /// </summary>
    public Mission(Dictionary<string, object> dict)
    {
        object thirdPartyVal = null;
        if (dict.TryGetValue ("Category", out thirdPartyVal))
        {
            int intValue = Convert.ToInt32(thirdPartyVal);
            Category = (MissionType.MissionCategory)intValue;
        }

        if (dict.TryGetValue ("Complete", out thirdPartyVal))
        {
            Complete = Convert.ToBoolean(thirdPartyVal);
        }

        if (dict.TryGetValue ("GoldReward", out thirdPartyVal))
        {
            GoldReward = Convert.ToInt32(thirdPartyVal);
        }

        if (dict.TryGetValue ("NewMission", out thirdPartyVal))
        {
            NewMission = Convert.ToBoolean(thirdPartyVal);
        }
    }

    public MissionType.MissionCategory Category
	{
		get { return m_category; }
		private set { m_category = value; }
	}
	
    private bool _complete = false;
	public bool Complete
	{
		get { return _complete; }
        private set  { _complete = value; }
	}

    protected void SetCompleted()
    {
        Complete = true;
        MissionManager.Instance.DoCTA = true;
    }
	
    private bool _collected = false;
	public bool Collected
	{
		get { return _collected; }
        protected set {_collected = value;}
	}

    private bool _newMission = false;
    public bool NewMission
    {
        get { return _newMission; }
        set { _newMission = value; }
    }

	public void Collect()
	{
		if (!Collected && Complete)
		{
			Collected = true;
		}
	}
	
    public int GoldReward
    {
        get;
        protected set;
    }

    protected void AddCommonDictionary(Dictionary<string, object> dict)
    {
        dict.Add("Category", (int)Category);
        dict.Add("Complete", Complete);
        dict.Add("GoldReward", GoldReward);
        dict.Add("Type", this.GetType().Name);
        dict.Add("NewMission", NewMission);
    }
}
