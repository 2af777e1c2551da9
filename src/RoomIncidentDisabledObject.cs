/*
 * Hides its object while the enclosing room's incident is active. After the first frame ends, it
 * finds the parent Room, adds itself to that room's incident, and shows or hides itself on each
 * controller change.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomIncidentDisabledObject : MonoBehaviour
{
    private Room Room { get; set; }
    private RoomIncident RoomIncident { get; set; }

	// Use this for initialization
	private void Awake ()
	{
	    StartCoroutine(FindParent());
	}

    private IEnumerator FindParent()
    {
        // Waiting for the end of the frame gives the parent Room a chance to set its RoomIncident
        // before it is read.
        yield return new WaitForEndOfFrame();

        Room = GetComponentInParent<Room>();
        if (Room != null)
        {
            Room.OnControllerSet += OnControllerSet;
            RoomIncident = Room.RoomIncident;
            if (RoomIncident != null)
            {
                RoomIncident.DisabledObjects.Add(gameObject);
            }
        }
    }

    void OnEnable()
    {
        // Until FindParent has run, RoomIncident is null, so an enable that early leaves the
        // object visible.
        if (RoomIncident != null)
        {
            if (RoomIncident.Active)
            {
                gameObject.SetActive(false);
            }
        }
    }

    void OnControllerSet(Room room)
    {
        if (RoomIncident != null && RoomIncident.Active)
        {
            gameObject.SetActive(false);
        }
        else
        {
            gameObject.SetActive(true);
        }
    }

}
