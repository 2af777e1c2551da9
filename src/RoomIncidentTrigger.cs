/*
 * Forwards a button press to the nearest RoomIncident on this object or its parents, if one
 * exists.
 */
using UnityEngine;

public class RoomIncidentTrigger : MonoBehaviour
{
    public void OnButtonPressed()
    {
        RoomIncident incident = GetComponentInParent<RoomIncident>();
        if (incident != null)
        {
            incident.OnTap();
        }
    }
}
