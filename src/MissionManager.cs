using UnityEngine;

/// <summary>
/// Holds the missions on offer. DoCTA asks the casino screen to highlight the missions button, and
/// MissionsChanged tells it to refresh that button.
/// </summary>
public class MissionManager : MonoBehaviour
{
    private static MissionManager s_instance;

    /// <summary>
    /// A field rather than an event, since listeners test it against null before unsubscribing.
    /// </summary>
    public System.Action MissionsChanged;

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
    public bool DoCTA { get; set; }
}
