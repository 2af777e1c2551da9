/*
 * Swaps the environment visuals whenever the root sector's index changes. Start sizes the shared
 * pool to the number of foreground and overlay locators. Each change returns the previous visual
 * to the pool, fetches the visual for the new index and reparents its pieces onto the matching
 * locators.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentSelector : MonoBehaviour
{
    public Sector RootNode;

    /// <summary>
    /// Where background scenes will be instantiated.
    /// </summary>
    public Transform BackgroundLocator;

    /// <summary>
    /// Where foreground scenes will be instantiated.
    /// </summary>
    public Transform[] ForegroundLocators;

    /// <summary>
    /// Overlay locators
    /// </summary>
    public Transform[] OverlayLocators;

    /// <summary>
    /// An image to reflect which environment we're in.
    /// </summary>
    public Image EnvironmentImage;

    private EnvironmentVisualsPool.EnvironmentVisual CurrentVisual { get; set; }

    private void Awake()
    {
        RootNode.OnSectorIndexChangedEvent += OnSectorIndexChanged;
    }

    private void Start()
    {
        VisualsPool<EnvironmentVisualsPool>.Instance.Initialise(ForegroundLocators.Length, OverlayLocators.Length);
    }

    private void OnSectorIndexChanged(int currentIndex)
    {
        EnvironmentVisualsPool pool = VisualsPool<EnvironmentVisualsPool>.Instance;

        if (CurrentVisual != null)
        {
            pool.ReturnResource(CurrentVisual);
        }

        // An index outside the pool's range, or any index before Initialise has run, yields null,
        // so nothing is parented and the image stays unchanged after the old visual has been
        // returned.
        CurrentVisual = pool.GetResource(currentIndex);

        if (CurrentVisual != null)
        {
            CurrentVisual.Background.Reparent(BackgroundLocator);

            // Foreground i and overlay i go to locator i, which works because the pool built these
            // arrays with the locators' lengths.
            for (int i = 0; i < CurrentVisual.Foregrounds.Length; i++)
            {
                CurrentVisual.Foregrounds[i].Reparent(ForegroundLocators[i]);
            }

            for (int i = 0; i < CurrentVisual.Overlays.Length; i++)
            {
                CurrentVisual.Overlays[i].Reparent(OverlayLocators[i]);
            }

            EnvironmentImage.sprite = CurrentVisual.Image;
        }
    }
}
