/*
 * Counts generators bought in one room type until a target is reached. Init runs from both
 * constructors and, while the mission is incomplete, subscribes OnPurchased on generator slots 0
 * to 5 of m_roomType. Each event adds NumPurchased, so a multi-buy counts in full. Reaching the
 * target completes the mission and unsubscribes from the same six slots. Title and description use
 * localization keys built from the room type plus one, with the key itself as the fallback text.
 */
using System.Collections.Generic;

public class RedecoratingMission : Mission {

	int m_toGet;
	int m_got;
	int m_roomType;

	public RedecoratingMission(MissionType.MissionCategory category, int toGet, int got, int reward, int roomType, bool complete)
    : base(category, reward, complete)
    {
        m_toGet = toGet;
        m_got = got;
        m_roomType = roomType;
		Init();
    }
    public RedecoratingMission(Dictionary<string, object> dict)
    : base(dict)
    {
        object val = null;
        if (dict.TryGetValue("m_toGet", out val))
            m_toGet = System.Convert.ToInt32(val);

        if (dict.TryGetValue("m_got", out val))
            m_got = System.Convert.ToInt32(val);

        if (dict.TryGetValue("m_roomType", out val))
			m_roomType = System.Convert.ToInt32(val);

		Init();
	}

    public override Dictionary<string, object> ToDictionary()
    {
        var retVal = new Dictionary<string, object>();

        AddCommonDictionary(retVal);

        retVal.Add("m_toGet", m_toGet);
        retVal.Add("m_got", m_got);
		retVal.Add("m_roomType", m_roomType);

		return retVal;
	}

	public override string GetProgress()
	{
		return string.Format("{0} / {1}", m_got, m_toGet);
	}

	void Init()
    {
        if(!Complete)
        {
			CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;

			// Slots where GetGenerator returns null are skipped; the unsubscribe loop in
			// OnPurchased walks the same slots.
			for (int i = 0; i < 6; ++i) {
				CurrencyGenerator gen = manager.GetGenerator (i, m_roomType);
				if (gen != null) {
					gen.OnPurchased += OnPurchased;
				}
			}
        }
    }

	void OnPurchased (CurrencyGenerator currentGen, CurrencyGenerator.PurchaseInfo info)
	{
		// For example, with m_toGet 25 and m_got 20, buying 10 at once gives 30 and completes the
		// mission.
		m_got += info.NumPurchased;

		if (m_got >= m_toGet)
		{
			SetCompleted ();
			
			CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;
			
			for (int i = 0; i < 6; ++i) {
				CurrencyGenerator gen = manager.GetGenerator (i, m_roomType);
				if (gen != null) {
					gen.OnPurchased -= OnPurchased;
				}
			}
		}
	}

	public override string GetDescription ()
	{
		// Room type 0 gives the key "Redecorating_1_Desc". If no translation exists, the key
		// itself is returned, and Format leaves it unchanged because it holds no {0}.
		string format = string.Format("Redecorating_{0}_Desc", m_roomType+1);

		string description = LocalizationManager.Instance.GetLocalizedText(format, format);

		return string.Format(description, m_toGet);
	}

	public override string GetTitle ()
	{
		string format = string.Format("Redecorating_{0}_Name", m_roomType+1);
		return LocalizationManager.Instance.GetLocalizedText(format, format);
	}
}
