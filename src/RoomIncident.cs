using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A room's view of the incident at its location: the characters and objects it affects, whether
/// one is running, and the events fired as it starts and ends.
/// </summary>
public class RoomIncident : MonoBehaviour
{
    /// <summary>
    /// Seconds an ended incident's view stays, so its prize shows.
    /// </summary>
    private const float c_prizeSeconds = 2f;

    public System.Action OnIncidentStarted;
    public System.Action OnIncidentEnded;

    private List<RoomCharacterRigHolder> m_roomCharacters = new List<RoomCharacterRigHolder>();
    private List<GameObject> m_disabledObjects = new List<GameObject>();

    /// <summary>
    /// The copy of the incident's resource object shown in the room while it runs: its health, the
    /// button that taps it down and its prize.
    /// </summary>
    private GameObject m_view;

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
    /// Takes up the incident of the room at the sector's new index, if one is running there, shows
    /// it in place of the room's disabled objects and purchased view, and reports the room's incident
    /// starting or ending.
    /// </summary>
    public void OnSectorIndexChangedEventFired()
    {
        Room room = GetComponent<Room>();
        Incident incident = SingletonInstance<IncidentsManager>.Instance.GetIncidentForLocation(room.Sector.SectorIndex, room.RoomIndex);
        if (incident != Incident && m_view != null)
        {
            Destroy(m_view, Incident.CurrentState == Incident.State.Ended ? c_prizeSeconds : 0f);
            m_view = null;
        }
        Incident = incident;

        bool active = Incident != null && Incident.CurrentState != Incident.State.Ended;
        if (active && m_view == null)
        {
            m_view = Instantiate(Incident.ResourceObject, transform);
            RoomIncidentPrize prize = m_view.GetComponentInChildren<RoomIncidentPrize>(true);
            if (prize != null)
            {
                prize.Incident = Incident;
            }
            RoomIncidentUI ui = m_view.GetComponentInChildren<RoomIncidentUI>(true);
            if (ui != null)
            {
                ui.Refresh(Incident.CurrencyGenerator);
                ui.RefreshHealth(Incident);
            }
        }

        if (active != Active)
        {
            Active = active;
            room.RoomUI.OnPurchased(false, false);
            for (int i = 0; i < m_disabledObjects.Count; i++)
            {
                m_disabledObjects[i].SetActive(!active);
            }

            System.Action changed = active ? OnIncidentStarted : OnIncidentEnded;
            if (changed != null)
            {
                changed();
            }
        }
    }

    /// <summary>
    /// A tap on the incident's button: one health off, shown at once.
    /// </summary>
    public void OnTap()
    {
        if (Active)
        {
            // Kept before the tap, since the last one ends the incident and lets go of the view.
            Incident incident = Incident;
            RoomIncidentUI ui = m_view.GetComponentInChildren<RoomIncidentUI>(true);
            incident.OnIncidentTapped();
            if (ui != null)
            {
                ui.RefreshHealth(incident);
            }
        }
    }
}
