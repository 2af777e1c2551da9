/*
 * Binds a room's visuals and UI to the currency generator for its sector and room index.
 * SetController subscribes to the generator's events and syncs purchase state, rarity and
 * animation, retrying through a coroutine until the manager has a generator; OnSectorIndexChanged
 * unsubscribes before rebinding. Generator events flow into RoomUI, the 3D and UI animators and
 * the room's own Action fields for outside listeners. Incidents can pause the 3D animator, and the
 * culler's visibility callback re-syncs the room when it comes back on screen.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RoomUI))]
public class Room : MonoBehaviour
{
    /// <summary>
    /// Receives the generator's current level each time rarities are refreshed.
    /// </summary>
    public Action<GeneratorLevel> RefreshRarity;
    
    /// <summary>
    /// Invoked with isUnlocked and the generator's IsPurchased.
    /// </summary>
    public Action<bool, bool> OnPurchaseStateChanged;

    public Action<GeneratorLevel, GeneratorLevel> OnRarityChangedAnimEvent;

    public Action OnDataResetEvent;

    public Transform Locator;

    public RoomUI RoomUI;
    
    public RoomIncident RoomIncident;

    public Animator AnimatorUI;

    public Transform EnvironmentOverlay;

    [SerializeField]
    private Sector m_sector;

    [SerializeField]
    private int m_roomIndex;

    public CurrencyGenerator Controller { get; private set; }

    public Sector Sector { get { return m_sector; } }

    public int RoomIndex { get { return m_roomIndex; } }

    public Animator Animator3D { get; private set; }
    
    public RoomProps Props { get; private set; }

    public Action<Room> OnControllerSet;

    public Action<Room> RoomDisabled;

    void Start()
    {
        // Found once under Locator and may be null; every use of Animator3D below checks for that.
        Animator3D = Locator.GetComponentInChildren<Animator>();
        Props = Locator.GetComponentInChildren<RoomProps>();
        var CullScript = this.GetComponent<RoomCullIfOffscreen>();
        if (CullScript != null)
        {
            CullScript.OnActiveStateChanged += OnActiveStateChanged;
        }

        // Listen for perks updating.
        OddballPerksManager perksManager = OddballManager.Instance.PerksManager;
        perksManager.OnPerkAdded += OnOddballPerksChanged;
        perksManager.OnPerkRemoved += OnOddballPerksChanged;

        this.RoomIncident.OnIncidentStarted += OnIncidentStarted;
        this.RoomIncident.OnIncidentEnded += OnIncidentEnded;
    }

    private void OnIncidentStarted()
    {
        SetAnimationEnabled(false);
    }

    private void OnIncidentEnded()
    {
        SetAnimationEnabled(true);
    }

    private void SetAnimationEnabled(bool enabled)
    {
        // The animator freezes only when disabling during an active incident whose resource stops
        // room animation; every other call, incident end included, restores normal speed.
        if (Animator3D != null && this.RoomIncident.Active && this.RoomIncident.Incident.Resource.StopsRoomAnimation && !enabled)
        {
            Animator3D.speed = 0;
        }
        else if (Animator3D != null)
        {
            Animator3D.speed = 1;
        }
    }

    void OnActiveStateChanged(bool active)
    {
        if (active)
        {
            // Reruns the OnEnable sync so animation, UI and rarities match the generator again
            // when the room comes back on screen.
            OnEnable();
        }
        else if (RoomDisabled != null)
        {
            RoomDisabled(this);
        }
    }

    void OnEnable()
    {
        // Does nothing until SetController has found a generator.
        if (Controller != null)
        {
            OnPurchased(Controller, false, false);
            RefreshRarities(false, false);
        }
    }

    public void Initialise(Sector sector, int roomIndex)
    {
        m_sector = sector;
        m_roomIndex = roomIndex;
    }

    public void OnSectorIndexChanged()
    {
        if (Controller != null)
        {
            // Detaching first stops the old generator's events from driving this room after it is
            // rebound to another sector's generator.
            Controller.OnDataChanged -= OnDataChanged;
            Controller.OnDataReset -= OnDataReset;
            Controller.OnLevelUp -= OnGameLevelChanged;
            Controller.OnPurchased -= OnPurchased;
            Controller.OnPurchaseableStateChanged -= OnPurchaseableStateChanged;
        }

        SetController();
    }

    public void OnSectorIndexChangedEventFired()
    {
        this.RoomIncident.OnSectorIndexChangedEventFired();
    }

    private void SetController()
    {
        // Null while the manager has no generator for this pair yet; the coroutine below then
        // retries.
        Controller = CurrencyGeneratorManager.Instance.GetGenerator(m_sector.SectorIndex, m_roomIndex);
        if (Controller != null)
        {
            Controller.OnDataChanged += OnDataChanged;
            Controller.OnDataReset += OnDataReset;
            Controller.OnLevelUp += OnGameLevelChanged;
            Controller.OnPurchased += OnPurchased;
            Controller.OnPurchaseableStateChanged += OnPurchaseableStateChanged;

            // Order: data and experience refresh, purchase sync, rarity listeners, rarity idle
            // animation, and OnControllerSet last, once all of these are done.
            RoomUI.RefreshData();
            RoomUI.RefreshExperience();
            OnPurchased(Controller, false, false);
            RefreshRarities(false, false);
            SetRarityAnimationState();

            if (OnControllerSet != null)
            {
                OnControllerSet(this);
            }
        }
        else
        {
            StartCoroutine(SetControllerWhenReady());
        }
    }

    private IEnumerator SetControllerWhenReady()
    {
        // WaitUntil re-checks the lookup once per frame; SetController then fetches the generator
        // again and subscribes.
        yield return new WaitUntil(() => (CurrencyGeneratorManager.Instance.GetGenerator(m_sector.SectorIndex, m_roomIndex) != null));
        SetController();
    }

    private void OnDataChanged(CurrencyGenerator generator)
    {
        RoomUI.RefreshData();
    }

    private void OnDataReset(CurrencyGenerator generator)
    {
        if (OnDataResetEvent != null)
        {
            OnDataResetEvent();
        }

        RoomUI.RefreshPurchaseableState();
    }

    private void OnOddballPerksChanged(OddballPerksManager manager, Oddball oddball)
    {
        if (Sector == null || Controller == null || oddball == null)
        {
            return;
        }

        // Refreshes only for oddballs whose environment matches this sector and whose room matches
        // the generator's ItemTopic.
        if (oddball.Data.Environment == Sector.SectorIndex && oddball.Data.Room == Controller.ItemTopic)
        {
            RoomUI.RefreshData();
        }
    }

    private void OnGameLevelChanged(CurrencyGenerator generator, int oldLevel, int newLevel)
    {
        RefreshRarities(false, false);
        // The pip upgrade trigger fires before RoomUI handles the level change and the rarity
        // upgrade trigger after it.
        AnimatorUI.SetTrigger("UpgradePip");
        RoomUI.OnGameLevelChanged(generator, oldLevel, newLevel);
        AnimatorUI.SetTrigger("UpgradeRarity");
    }

    private void RefreshRarities(bool isUnlocked, bool isPurchase)
    {
        if (Controller == null)
        {
            return;
        }

        if (RefreshRarity != null)
        {
            RefreshRarity(Controller.CurrentLevel);
        }
    }

    public void SetRarityAnimationState()
    {
        if(!AnimatorUI.isInitialized)
        {
            return;
        }

        // Needs Controller to be set; SetController calls this only after assigning it.
        ClickerConstants.Rarity roommRarity = Controller.CurrentLevel.Rarity;

        // Each branch clears the other two idle triggers so a pending one cannot fire after the
        // new one; rarities other than Gold and Platinum use NoIdle.
        if (roommRarity == ClickerConstants.Rarity.Gold)
        {
            AnimatorUI.ResetTrigger("NoIdle");
            AnimatorUI.ResetTrigger("PlatinumIdle");
            AnimatorUI.SetTrigger("GoldIdle");
        }
        else if(roommRarity == ClickerConstants.Rarity.Platinum)
        {
            AnimatorUI.ResetTrigger("NoIdle");
            AnimatorUI.ResetTrigger("GoldIdle");
            AnimatorUI.SetTrigger("PlatinumIdle");
        }
        else
        {
            AnimatorUI.ResetTrigger("GoldIdle");
            AnimatorUI.ResetTrigger("PlatinumIdle");
            AnimatorUI.SetTrigger("NoIdle");
        }
    }

    public void FireOnRarityChangedAnimEvent(GeneratorLevel previous, GeneratorLevel current)
    {
        if (OnRarityChangedAnimEvent != null)
        {
            OnRarityChangedAnimEvent(previous, current);
        }
    }

    private void OnPurchased(CurrencyGenerator generator, bool isUnlocked, bool isPurchase)
    {
        if (Animator3D != null)
        {
            // Unpurchased rooms play "inactive" on the 3D animator and purchased ones play
            // "active".
            string targetAnimation = !generator.IsPurchased ? "inactive" : "active";
            Animator3D.Play(targetAnimation);
        }

        if(RoomUI != null)
        {
            RoomUI.OnPurchased(isUnlocked, isPurchase);
        }

        if (OnPurchaseStateChanged != null)
        {
            OnPurchaseStateChanged(isUnlocked, generator.IsPurchased);
        }

        // Rarity listeners are refreshed only for purchased rooms.
        if (generator.IsPurchased)
        {
            RefreshRarities(isUnlocked, isPurchase);
        }
    }

    private void OnPurchased(CurrencyGenerator generator, CurrencyGenerator.PurchaseInfo purchaseInfo)
    {
        // Exactly one flag is true: an unlock passes (true, false) and any other purchase passes
        // (false, true); the purchase effects are shown afterwards.
        OnPurchased(generator, purchaseInfo.IsUnlocked, !purchaseInfo.IsUnlocked);
        RoomUI.ShowPurchaseEffects(purchaseInfo);
    }

    private void OnPurchaseableStateChanged(CurrencyGenerator generator)
    {
        RoomUI.RefreshPurchaseableState();
    }

    public void OnPurchaseButtonClicked()
    {
        if (Controller != null)
        {
            Controller.Purchase();
            // The generator's purchase sound plays at a fixed volume of 0.175 straight after the
            // purchase call.
            SoundManager.Instance.PlaySoundType(Controller.OnPurchasedSound, 0.175f);
        }
    }

    public void OnPurchaseMoreButtonClicked()
    {
        if (Controller != null)
        {
            Controller.PurchaseMore();
        }
    }
}
