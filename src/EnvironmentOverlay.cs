/*
 * Lists overlay variants for one room, indexed by environment number.
 */
using UnityEngine;

public class EnvironmentOverlay : MonoBehaviour
{
    public GameObject[] Overlays;
}
