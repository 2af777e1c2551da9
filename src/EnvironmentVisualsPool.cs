/*
 * Builds and holds six sets of environment visuals, one per environment, cloned from inspector
 * templates in Initialise. GetResource hands out a set by environment index, and ReturnResource
 * parents its objects back under the pool's Container. Sets are therefore reused rather than
 * recreated on each sector change.
 */
using UnityEngine;

public class EnvironmentVisualsPool : VisualsPool<EnvironmentVisualsPool>
{
    [Tooltip("One per environment")]
    public GameObject[] BackgroundTemplates = new GameObject[6];

    [Tooltip("One per environment")]
    public GameObject[] ForegroundTemplates = new GameObject[6];

    [Tooltip("One per environment")]
    public Sprite[] EnvironmentImages = new Sprite[6];

    [Tooltip("One per room")]
    public GameObject[] OverlayTemplates = new GameObject[10];

    /// <summary>
    /// Fixed at six slots; GetResource returns null for any index outside them.
    /// </summary>
    private EnvironmentVisual[] m_resources = new EnvironmentVisual[6];

    public void Initialise(int numForegrounds, int numOverlays)
    {
        for(int i = 0; i < m_resources.Length; i++)
        {
            EnvironmentVisual entry = new EnvironmentVisual();
            // A template array shorter than six leaves that environment's background or
            // foregrounds null.
            entry.Background = (i >= BackgroundTemplates.Length) ? null : InstantiateTemplate(BackgroundTemplates[i]);

            entry.Foregrounds = new GameObject[numForegrounds];
            // Every foreground slot clones the same per-environment template; e.g. Initialise(3,
            // 2) makes three foreground and two overlay objects for each of the six environments.
            for (int j = 0; j < entry.Foregrounds.Length; j++)
            {
                entry.Foregrounds[j] = (i >= ForegroundTemplates.Length) ? null : InstantiateTemplate(ForegroundTemplates[i]);
            }

            entry.Overlays = new GameObject[numOverlays];
            for(int j = 0; j < entry.Overlays.Length; j++)
            {
                // Overlay slot j uses room template j, whose EnvironmentOverlay component supplies
                // the variant for environment i, so OverlayTemplates needs at least numOverlays
                // entries.
                entry.Overlays[j] = GetOverlay(OverlayTemplates[j], i);
            }

            // EnvironmentImages needs an entry for each of the six environments.
            entry.Image = EnvironmentImages[i];
            m_resources[i] = entry;
        }
    }

    private GameObject GetOverlay(GameObject template, int environment)
    {
        EnvironmentOverlay overlays = template.GetComponent<EnvironmentOverlay>();
        return (environment >= overlays.Overlays.Length) ? null : InstantiateTemplate(overlays.Overlays[environment]);
    }

    public EnvironmentVisual GetResource(int environment)
    {
        return (0 <= environment && environment < m_resources.Length) ? m_resources[environment] : null;
    }

    public void ReturnResource(EnvironmentVisual visual)
    {
        if(visual != null)
        {
            visual.Background.Reparent(Container);
            for (int i = 0; i < visual.Foregrounds.Length; i++)
            {
                visual.Foregrounds[i].Reparent(Container);
            }

            for (int i = 0; i < visual.Overlays.Length; i++)
            {
                visual.Overlays[i].Reparent(Container);
            }
        }
    }

    public class EnvironmentVisual
    {
        public GameObject Background { get; set; }
        public GameObject[] Foregrounds { get; set; }
        public GameObject[] Overlays { get; set; }
        public Sprite Image { get; set; }
    }
}
