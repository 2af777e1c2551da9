/*
 * Holds which sector is shown and refreshes the sector's UI, rooms, presents, trophies and
 * achievements once two conditions are met: Initialise has accepted a valid index and
 * OnProfileLoaded has run, in either order. Incident events from IncidentsManager turn this
 * sector's flashing border on and off. The generator list is looked up from
 * CurrencyGeneratorManager by SectorIndex on each access.
 */
using UnityEngine;

/// <summary>
/// The sector class represents the container for all relevant data and building methods for a specific world i.e. chunk of items.
/// </summary>
[RequireComponent(typeof(SectorUI))]
public class Sector : SingletonInstance<Sector>
{
    /// <summary>
    /// Gets or sets the index of the sector.
    /// </summary>
    /// <value>The index of the sector.</value>
    public int SectorIndex { get; private set; }

    public SectorBuilder Builder;

    public SectorUI SectorUI;

    public Transform[] PresentLocators;
    public Transform SpecialPresentLocator;

    public DogIAPController DogIAPController;

    public Transform PresentParticlesContainer;

    public Transform IviLocator;

    public CurrencyGeneratorList CurrencyGeneratorList
    {
        get
        {
            // Looked up on every read, so it follows SectorIndex as soon as Initialise changes it.
            return CurrencyGeneratorManager.Instance.GetGeneratorList(SectorIndex);
        }
    }

    public SproingyScrollRect ScrollRect;
    public StaticLinearLayout Layout;

    public RarityTrophyController trophyController;
    public System.Action<int> OnSectorIndexChangedEvent;

    private string UPGRADESILVERID = "ACHIEVEMENT_ID_UPGRADE_SILVER";
    private string UPGRADEGOLDID = "ACHIEVEMENT_ID_UPGRADE_GOLD";
    /// <summary>
    /// The green ID is the one reported for the platinum count in FireOnSectorChanged.
    /// </summary>
    private string UPGRADEGREENID = "ACHIEVEMENT_ID_UPGRADE_GREEN";

    #region internal cached data

    /// <summary>
    /// Whether or not we've initialised the general sector index
    /// </summary>
    private bool m_sectorInitialised = false;

    /// <summary>
    /// Whether or not the profile has actually been loaded yet
    /// </summary>
    private bool m_profileLoaded = false;

    #endregion

    #region monobehaviour

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        IncidentsManager.Instance.OnIncidentCreated += OnIncidentCreated;
        IncidentsManager.Instance.OnIncidentEnded += OnIncidentEnded;
    }

    void OnDestroy()
    {
        // The null check lets destruction proceed when the manager is already gone, such as during
        // shutdown.
        if (IncidentsManager.Instance != null)
        {
            IncidentsManager.Instance.OnIncidentCreated -= OnIncidentCreated;
            IncidentsManager.Instance.OnIncidentEnded -= OnIncidentEnded;
        }
    }

    #endregion

    /// <summary>
    /// Layout runs only until the first valid index is accepted. An index outside 0 to 5 is ignored
    /// and fires nothing, so Initialise(6) leaves SectorIndex unchanged.
    /// </summary>
    public void Initialise(int sectorIndex)
    {
        // Calculate sizes
        if (!m_sectorInitialised && Layout != null)
        {
            Layout.Layout(true);
        }

        // Now fix the actual sector index
        if (sectorIndex >= 0 && sectorIndex < 6)
        {
            SectorIndex = sectorIndex;
            m_sectorInitialised = true;
            FireOnSectorChanged();
        }
    }

    public void OnIncidentCreated(Incident incident)
    {
        if (incident.Environment == SectorIndex)
        {
            SectorUI.ToggleFlashBorder(true);
        }
    }

    public void OnIncidentEnded(Incident incident, ClickerConstants.Prize prize, string amount)
    {
        // The border is cleared only when the check for this sector returns zero, so ending one of
        // several incidents leaves it flashing.
        if (IncidentsManager.Instance.CheckIncidentForEnvironment(SectorIndex) == 0)
        {
            SectorUI.ToggleFlashBorder(false);
        }
    }

    /// <summary>
    /// Either this or a valid Initialise may come first, and whichever runs second triggers the
    /// refresh.
    /// </summary>
    public void OnProfileLoaded()
    {
        m_profileLoaded = true;
        FireOnSectorChanged();
    }

    private void FireOnSectorChanged()
    {
        // Both flags must be set, so calls made before loading and initialisation finish do
        // nothing.
        if (m_profileLoaded && m_sectorInitialised)
        {
            SectorUI.OnSectorIndexChanged();
            for (int i = 0; i < Builder.Rooms.Count; ++i)
            {
                Builder.Rooms[i].OnSectorIndexChanged();
            }

            // present availability
            for (int i = 0; i < PresentLocators.Length; ++i)
            {
                // Only the locator whose position equals SectorIndex is shown. For example,
                // SectorIndex 2 enables only PresentLocators[2].
                bool t_state = (i == SectorIndex);
                if (PresentLocators[i].gameObject.activeSelf != t_state)
                {
                    PresentLocators[i].gameObject.SetActive(t_state);
                }
            }

            bool evilFairyState = (FairieManager.Instance.SpecialEnemySector == SectorIndex);
            SpecialPresentLocator.gameObject.SetActive(evilFairyState);

            // Achievements check
            int silverCount = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Silver, SectorIndex, true);
            int goldCount = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Gold, SectorIndex, true);
            int platinumCount = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Platinum, SectorIndex, true);

            // Each threshold is checked on every refresh, so an achievement is reported again each
            // time the count is still ten or more.
            if (silverCount >= 10)
            {
                ClickerGameController.Instance.ReportAchievement(UPGRADESILVERID, 100.0f);
            }

            if (goldCount >= 10)
            {
                ClickerGameController.Instance.ReportAchievement(UPGRADEGOLDID, 100.0f);
            }

            if (platinumCount >= 10)
            {
                ClickerGameController.Instance.ReportAchievement(UPGRADEGREENID, 100.0f);
            }

            trophyController.SetupTrophies(SectorIndex, silverCount, goldCount, platinumCount);

            // Some objects are only visible in sector 0.
            IviLocator.gameObject.SetActive(SectorIndex == 0);

            // Remove any left over presents
            for (int i = 0; i < PresentParticlesContainer.childCount; ++i)
            {
                // Destroy is deferred until the end of the frame, so childCount stays fixed during
                // this loop and every child is removed.
                Destroy(PresentParticlesContainer.GetChild(i).gameObject);
            }

            if (OnSectorIndexChangedEvent != null)
            {
                OnSectorIndexChangedEvent(SectorIndex);
            }

            // Now most elements have been proped, rarity this sector
            for (int i = 0; i < Builder.Rooms.Count; ++i)
            {
                // This second pass over the rooms runs after the OnSectorIndexChangedEvent
                // listeners, so the rooms see whatever those listeners changed.
                Builder.Rooms[i].OnSectorIndexChangedEventFired();
            }

            this.DogIAPController.RefreshVisibility();
        }
    }
}
