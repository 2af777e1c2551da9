/*
 * Counts upgrade purchases made from the UI until a target number is reached, then marks the
 * mission complete. Both constructors, for a new mission or one restored from saved data, end in
 * Init. Init subscribes to UpgradesManager's OnUpgradePurchaseFromUI only while the mission is
 * incomplete. ToDictionary writes the same two counters that the dictionary constructor reads
 * back.
 */
using System.Collections.Generic;

public class PerkedUpMission : Mission {

	int m_toDo;
	int m_done;

	public PerkedUpMission(MissionType.MissionCategory category, int reward, bool complete, int toDo, int done)
		: base(category, reward, complete)
    {
		m_done = done;
		m_toDo = toDo;

		Init();
    }
    public PerkedUpMission(Dictionary<string, object> dict)
    : base(dict)
    {
        // A key missing from the saved data leaves that counter at 0.
        object val = null;
		if (dict.TryGetValue("m_toDo", out val))
			m_toDo = System.Convert.ToInt32(val);

		if (dict.TryGetValue("m_done", out val))
			m_done = System.Convert.ToInt32(val);

		Init();
	}

	void Init()
	{
		if(!Complete)
		{
			UpgradesManager.Instance.OnUpgradePurchaseFromUI += OnUpgradePurchaseFromUI;
		}
	}

	void OnUpgradePurchaseFromUI ()
	{
		++m_done;

		// Uses >= rather than ==, so a count restored at or past the target still completes on the
		// next purchase.
		if(m_done >= m_toDo)
		{
			SetCompleted();
			
			// Unsubscribes once complete, so later purchases stop changing m_done.
			UpgradesManager.Instance.OnUpgradePurchaseFromUI -= OnUpgradePurchaseFromUI;
		}
	}

    public override Dictionary<string, object> ToDictionary()
    {
        var retVal = new Dictionary<string, object>();

        AddCommonDictionary(retVal);

		retVal.Add("m_toDo", m_toDo);
		retVal.Add("m_done", m_done);

		return retVal;
	}

	public override string GetProgress()
	{
		return string.Format("{0} / {1}", m_done, m_toDo);
	}

	public override string GetDescription ()
	{
		string desc = LocalizationManager.Instance.GetLocalizedText("Perked_Up_Desc", "Buy {0} Room Perks");
		
		return string.Format(desc, m_toDo);
	}
	public override string GetTitle ()
	{
		return LocalizationManager.Instance.GetLocalizedText("Perked_Up_Name", "Perked Up");;
	}
}
