/*
 * Holds references to an environment's foreground and background root transforms.
 */
using UnityEngine;

public class EnvironmentLayers : MonoBehaviour
{
    public Transform Foreground;
    public Transform Background;
}
