using System;
using System.Collections;
using System.Collections.Generic;
using Facebook.Unity;
using GooglePlayGames;
using MelriLor.Core;
using MelriLor.Core.Storage;
using UnityEngine;

/// <summary>
/// Root of the game scene: keeps the player's cash, gold and lifetime counters, the buy multiplier
/// and the screen state, and owns saving and loading the profile. Cash added with lerp reaches
/// CurrentCashTotal gradually, as ClickerUIController moves it toward CurrentCashLerpTotal.
/// </summary>
public class ClickerGameController : MonoBehaviour
{
    /// <summary>
    /// Screen the player is in; the music follows it, and GameStateTrigger returns to Main.
    /// </summary>
    public enum GameState
    {
        None,
        Main,
        Wheel,
        Doomsday,
    }

    /// <summary>
    /// Whether the view is on the rooms of Earth or on the space base.
    /// </summary>
    public enum GameMainState
    {
        Earth,
        SpaceBase,
    }

    //Statics

    private static ClickerGameController s_instance;

    /// <summary>
    /// Storage key of the saved profile: one JSON object of the counters below and of each
    /// manager's data under its own key.
    /// </summary>
    private const string c_profileKey = "Profile";

    // The game_data tables handed to the loaders.
    private const string c_roomsTable = "Rooms";
    private const string c_sectorsTable = "Sectors";
    private const string c_roomLevelsTable = "RoomLevels";
    private const string c_environmentMultipliersTable = "EnvironmentMultipliers";
    private const string c_upgradesTable = "Upgrades";
    private const string c_investorsTable = "Investors";
    private const string c_piggybankTable = "Piggybank";
    private const string c_friendCapsulesTable = "FriendCapsules";
    private const string c_tutorialsTable = "Tutorials";
    private const string c_presentSettingsTable = "PresentSettings";
    private const string c_incidentsTable = "Incidents";
    private const string c_incidentSettingsTable = "IncidentSettings";
    private const string c_oddballsTable = "Oddballs";
    private const string c_shopTable = "Shop";

    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached; stays null while no controller is in the
    /// scene, and the search repeats on each access until one is found.
    /// </summary>
    public static ClickerGameController Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<ClickerGameController>();
            }

            return s_instance;
        }
    }

    public static event Action ApplicationActiveEvent;
    public static event Action ApplicationRunningEvent;
    public static event Action RefreshGameStateFromServerEvent;

    /// <summary>
    /// Raised with the new total whenever the gold total changes.
    /// </summary>
    public static event Action<double> GoldChangedEvent;

    /// <summary>
    /// Invoked by CurrencyGeneratorList with the index of a sector once it has been bought.
    /// </summary>
    public static Action<int> SectorPurchased;

    //Scene

    public ClickerUIController _clickerUIController;
    public CasinoUISelector arrowSelector;

    //Events

    /// <summary>
    /// Raised with the buy quantity when it changes, and on ForceBuyMulitplierUpdate.
    /// </summary>
    public event Action<int> onChangePurchaseMultiplier;

    private int m_purchaseMultiplier = 1;
    private double m_currentGoldTotal;
    private bool m_resolvingCloudConflict;

    //State

    public GameState State { get; set; } = GameState.Main;
    public GameMainState MainState { get; set; } = GameMainState.Earth;

    /// <summary>
    /// True once the profile and game data are loaded and the game can be played.
    /// </summary>
    public bool GoodToGo { get; private set; }
    public bool Quitting { get; set; }

    //Currency

    /// <summary>
    /// The cash the player holds; purchases are checked against and taken from it.
    /// </summary>
    public double CurrentCashTotal { get; set; }

    /// <summary>
    /// The total CurrentCashTotal is moving toward; it equals CurrentCashTotal once no lerped cash
    /// is pending.
    /// </summary>
    public double CurrentCashLerpTotal { get; set; }

    /// <summary>
    /// Cash earned since the last reset.
    /// </summary>
    public double CurrentSessionCashTotal { get; private set; }

    public double CurrentGoldTotal
    {
        get
        {
            return m_currentGoldTotal;
        }
        private set
        {
            m_currentGoldTotal = value;
            if (GoldChangedEvent != null)
            {
                GoldChangedEvent(m_currentGoldTotal);
            }
        }
    }

    //Lifetime

    public double LifeTimeEarnings { get; private set; }
    public int LifeTimeResets { get; private set; }
    public int LifeTimeUpgrades { get; set; }
    public int LifeTimeGoldPurchaseCount { get; set; }

    public int MaxUnlockedRoomsPrevious { get; private set; }
    public int MaxSilverRoomsPrevious { get; private set; }
    public int MaxGoldRoomsPrevious { get; private set; }
    public int MaxPlatinumRoomsPrevious { get; private set; }

    //Purchases

    public bool HasBoughtGold { get; set; }
    public bool HasBought4xWheel { get; set; }
    public bool EverGotMutantPerk { get; set; }

    /// <summary>
    /// How many units a purchase buys at once (1, 10 or 50, set by BuyMultiplierButton).
    /// </summary>
    public int PurchaseMulitplier
    {
        get
        {
            return m_purchaseMultiplier;
        }
        set
        {
            if (m_purchaseMultiplier != value)
            {
                m_purchaseMultiplier = value;
                ForceBuyMulitplierUpdate();
            }
        }
    }

    //Profile

    public string ProfileGUID { get; private set; }
    public int EvolutionManagerSeed { get; private set; }
    public DateTime LastTimeStamp { get; private set; }
    public DateTime WelcomeBackVideoNextAvailable { get; set; }
    public DateTime IVIDroneNextSeen { get; set; }

    /// <summary>
    /// Count of the player's saveable changes over the profile's life; it is saved with the profile
    /// and ranks cloud copies of equal progress.
    /// </summary>
    public int SaveableActions { get; set; }

    public bool ConnectedToFacebook
    {
        get { return FB.IsLoggedIn; }
    }

    #region Currency

    /// <summary>
    /// Adds to the cash and to the lifetime and session earnings. With lerp the amount goes to
    /// CurrentCashLerpTotal only, and the cash catches up over the next frames.
    /// </summary>
    public void AddCash(double amount, bool lerp = false)
    {
        if (!lerp)
        {
            CurrentCashTotal += amount;
        }
        CurrentCashLerpTotal += amount;

        LifeTimeEarnings += amount;
        CurrentSessionCashTotal += amount;
    }

    /// <summary>
    /// Takes the amount and returns true only when the cash covers it; otherwise nothing changes.
    /// </summary>
    public bool RemoveCash(double amount)
    {
        if (CurrentCashTotal < amount)
        {
            return false;
        }

        CurrentCashTotal -= amount;
        CurrentCashLerpTotal -= amount;
        return true;
    }

    public void AddGold(double amount)
    {
        CurrentGoldTotal += amount;
    }

    /// <summary>
    /// Takes the amount and returns true only when the gold covers it; otherwise nothing changes.
    /// </summary>
    public bool RemoveGold(double amount)
    {
        if (CurrentGoldTotal < amount)
        {
            return false;
        }

        CurrentGoldTotal -= amount;
        return true;
    }

    public void ForceBuyMulitplierUpdate()
    {
        if (onChangePurchaseMultiplier != null)
        {
            onChangePurchaseMultiplier(m_purchaseMultiplier);
        }
    }

    #endregion

    #region Upgrades and resets

    /// <summary>
    /// Applies an upgrade's or perk's bonus to the room multipliers; prePurchased marks one
    /// reapplied while loading.
    /// </summary>
    public void UpgradePurchased(IListItem upgrade, bool prePurchased = false)
    {
        CurrencyGeneratorManager.Instance.UpgradePurchased(upgrade);
    }

    /// <summary>
    /// Raises the highest counts reached of unlocked rooms and of rooms at silver, gold and
    /// platinum or above; the counts never go down.
    /// </summary>
    public void UpdateMaximumRoomRarity()
    {
        CurrencyGeneratorManager manager = CurrencyGeneratorManager.Instance;
        int unlocked = 0;
        int silver = 0;
        int gold = 0;
        int platinum = 0;

        // Counted here: a room bought just now is not in NumGeneratorsUnlocked yet.
        for (int i = 0; manager.GetGeneratorList(i) != null; i++)
        {
            unlocked += manager.GetNumGeneratorsUnlocked(i);
            silver += manager.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Silver, i, true);
            gold += manager.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Gold, i, true);
            platinum += manager.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Platinum, i, true);
        }

        MaxUnlockedRoomsPrevious = Math.Max(MaxUnlockedRoomsPrevious, unlocked);
        MaxSilverRoomsPrevious = Math.Max(MaxSilverRoomsPrevious, silver);
        MaxGoldRoomsPrevious = Math.Max(MaxGoldRoomsPrevious, gold);
        MaxPlatinumRoomsPrevious = Math.Max(MaxPlatinumRoomsPrevious, platinum);
    }

    /// <summary>
    /// The doomsday reset: the pending shares are awarded and the rooms start over.
    /// </summary>
    public void SharesSold()
    {
        InvestorManager.Instance.AwardInvestors();
        InvestorManager.Instance.Reset();
        LifeTimeResets++;
        Achievements.AchievementManager.Instance.OnDoomsdayCaused();
        ResetRound();

        SaveableActions++;
        SaveData();
    }

    /// <summary>
    /// Awards the pending shares without a reset.
    /// </summary>
    public void InvestorsClaimed()
    {
        InvestorManager.Instance.AwardInvestors();
    }

    /// <summary>
    /// Starts the player over as a new profile: cash, gold, lifetime counters, rooms, upgrades and
    /// investors are cleared and the cleared profile is saved over the old one.
    /// </summary>
    public void HardResetGame()
    {
        ResetRound();
        InvestorManager.Instance.HardReset();

        CurrentGoldTotal = 0;
        LifeTimeEarnings = 0;
        LifeTimeResets = 0;
        LifeTimeUpgrades = 0;
        LifeTimeGoldPurchaseCount = 0;
        MaxUnlockedRoomsPrevious = 0;
        MaxSilverRoomsPrevious = 0;
        MaxGoldRoomsPrevious = 0;
        MaxPlatinumRoomsPrevious = 0;
        HasBoughtGold = false;
        HasBought4xWheel = false;
        EverGotMutantPerk = false;
        SaveableActions = 0;
        NewProfile();

        SaveData();
    }

    /// <summary>
    /// Empties the rooms, sectors and upgrades and the cash of this round, starts it again from the
    /// first room and shows the first sector.
    /// </summary>
    private void ResetRound()
    {
        CurrentCashTotal = 0;
        CurrentCashLerpTotal = 0;
        CurrentSessionCashTotal = 0;

        CurrencyGeneratorManager.Instance.ResetData();
        UpgradesManager.Instance.Reset();
        _clickerUIController.Reset();
        StartFirstRoom();
        arrowSelector.ResetToStartingPosition();
    }

    #endregion

    #region Loading

    /// <summary>
    /// Waits until GameLoader has both the scene and the game data, then loads the data and the
    /// saved profile (or starts a new one), credits the earnings of the time away and sets
    /// GoodToGo. The player who signed in to Google Play Games before is signed in again silently;
    /// achievements go through Unity's Social API to it, and the cloud save is read once signed in.
    /// </summary>
    private IEnumerator Start()
    {
        PlayGamesPlatform.Activate();
        GameLoader loader = GameLoader.Instance;
        yield return new WaitUntil(() => loader.LoadPhase == GameLoader.GameLoadPhase.WaitingForClickerManager);

        LoadGameData(loader.GameConfigData);
        LoadProfile();
        ShopManager.Instance.iapController.RegisterToStoreEvents();

        GoodToGo = true;

        DoSocialSignIn(true, success => Debug.Log("ClickerGameController: silent sign-in " + success));
        CloudSaveManager cloudSaveManager = SingletonInstance<CloudSaveManager>.Instance;
        cloudSaveManager.OnCloudConflictResolved += OnCloudConflictResolved;
        StartCoroutine(cloudSaveManager.Load());

        if (ApplicationRunningEvent != null)
        {
            ApplicationRunningEvent();
        }
        OnApplicationActive();
    }

    /// <summary>
    /// Hands each table of the game data to its loader; a missing table is handed on as null.
    /// </summary>
    private void LoadGameData(Dictionary<string, List<object>> data)
    {
        CurrencyGeneratorManager generators = CurrencyGeneratorManager.Instance;
        generators.LoadGameLevelData(GetTable(data, c_roomLevelsTable));
        generators.LoadEnvironmentMultiplierData(GetTable(data, c_environmentMultipliersTable));
        generators.LoadGeneratorListData(GetTable(data, c_sectorsTable));
        generators.LoadCurrencyGeneratorData(GetTable(data, c_roomsTable));

        UpgradesManager.Instance.Setup(GetTable(data, c_upgradesTable));
        InvestorManager.Instance.Setup(GetTable(data, c_investorsTable));
        PiggybankManager.Instance.LoadData(GetTable(data, c_piggybankTable));
        FriendCapsuleManager.Instance.Setup(GetTable(data, c_friendCapsulesTable));
        TutorialManager.Instance.Setup(GetTable(data, c_tutorialsTable));
        FairieManager.Instance.LoadData(GetTable(data, c_presentSettingsTable));
        IncidentsManager.Instance.LoadData(GetTable(data, c_incidentsTable), GetTable(data, c_incidentSettingsTable));
        OddballManager.Instance.Setup(GetTable(data, c_oddballsTable));
        ShopManager.Instance.Setup(GetTable(data, c_shopTable));
    }

    private static List<object> GetTable(Dictionary<string, List<object>> data, string name)
    {
        List<object> table = null;
        if (data != null)
        {
            data.TryGetValue(name, out table);
        }
        return table;
    }

    /// <summary>
    /// Reads the saved profile into this controller and the managers, or starts a new one.
    /// </summary>
    private void LoadProfile()
    {
        Dictionary<string, object> profile = null;
        string json;
        if (KeyValueStorage.TryGetValue(c_profileKey, out json))
        {
            profile = MiniJsonEL.Json.Deserialize(json) as Dictionary<string, object>;
        }

        CurrencyGeneratorManager generators = CurrencyGeneratorManager.Instance;
        if (profile == null)
        {
            NewProfile();
            generators.OnNewProfile();
            InvestorManager.Instance.HardReset();
            PiggybankManager.Instance.OnNewProfile();
            FriendCapsuleManager.Instance.FirstConnect();
            // The first lesson has the player buy the first room, so a new game holds its price.
            CurrentCashTotal = CurrentCashLerpTotal = generators.GetGenerator(0, 0).Price;
        }
        else
        {
            FromDictionary(profile);
            OddballManager.Instance.FromDictionary(GetSection(profile, "Oddballs"));
            generators.GeneratorListsFromDictionary(GetSection(profile, "GeneratorLists"));
            generators.CurrencyGeneratorsFromDictionary(GetSection(profile, "CurrencyGenerators"));
            UpgradesManager.Instance.FromDictionary(GetSection(profile, "Upgrades"));
            InvestorManager.Instance.FromDictionary(GetSection(profile, "InvestorData"));
            PiggybankManager.Instance.FromDictionary(GetSection(profile, "Piggybank"));
            FriendCapsuleManager.Instance.FromDictionary(GetSection(profile, "FriendCapsules"));
            TutorialManager.Instance.FromDictionary(GetSection(profile, "Tutorials"));
            IncidentsManager.Instance.FromDictionary(GetSection(profile, "Incidents"));
            MissionManager.Instance.FromDictionary(GetSection(profile, "Missions"));
            ShopManager.Instance.FromDictionary(GetSection(profile, "Shop"));
        }

        SingletonInstance<Sector>.Instance.OnProfileLoaded();
        ApocalypseDataManager.Instance.OnProfileLoaded();
    }

    private static Dictionary<string, object> GetSection(Dictionary<string, object> profile, string key)
    {
        object section;
        profile.TryGetValue(key, out section);
        return section as Dictionary<string, object> ?? new Dictionary<string, object>();
    }

    /// <summary>
    /// Each round after a reset starts with its first room running.
    /// </summary>
    private void StartFirstRoom()
    {
        CurrencyGeneratorManager.Instance.GetGenerator(0, 0).DebugUnlock();
    }

    private void NewProfile()
    {
        ProfileGUID = Guid.NewGuid().ToString();
        EvolutionManagerSeed = new System.Random().Next();
        LastTimeStamp = DateTime.Now;
    }

    private void FromDictionary(Dictionary<string, object> data)
    {
        object value;
        if (data.TryGetValue("CurrentCashTotal", out value))
        {
            CurrentCashTotal = JSONTools.ReadDouble(value);
            CurrentCashLerpTotal = CurrentCashTotal;
        }
        if (data.TryGetValue("CurrentGoldTotal", out value))
        {
            CurrentGoldTotal = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("CurrentSessionCashTotal", out value))
        {
            CurrentSessionCashTotal = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("LifeTimeEarnings", out value))
        {
            LifeTimeEarnings = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("LifeTimeResets", out value))
        {
            LifeTimeResets = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("LifeTimeUpgrades", out value))
        {
            LifeTimeUpgrades = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("LifeTimeGoldPurchaseCount", out value))
        {
            LifeTimeGoldPurchaseCount = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("MaxUnlockedRoomsPrevious", out value))
        {
            MaxUnlockedRoomsPrevious = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("MaxSilverRoomsPrevious", out value))
        {
            MaxSilverRoomsPrevious = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("MaxGoldRoomsPrevious", out value))
        {
            MaxGoldRoomsPrevious = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("MaxPlatinumRoomsPrevious", out value))
        {
            MaxPlatinumRoomsPrevious = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("HasBoughtGold", out value))
        {
            HasBoughtGold = Convert.ToBoolean(value);
        }
        if (data.TryGetValue("HasBought4xWheel", out value))
        {
            HasBought4xWheel = Convert.ToBoolean(value);
        }
        if (data.TryGetValue("EverGotMutantPerk", out value))
        {
            EverGotMutantPerk = Convert.ToBoolean(value);
        }
        if (data.TryGetValue("SaveableActions", out value))
        {
            SaveableActions = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("ProfileGUID", out value))
        {
            ProfileGUID = value.ToString();
        }
        if (data.TryGetValue("EvolutionManagerSeed", out value))
        {
            EvolutionManagerSeed = JSONTools.ReadInt(value);
        }
        if (data.TryGetValue("TimeStamp", out value))
        {
            LastTimeStamp = Convert.ToDateTime(value.ToString());
        }
        if (data.TryGetValue("WelcomeBackVideoNextAvailable", out value))
        {
            WelcomeBackVideoNextAvailable = Convert.ToDateTime(value.ToString());
        }
        if (data.TryGetValue("IVIDroneNextSeen", out value))
        {
            IVIDroneNextSeen = Convert.ToDateTime(value.ToString());
        }
    }

    #endregion

    #region Saving and earnings

    /// <summary>
    /// Writes the profile, stamped with the current time, to local storage, and with
    /// bForceCloudSave to the cloud save too while signed in. Nothing is written before GoodToGo,
    /// so a save asked for while loading cannot overwrite the profile.
    /// </summary>
    public void SaveData(bool bForceCloudSave = true, bool thenUpload = true)
    {
        if (!GoodToGo)
        {
            return;
        }

        LastTimeStamp = DateTime.Now;
        string profile = JSON.Serialise(ToDictionary());
        KeyValueStorage.SetValue(c_profileKey, profile);
        KeyValueStorage.Flush();

        if (bForceCloudSave && Social.localUser.authenticated)
        {
            InvestorManager investors = InvestorManager.Instance;
            CloudSaveManager.Stats stats = new CloudSaveManager.Stats(LifeTimeEarnings, investors.LifeTimeInvestorsEarned,
                investors.InvestorsGainedOnRestart, CurrentSessionCashTotal, LifeTimeResets, SaveableActions);
            SingletonInstance<CloudSaveManager>.Instance.Save(profile, stats, ClickerHelpers.PrettyPrintDouble(LifeTimeEarnings));
        }
    }

    /// <summary>
    /// The cloud save offers a profile ahead of the running one: the player picks one of the two in
    /// CloudConflictResolutionPopup, and the cloud one, when chosen, replaces the running profile
    /// and the local save. Offers made while the popup is up are dropped.
    /// </summary>
    private void OnCloudConflictResolved(string cloudProfile)
    {
        if (!m_resolvingCloudConflict)
        {
            StartCoroutine(ResolveCloudConflict(cloudProfile));
        }
    }

    private IEnumerator ResolveCloudConflict(string cloudProfile)
    {
        m_resolvingCloudConflict = true;
        CloudConflictResolutionPopup popup = SingletonInstance<CloudConflictResolutionPopup>.Instance;
        CloudConflictResolutionPopup.Profile server = new CloudConflictResolutionPopup.Profile(cloudProfile, false);
        yield return StartCoroutine(popup.ShowModalPopup(new CloudConflictResolutionPopup.Profile(JSON.Serialise(ToDictionary()), true), server));

        if (popup.ChosenProfile == server)
        {
            KeyValueStorage.SetValue(c_profileKey, cloudProfile);
            KeyValueStorage.Flush();
            LoadProfile();
        }
        m_resolvingCloudConflict = false;
    }

    private Dictionary<string, object> ToDictionary()
    {
        CurrencyGeneratorManager generators = CurrencyGeneratorManager.Instance;
        Dictionary<string, object> data = new Dictionary<string, object>();

        // Pending lerped cash is already earned, so the total it moves toward is kept.
        data.Add("CurrentCashTotal", CurrentCashLerpTotal);
        data.Add("CurrentGoldTotal", CurrentGoldTotal);
        data.Add("CurrentSessionCashTotal", CurrentSessionCashTotal);
        data.Add("LifeTimeEarnings", LifeTimeEarnings);
        data.Add("LifeTimeResets", LifeTimeResets);
        data.Add("LifeTimeUpgrades", LifeTimeUpgrades);
        data.Add("LifeTimeGoldPurchaseCount", LifeTimeGoldPurchaseCount);
        data.Add("MaxUnlockedRoomsPrevious", MaxUnlockedRoomsPrevious);
        data.Add("MaxSilverRoomsPrevious", MaxSilverRoomsPrevious);
        data.Add("MaxGoldRoomsPrevious", MaxGoldRoomsPrevious);
        data.Add("MaxPlatinumRoomsPrevious", MaxPlatinumRoomsPrevious);
        data.Add("HasBoughtGold", HasBoughtGold);
        data.Add("HasBought4xWheel", HasBought4xWheel);
        data.Add("EverGotMutantPerk", EverGotMutantPerk);
        data.Add("SaveableActions", SaveableActions);
        data.Add("ProfileGUID", ProfileGUID);
        data.Add("EvolutionManagerSeed", EvolutionManagerSeed);
        data.Add("TimeStamp", LastTimeStamp);
        data.Add("WelcomeBackVideoNextAvailable", WelcomeBackVideoNextAvailable);
        data.Add("IVIDroneNextSeen", IVIDroneNextSeen);

        data.Add("GeneratorLists", generators.GeneratorListsToDictionary());
        data.Add("CurrencyGenerators", generators.CurrencyGeneratorsToDictionary());
        data.Add("Upgrades", UpgradesManager.Instance.ToDictionary());
        data.Add("InvestorData", InvestorManager.Instance.ToDictionary());
        data.Add("Piggybank", PiggybankManager.Instance.ToDictionary());
        data.Add("FriendCapsules", FriendCapsuleManager.Instance.ToDictionary());
        data.Add("Tutorials", TutorialManager.Instance.ToDictionary());
        data.Add("Incidents", IncidentsManager.Instance.ToDictionary());
        data.Add("Oddballs", OddballManager.Instance.ToDictionary());
        data.Add("Missions", MissionManager.Instance.ToDictionary());
        data.Add("Shop", ShopManager.Instance.ToDictionary());
        return data;
    }

    /// <summary>
    /// Saved when the app goes to the background; on return the earnings of the time away are
    /// credited.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (!GoodToGo)
        {
            return;
        }

        if (paused)
        {
            SaveData();
        }
        else
        {
            OnApplicationActive();
        }
    }

    private void OnApplicationActive()
    {
        if (ApplicationActiveEvent != null)
        {
            ApplicationActiveEvent();
        }

        // The welcome back credits the earnings since the last save; saving moves that time on.
        _clickerUIController.ShowWelcomeBack();
        SaveData(false);
    }

    public double SecondsSinceLastSave()
    {
        return Math.Max(0, (DateTime.Now - LastTimeStamp).TotalSeconds);
    }

    /// <summary>
    /// What the rooms earned since the last save; offline counts the part-done cycles too, as
    /// for time the game was not running.
    /// </summary>
    public double EarningsSinceLastSave(bool offline)
    {
        return CurrencyGeneratorManager.Instance.AmountEarned(SecondsSinceLastSave(), offline);
    }

    /// <summary>
    /// What the rooms owned now earn in the given seconds.
    /// </summary>
    public double EarningsInTimePeriod(double seconds)
    {
        return CurrencyGeneratorManager.Instance.AmountEarned(seconds, true);
    }

    #endregion

    #region Social

    public void ReportAchievement(string achievementId, double progress)
    {
        Social.ReportProgress(achievementId, progress, null);
    }

    public void DoSocialSignIn(bool silent, Action<bool> onComplete)
    {
        PlayGamesPlatform.Instance.Authenticate(onComplete, silent);
    }

    #endregion
}
