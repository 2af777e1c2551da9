/*
 * Sets the local scale to a given factor multiplied per axis by DefaultScale, so a factor of (2,
 * 1, 1) gives (9.5, 3.04, 1).
 */
using UnityEngine;

public class RoomIncidentCharacterEffect : MonoBehaviour
{
    public Vector3 DefaultScale = new Vector3(4.75f, 3.04f, 1f);

    public void Scale(Vector3 scale)
    {
        scale.x = scale.x * DefaultScale.x;
        scale.y = scale.y * DefaultScale.y;
        scale.z = scale.z * DefaultScale.z;

        transform.localScale = scale;
    }
}
