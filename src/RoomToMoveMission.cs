/*
 * Counts purchase events across every non-null generator in a 6 by 10 grid of GetGenerator
 * arguments until a target is reached. Init subscribes to each generator while the mission is
 * incomplete. OnPurchased adds at most one per event, and only when CurrentCount equals
 * NumPurchased, however many were bought. Reaching the target completes the mission and
 * unsubscribes from the whole grid.
 */
using System.Collections.Generic;

public class RoomToMoveMission : Mission {

	int m_toDo;
	int m_done;

	public RoomToMoveMission(MissionType.MissionCategory category, int reward, bool complete, int toDo, int done)
		: base(category, reward, complete)
    {
		m_toDo = toDo;
		m_done = done;
		
		Init();
    }
    public RoomToMoveMission(Dictionary<string, object> dict)
    : base(dict)
    {
        object val = null;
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
				// The second argument runs from 0 to 9. That is the position RedecoratingMission
				// fills with a room type, so this loop spans all of those values.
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
		// For example, CurrentCount 5 with NumPurchased 5 counts, while CurrentCount 6 with
		// NumPurchased 1 is ignored.
		if(info.CurrentCount != info.NumPurchased)
			return;

		++m_done;

		// The target is checked only after a counted event, so a restored count already at the
		// target waits for the next qualifying purchase.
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
		string unlockDescription = LocalizationManager.Instance.GetLocalizedText("Room_to_Move_Desc", "Unlock {0} Rooms");

		return string.Format(unlockDescription, m_toDo);
	}
	public override string GetTitle ()
	{
		return LocalizationManager.Instance.GetLocalizedText("Room_to_Move_Name", "Room to Move");
	}

	public override string GetProgress()
	{
		return string.Format("{0} / {1}", m_done, m_toDo);
	}
}
