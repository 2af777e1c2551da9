using System;
using Facebook.Unity;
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
    /// Count of changes made since the last save.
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

    public void UpdateMaximumRoomRarity()
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }

    /// <summary>
    /// The doomsday reset: the pending shares are awarded and the rooms start over.
    /// </summary>
    public void SharesSold()
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }

    /// <summary>
    /// Awards the pending shares without a reset.
    /// </summary>
    public void InvestorsClaimed()
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }

    public void HardResetGame()
    {
        throw new NotImplementedException("Step 7 of 19: game core: ClickerGameController, ClickerConstants, game_data and the scene \"Game\"");
    }

    #endregion

    #region Saving and earnings

    public void SaveData(bool bForceCloudSave = true, bool thenUpload = true)
    {
        throw new NotImplementedException("Step 7 of 19: game core: ClickerGameController, ClickerConstants, game_data and the scene \"Game\"");
    }

    public double SecondsSinceLastSave()
    {
        throw new NotImplementedException("Step 7 of 19: game core: ClickerGameController, ClickerConstants, game_data and the scene \"Game\"");
    }

    public double EarningsSinceLastSave(bool offline)
    {
        throw new NotImplementedException("Step 7 of 19: game core: ClickerGameController, ClickerConstants, game_data and the scene \"Game\"");
    }

    public double EarningsInTimePeriod(double seconds)
    {
        throw new NotImplementedException("Step 7 of 19: game core: ClickerGameController, ClickerConstants, game_data and the scene \"Game\"");
    }

    #endregion

    #region Social

    public void ReportAchievement(string achievementId, double progress)
    {
        throw new NotImplementedException("Step 15 of 19: cloud save and Google Play Games: CloudSaveManager_Android, the Play Games stand-in, achievements");
    }

    public void DoSocialSignIn(bool silent, Action<bool> onComplete)
    {
        throw new NotImplementedException("Step 15 of 19: cloud save and Google Play Games: CloudSaveManager_Android, the Play Games stand-in, achievements");
    }

    #endregion
}
