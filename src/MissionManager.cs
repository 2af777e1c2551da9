using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds the missions on offer. DoCTA asks the casino screen to highlight the missions button, and
/// MissionsChanged tells it to refresh that button.
/// </summary>
public class MissionManager : MonoBehaviour
{
    /// <summary>
    /// How many missions are on offer at once.
    /// </summary>
    private const int c_maxMissions = 3;

    /// <summary>
    /// Seconds between tries to fill a free place, since a type's CanHave may allow later.
    /// </summary>
    private const float c_offerInterval = 5f;

    private static MissionManager s_instance;

    /// <summary>
    /// A field rather than an event, since listeners test it against null before unsubscribing.
    /// </summary>
    public System.Action MissionsChanged;

    private List<MissionType> m_types;
    private List<Mission> m_missions = new List<Mission>();
    private float m_offerTimer;
    private bool m_doCTA;

    /// <summary>
    /// Lazy lookup: stays null while no MissionManager is in the scene.
    /// </summary>
    public static MissionManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<MissionManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Set when a mission completes, so the missions button shows a call-to-action.
    /// </summary>
    public bool DoCTA
    {
        get { return m_doCTA; }
        set
        {
            m_doCTA = value;
            if (MissionsChanged != null)
            {
                MissionsChanged();
            }
        }
    }

    /// <summary>
    /// The missions on offer, in the order they were offered.
    /// </summary>
    public List<Mission> Missions
    {
        get { return m_missions; }
    }

    private void Awake()
    {
        m_types = new List<MissionType>
        {
            new BleepBorpBoomType(this, MissionType.MissionCategory.BleepBorpBoom),
            new ChargeItUpType(this, MissionType.MissionCategory.ChargeItUp),
            new ClearThemOutType(this, MissionType.MissionCategory.ClearThemOut),
            new GoldenPestType(this, MissionType.MissionCategory.GoldenPest),
            new HighConversionType(this, MissionType.MissionCategory.HighConversion),
            new HumanitarianType(this, MissionType.MissionCategory.Humanitarian),
            new IncidentalType(this, MissionType.MissionCategory.Incidental),
            new MovingInType(this, MissionType.MissionCategory.MovingIn),
            new PerkedUpType(this, MissionType.MissionCategory.PerkedUp),
            new PestProblemType(this, MissionType.MissionCategory.PestProblem),
            new RedecoratingType(this, MissionType.MissionCategory.Redecorating),
            new RoomToMoveType(this, MissionType.MissionCategory.RoomToMove),
            new UpgradeToRarityType(this, MissionType.MissionCategory.UpgradeToRarity),
        };
    }

    /// <summary>
    /// Once the profile is loaded, tries every few seconds to fill the free places.
    /// </summary>
    private void Update()
    {
        ClickerGameController game = ClickerGameController.Instance;
        if (game == null || !game.GoodToGo || m_missions.Count >= c_maxMissions)
        {
            return;
        }

        m_offerTimer -= Time.deltaTime;
        if (m_offerTimer <= 0f)
        {
            m_offerTimer = c_offerInterval;
            OfferMissions();
        }
    }

    /// <summary>
    /// Tries the types in a random order, one mission per category. A mission a type returns is
    /// always kept, since it already follows its events, and saved with the profile.
    /// </summary>
    private void OfferMissions()
    {
        List<MissionType> types = new List<MissionType>(m_types);
        bool changed = false;
        while (m_missions.Count < c_maxMissions && types.Count > 0)
        {
            MissionType type = types.RemoveRandom();
            if (m_missions.Exists(m => m.Category == type.Category))
            {
                continue;
            }

            Mission mission = type.CanHave();
            if (mission != null)
            {
                m_missions.Add(mission);
                changed = true;
                Debug.Log("MissionManager: offered " + type.Category + ": " + mission.GetDescription());
            }
        }

        if (changed)
        {
            if (MissionsChanged != null)
            {
                MissionsChanged();
            }
            ClickerGameController.Instance.SaveData();
        }
    }

    /// <summary>
    /// The collect button: a completed mission pays its gold reward once and leaves the offer;
    /// any other call does nothing.
    /// </summary>
    public void CollectMission(Mission mission)
    {
        if (!mission.Complete || !m_missions.Remove(mission))
        {
            return;
        }

        mission.Collect();
        ClickerGameController.Instance.AddGold(mission.GoldReward);
        DoCTA = m_missions.Exists(m => m.Complete);
        ClickerGameController.Instance.SaveData();
        OfferMissions();
    }

    public Dictionary<string, object> ToDictionary()
    {
        List<object> missions = new List<object>();
        for (int i = 0; i < m_missions.Count; i++)
        {
            missions.Add(m_missions[i].ToDictionary());
        }

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("Missions", missions);
        return data;
    }

    /// <summary>
    /// Each saved mission is rebuilt by the loading constructor of the class its "Type" names.
    /// </summary>
    public void FromDictionary(Dictionary<string, object> data)
    {
        m_missions.Clear();

        object value;
        if (data.TryGetValue("Missions", out value) && value is List<object>)
        {
            foreach (object entry in (List<object>)value)
            {
                Dictionary<string, object> mission = entry as Dictionary<string, object>;
                object typeName;
                if (mission != null && mission.TryGetValue("Type", out typeName))
                {
                    Type type = Type.GetType(typeName.ToString());
                    if (type != null)
                    {
                        m_missions.Add((Mission)Activator.CreateInstance(type, mission));
                    }
                }
            }
        }

        DoCTA = m_missions.Exists(m => m.Complete);
    }
}
