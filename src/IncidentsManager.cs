using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Creates, keeps and ends the room incidents, and chooses the music that plays while one is on
/// screen.
/// </summary>
public class IncidentsManager : SingletonInstance<IncidentsManager>
{
    private const string c_stepMessage = "Step 11 of 19: presents, drones, special enemies and room incidents: FairieManager, IncidentsManager";

    public System.Action<Incident> OnIncidentCreated;

    /// <summary>
    /// The ended incident, the kind of prize it gave and the prize amount as display text.
    /// </summary>
    public System.Action<Incident, ClickerConstants.Prize, string> OnIncidentEnded;

    public System.Action<Incident> OnIncidentStateChanged;

    private List<Incident> m_incidents = new List<Incident>();

    private IncidentResources m_resourceLibrary = new IncidentResources();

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

        throw new System.NotImplementedException(c_stepMessage);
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
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Called by an incident whose health reached zero: awards its prize and raises
    /// OnIncidentEnded.
    /// </summary>
    public void EndIncident(Incident incident)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// The incident prefabs, looked up by the resource name an Incident keeps.
    /// </summary>
    public class IncidentResources
    {
        public GameObject GetResource(string resourceName)
        {
            throw new System.NotImplementedException(c_stepMessage);
        }
    }
}
