using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room's view of the incident at its location: the characters and objects it affects, whether
/// one is running, and the events fired as it starts and ends.
/// </summary>
public class RoomIncident : MonoBehaviour
{
    private const string c_stepMessage = "Step 11 of 19: presents, drones, special enemies and room incidents: FairieManager, IncidentsManager";

    public System.Action OnIncidentStarted;
    public System.Action OnIncidentEnded;

    private List<RoomCharacterRigHolder> m_roomCharacters = new List<RoomCharacterRigHolder>();
    private List<GameObject> m_disabledObjects = new List<GameObject>();

    /// <summary>
    /// The room's character holders, which register themselves on Start.
    /// </summary>
    public List<RoomCharacterRigHolder> RoomCharacters
    {
        get { return m_roomCharacters; }
    }

    /// <summary>
    /// Objects hidden while an incident runs, which register themselves once their Room is found.
    /// </summary>
    public List<GameObject> DisabledObjects
    {
        get { return m_disabledObjects; }
    }

    /// <summary>
    /// The incident at this room's location, or null.
    /// </summary>
    public Incident Incident { get; private set; }

    /// <summary>
    /// True while the incident runs.
    /// </summary>
    public bool Active { get; private set; }

    /// <summary>
    /// Picks up the incident at the room's new location after its sector changes.
    /// </summary>
    /// <summary>
    /// Takes up the incident of the room at the sector's new index, if one is running there, and
    /// reports the room's incident starting or ending.
    /// </summary>
    public void OnSectorIndexChangedEventFired()
    {
        Room room = GetComponentInParent<Room>();
        Incident = SingletonInstance<IncidentsManager>.Instance.GetIncidentForLocation(room.Sector.SectorIndex, room.RoomIndex);

        bool active = Incident != null && Incident.CurrentState != Incident.State.Ended;
        if (active != Active)
        {
            Active = active;
            System.Action changed = active ? OnIncidentStarted : OnIncidentEnded;
            if (changed != null)
            {
                changed();
            }
        }
    }

    /// <summary>
    /// A tap on the incident's button.
    /// </summary>
    public void OnTap()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }
}
