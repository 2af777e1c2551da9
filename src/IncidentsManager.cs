using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates, keeps and ends the room incidents, and chooses the music that plays while one is on
/// screen.
/// </summary>
public class IncidentsManager : SingletonInstance<IncidentsManager>
{
    public System.Action<Incident> OnIncidentCreated;

    /// <summary>
    /// The ended incident, the kind of prize it gave and the prize amount as display text.
    /// </summary>
    public System.Action<Incident, ClickerConstants.Prize, string> OnIncidentEnded;

    public System.Action<Incident> OnIncidentStateChanged;

    private List<Incident> m_incidents = new List<Incident>();

    [SerializeField]
    private IncidentResources m_resourceLibrary = new IncidentResources();

    /// <summary>
    /// The kinds of incident, from the game data's Incidents table.
    /// </summary>
    private List<IncidentConfig> m_configs = new List<IncidentConfig>();

    /// <summary>
    /// Seconds of play between outbreaks, from the IncidentSettings table; 0 breaks none out.
    /// </summary>
    private float m_spawnSeconds;

    private float m_spawnTimer;

    /// <summary>
    /// A copy of the current incidents: the casino screen removes entries from it as it lights its
    /// buttons, which must not end the incidents themselves.
    /// </summary>
    public List<Incident> Incidents
    {
        get { return new List<Incident>(m_incidents); }
    }

    /// <summary>
    /// Finds an incident's resource object by its resource name.
    /// </summary>
    public IncidentResources ResourceLibrary
    {
        get { return m_resourceLibrary; }
    }

    /// <summary>
    /// The track PlayMainTheme plays while an incident is at the selected location.
    /// </summary>
    public MusicTrackType CurrentIncidentBGM { get; private set; } = MusicTrackType.None;

    /// <summary>
    /// The incident at the given environment and room, or null when there is none.
    /// </summary>
    public Incident GetIncidentForLocation(int environment, int room)
    {
        for (int i = 0; i < m_incidents.Count; i++)
        {
            Incident incident = m_incidents[i];
            if (incident.Environment == environment && incident.Room == room)
            {
                return incident;
            }
        }
        return null;
    }

    /// <summary>
    /// The incident setup at the given location (the casino's shop index), or null when no
    /// incident is there.
    /// </summary>
    public IncidentConfig GetIncidentForLocation(int location)
    {
        if (CheckIncidentForEnvironment(location) == 0)
        {
            return null;
        }

        for (int i = 0; i < m_incidents.Count; i++)
        {
            if (m_incidents[i].Environment == location && m_incidents[i].CurrentState != Incident.State.Ended)
            {
                return GetConfig(m_incidents[i].ResourceName);
            }
        }
        return null;
    }

    /// <summary>
    /// How many incidents not yet ended are in the given environment.
    /// </summary>
    public int CheckIncidentForEnvironment(int environment)
    {
        int count = 0;
        for (int i = 0; i < m_incidents.Count; i++)
        {
            if (m_incidents[i].Environment == environment && m_incidents[i].CurrentState != Incident.State.Ended)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Sets CurrentIncidentBGM for the incident at the given location.
    /// </summary>
    public void UpdateBGM(int location)
    {
        IncidentConfig config = GetIncidentForLocation(location);
        CurrentIncidentBGM = (config != null) ? config.Music : MusicTrackType.None;
    }

    /// <summary>
    /// Called by an incident whose health reached zero: awards its prize and raises
    /// OnIncidentEnded. The room earns again first, so a cash prize counts it.
    /// </summary>
    public void EndIncident(Incident incident)
    {
        m_incidents.Remove(incident);
        incident.CurrencyGenerator.IsActive = true;

        IncidentConfig config = GetConfig(incident.ResourceName);
        ClickerGameController game = ClickerGameController.Instance;
        double amount = config.Amount;
        switch (config.Prize)
        {
            case ClickerConstants.Prize.Cash:
                amount = game.EarningsInTimePeriod(config.Amount);
                game.AddCash(amount, true);
                break;
            case ClickerConstants.Prize.Shares:
                InvestorManager.Instance.AddSharesBonus(amount);
                break;
            case ClickerConstants.Prize.Gold:
                game.AddGold(amount);
                break;
        }
        game.SaveableActions++;

        if (OnIncidentEnded != null)
        {
            OnIncidentEnded(incident, config.Prize, ClickerHelpers.PrettyPrintDouble(amount));
        }
        if (OnIncidentStateChanged != null)
        {
            OnIncidentStateChanged(incident);
        }
        RefreshRoom(incident);
    }

    /// <summary>
    /// Reads the kinds of incident (ResourceName, Health, Music, Prize, Amount rows) and the
    /// IncidentSettings table (Key, Value rows).
    /// </summary>
    public void LoadData(List<object> incidents, List<object> settings)
    {
        if (incidents != null)
        {
            for (int i = 0; i < incidents.Count; i++)
            {
                m_configs.Add(new IncidentConfig(incidents[i] as Dictionary<string, object>));
            }
        }

        if (settings != null)
        {
            for (int i = 0; i < settings.Count; i++)
            {
                Dictionary<string, object> data = settings[i] as Dictionary<string, object>;
                if (data["Key"].ToString() == "SpawnSeconds")
                {
                    m_spawnSeconds = Convert.ToSingle(data["Value"]);
                }
            }
        }
    }

    public Dictionary<string, object> ToDictionary()
    {
        List<object> incidents = new List<object>();
        for (int i = 0; i < m_incidents.Count; i++)
        {
            incidents.Add(m_incidents[i].ToDictionary());
        }

        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("Incidents", incidents);
        return data;
    }

    /// <summary>
    /// Restores the saved incidents whose kind and room are still there, then lets the rooms with
    /// none earn again.
    /// </summary>
    public void FromDictionary(Dictionary<string, object> data)
    {
        object value;
        if (data.TryGetValue("Incidents", out value))
        {
            List<object> incidents = value as List<object>;
            for (int i = 0; i < incidents.Count; i++)
            {
                Incident incident = Incident.FromDictionary(incidents[i] as Dictionary<string, object>);
                if (incident != null && GetConfig(incident.ResourceName) != null && GetIncidentForLocation(incident.Environment, incident.Room) == null)
                {
                    AddIncident(incident);
                }
            }
        }

        CurrencyGeneratorManager.Instance.OnIncidentsLoaded();
    }

    /// <summary>
    /// Once the game is playing, breaks out an incident on its timer.
    /// </summary>
    private void Update()
    {
        ClickerGameController game = ClickerGameController.Instance;
        if (m_spawnSeconds <= 0 || m_configs.Count == 0 || game == null || !game.GoodToGo)
        {
            return;
        }

        m_spawnTimer += Time.deltaTime;
        if (m_spawnTimer >= m_spawnSeconds)
        {
            m_spawnTimer = 0;
            CreateIncident();
        }
    }

    /// <summary>
    /// An incident of a random kind in a random earning room of a bought environment that has none
    /// running; nothing when there is no such room.
    /// </summary>
    private void CreateIncident()
    {
        // Environment and room index of each candidate.
        List<KeyValuePair<int, int>> rooms = new List<KeyValuePair<int, int>>();
        CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;
        for (int i = 0; manager.GetGeneratorList(i) != null; i++)
        {
            CurrencyGeneratorList list = manager.GetGeneratorList(i);
            if (list.IsPurchased && CheckIncidentForEnvironment(i) == 0)
            {
                for (int j = 0; j < list.NumGenerators; j++)
                {
                    CurrencyGenerator generator = list.GetGenerator(j);
                    if (generator.IsPurchased && generator.IsActive)
                    {
                        rooms.Add(new KeyValuePair<int, int>(i, j));
                    }
                }
            }
        }

        if (rooms.Count == 0)
        {
            return;
        }

        KeyValuePair<int, int> room = rooms[UnityEngine.Random.Range(0, rooms.Count)];
        IncidentConfig config = m_configs[UnityEngine.Random.Range(0, m_configs.Count)];
        AddIncident(new Incident(room.Key, room.Value, config.ResourceName, config.Health));
        Debug.Log("Incident " + config.ResourceName + " broke out in room " + room.Value + " of environment " + room.Key);
    }

    /// <summary>
    /// Starts the incident, stops its room earning and shows it.
    /// </summary>
    private void AddIncident(Incident incident)
    {
        m_incidents.Add(incident);
        incident.StartIncident();
        incident.CurrencyGenerator.IsActive = false;

        if (OnIncidentCreated != null)
        {
            OnIncidentCreated(incident);
        }
        if (OnIncidentStateChanged != null)
        {
            OnIncidentStateChanged(incident);
        }
        RefreshRoom(incident);
    }

    /// <summary>
    /// Lets the room showing the incident's location pick up its change.
    /// </summary>
    private void RefreshRoom(Incident incident)
    {
        Sector sector = SingletonInstance<Sector>.Instance;
        if (sector.SectorIndex == incident.Environment)
        {
            sector.Builder.Rooms[incident.Room].OnSectorIndexChangedEventFired();
        }
    }

    private IncidentConfig GetConfig(string resourceName)
    {
        for (int i = 0; i < m_configs.Count; i++)
        {
            if (m_configs[i].ResourceName == resourceName)
            {
                return m_configs[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The incident prefabs, looked up by the resource name an Incident keeps.
    /// </summary>
    [Serializable]
    public class IncidentResources
    {
        public List<GameObject> Objects = new List<GameObject>();

        public GameObject GetResource(string resourceName)
        {
            for (int i = 0; i < Objects.Count; i++)
            {
                if (Objects[i].name == resourceName)
                {
                    return Objects[i];
                }
            }
            return null;
        }
    }
}
