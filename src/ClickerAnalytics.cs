/*
 * Collects gameplay analytics for a Unity clicker game. A saved dictionary of counters and
 * timestamps (trackedValues) and a per-run dictionary of call-to-action counts (CTASessionValues)
 * supply fields to AnalyticEvent objects, which the public Report methods build and send. Start
 * must run first. It loads saved values from KeyValueStorage under "Analytics", fills in missing
 * timestamps, hooks Save to the storage flush so the counters persist, sends a user-info event,
 * and schedules ReportLastActiveMinute every 60 seconds. Most events go through SendEvent, which
 * appends purchase and progress fields before sending; a few call Send directly and skip those
 * fields.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MelriLor.Analytics;
using MelriLor.Core;
using MelriLor.Core.Storage;
using Parameters = MelriLor.Core.Parameters;

public class ClickerAnalytics : MonoBehaviour
{
    /// <summary>
    /// Saved counters and timestamps, keyed by name, filled from storage by Load and written back
    /// by Save. Only the InitialTimeStamp and SessionCount getters call Load, so every other getter
    /// needs Load to have run already; each getter creates a default entry the first time a key is
    /// read.
    /// </summary>
    Dictionary<string, Value> trackedValues;
    /// <summary>
    /// Per-run CTA counts and last-seen ticks. Start creates it empty and it is never saved, so
    /// every app launch starts from zero.
    /// </summary>
    Dictionary<string, Value> CTASessionValues;
    /// <summary>
    /// Period of the ReportLastActiveMinute timer started in Start. LastShareClaimActiveTimeSeconds
    /// converts ticks to seconds with a fixed factor of 60, so that figure matches this period only
    /// while it stays at 60.
    /// </summary>
    float REPORTING_INTERVAL_SECONDS = 60f;
    /// <summary>
    /// True while the app is focused, per OnApplicationFocus, and it gates the
    /// OverAllGameTimeActive increment in ReportLastActiveMinute.
    /// </summary>
    bool timingForTimePlayed = true;
    /// <summary>
    /// Set each time the app gains focus; AddCTAInformation measures SecondsIntoSession from it. It
    /// holds its default value until the first focus event.
    /// </summary>
    DateTime sessionStartTimeStamp;

    static ClickerAnalytics _instance;
    /// <summary>
    /// Caches the scene's ClickerAnalytics. The scene is searched again whenever the cached
    /// reference compares equal to null, for example before the component exists or after it has
    /// been destroyed.
    /// </summary>
    public static ClickerAnalytics Instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<ClickerAnalytics>();

            return _instance;
        }
    }

    /// <summary>
    /// First-launch timestamp, sent as the cohort label. Its getter calls Load, so it can be read
    /// before Start. DateTime.MinValue marks a missing value, and Start replaces it with the
    /// current time.
    /// </summary>
    public DateTime InitialTimeStamp
    {
        get
        {
            Load();
            Value value;
            if (!trackedValues.TryGetValue("InitialTimeStamp", out value))
            {
                value = DateTime.MinValue;
                trackedValues["InitialTimeStamp"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["InitialTimeStamp"] = value;
        }
    }

    public int GameRealTimeSeconds
    {
        get
        { 
            // Convert.ToInt32 rounds the double to the nearest whole second and throws
            // OverflowException if the result falls outside int range.
            return System.Convert.ToInt32((DateTime.Now - InitialTimeStamp).TotalSeconds);        
        }
    }

    /// <summary>
    /// Time of the last piggy bank break. DateTime.MinValue means no break has happened yet, and
    /// ReportBreakPiggyBank reports zero elapsed time in that case.
    /// </summary>
    public DateTime TimeSinceBrokenPiggyBank
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("BrokePiggyBankTimeStamp", out value))
            {
                value = DateTime.MinValue;
                trackedValues["BrokePiggyBankTimeStamp"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["BrokePiggyBankTimeStamp"] = value;
        }
    }

    public int PiggyBankBreakCount
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("PiggyBankBreakCount", out value))
            {
                value = 0;
                trackedValues["PiggyBankBreakCount"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["PiggyBankBreakCount"] = value;
        }
    }

    /// <summary>
    /// Counts the minutes the app spent focused. Each ReportLastActiveMinute tick adds one only
    /// while timingForTimePlayed is true.
    /// </summary>
    public double OverAllGameTimeActive
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("OverAllGameTime", out value))
            {
                value = 0;
                trackedValues["OverAllGameTime"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["OverAllGameTime"] = value;
        }
    }

    /// <summary>
    /// Counts reporting ticks. It starts at 1, not 0, and goes up on every tick whether or not the
    /// app is focused.
    /// </summary>
    public int ActiveMinute
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("ActiveMinute", out value))
            {
                value = 1;
                trackedValues["ActiveMinute"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["ActiveMinute"] = value;
        }
    }

    public int SpaceBaseVisits
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("SpaceBaseVisits", out value))
            {
                value = 0;
                trackedValues["SpaceBaseVisits"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["SpaceBaseVisits"] = value;
        }
    }

    /// <summary>
    /// Level-ups in the current reporting minute. ReportMachineLevelup adds one and
    /// ReportLastActiveMinute resets it to 0.
    /// </summary>
    public int LevelUpsActiveMinute
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("LevelUpsActiveMinute", out value))
            {
                value = 0;
                trackedValues["LevelUpsActiveMinute"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["LevelUpsActiveMinute"] = value;
        }
    }

    /// <summary>
    /// Taps in the current reporting minute. RecordTap adds one, each tick resets it, and it is
    /// sent as "Tap Count over last active minute".
    /// </summary>
    public int TapsActiveMinute
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("TapsActiveMinute", out value))
            {
                value = 0;
                trackedValues["TapsActiveMinute"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["TapsActiveMinute"] = value;
        }
    }

    /// <summary>
    /// Counts ReportSessionStart calls. Like InitialTimeStamp, its getter loads storage first.
    /// </summary>
    public int SessionCount
    {
        get
        {
            Load();
            Value value;
            if (!trackedValues.TryGetValue("SessionCount", out value))
            {
                value = 0;
                trackedValues["SessionCount"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["SessionCount"] = value;
        }
    }

    /// <summary>
    /// ReportShareClaim adds one here and also saves a snapshot of ActiveMinute and the clock,
    /// which the two LastShareClaim properties measure from.
    /// </summary>
    public int ShareClaimCount
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("ShareClaimCount", out value))
            {
                value = 0;
                trackedValues["ShareClaimCount"] = value;
            }
            
            return value;
        }
        set
        {
            trackedValues["ShareClaimCount"] = value;
        }
    }

    public DateTime ShareClaimTimeStamp
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("ShareClaimTimeStamp", out value))
            {
                value = DateTime.MinValue;
                trackedValues["ShareClaimTimeStamp"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["ShareClaimTimeStamp"] = value;
        }
    }

    public int ShareClaimActiveMinute
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("ShareClaimActiveMinute", out value))
            {
                value = 0;
                trackedValues["ShareClaimActiveMinute"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["ShareClaimActiveMinute"] = value;
        }
    }

    public int LastShareClaimRealTimeSeconds
    {
        get
        {
            // Real seconds since the last share claim. Before any claim this counts from first
            // launch, because Start seeds the timestamp with the current time.
            return System.Convert.ToInt32((DateTime.Now - ShareClaimTimeStamp).TotalSeconds);
        }
    }

    public int LastShareClaimActiveTimeSeconds
    {
        get
        {
            // Active seconds since the last share claim, to the nearest minute. With ActiveMinute
            // 12 and ShareClaimActiveMinute 9 it gives (12 - 9) * 60 = 180.
            return (ActiveMinute - ShareClaimActiveMinute) * 60;
        }
    }

    /// <summary>
    /// ReportRealPurchase increments this, as does ProductPurchasedEvent when the library returns
    /// an event. SendEvent sends it as ov:PurchaseCount.
    /// </summary>
    public int RealMoneyPurchaseCount
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("RealMoneyPurchaseCount", out value))
            {
                value = 0;
                trackedValues["RealMoneyPurchaseCount"] = value;
            }
            
            return value;
        }
        set
        {
            trackedValues["RealMoneyPurchaseCount"] = value;
        }
    }

    public int WheelSpinCount
    {
        get
        {
            Value value;
            if (!trackedValues.TryGetValue("WheelSpinCount", out value))
            {
                value = 0;
                trackedValues["WheelSpinCount"] = value;
            }

            return value;
        }
        set
        {
            trackedValues["WheelSpinCount"] = value;
        }
    }

    void OnApplicationFocus(bool focused)
    {
        // Regaining focus turns timing on and losing it turns it off, so this flag follows
        // "focused".
        timingForTimePlayed = focused;

        if (focused)
        {
            // Restarting the stamp on every focus gain makes SecondsIntoSession count from the
            // latest focus, not from launch.
            sessionStartTimeStamp = DateTime.Now;
        }
    }

    // Use this for initialization
    void Start()
    {
        // Both defaults are filled from one captured time, so on first launch InitialTimeStamp and
        // ShareClaimTimeStamp are identical.
        DateTime now = DateTime.Now;

        // Reading InitialTimeStamp calls Load, so trackedValues exists before the next getter
        // runs; the explicit Load call below then returns at once.
        if (InitialTimeStamp == DateTime.MinValue)
            InitialTimeStamp = now;

        if (ShareClaimTimeStamp == DateTime.MinValue)
            ShareClaimTimeStamp = now;

        Load();

        // CTASessionValues must exist before any ReportCTAEvent or RecordCTAInformation call.
        CTASessionValues = new Dictionary<string, Value>();

        // Save runs before each storage flush and writes the whole trackedValues dictionary under
        // "Analytics".
        KeyValueStorage.OnBeforeFlushed += Save;

        SendEvent(Analytics.UserInfoEvent());

        // The first tick fires after 60 seconds, not immediately.
        InvokeRepeating("ReportLastActiveMinute", REPORTING_INTERVAL_SECONDS, REPORTING_INTERVAL_SECONDS);
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Builds trackedValues only once, by copying every entry of the stored "Analytics" dictionary;
    /// the null check makes later calls do nothing. When nothing is stored, the dictionary stays
    /// empty and the getters add defaults as keys are read.
    /// </summary>
    void Load()
    {
        if (trackedValues != null)
            return;
        
        trackedValues = new Dictionary<string, Value>();

        DictionaryValue dictionary;
        if (KeyValueStorage.TryGetKeyValue("Analytics", out dictionary))
        {
            foreach (var key in dictionary.Keys)
            {
                trackedValues[key] = dictionary[key];
            }
        }
    }

    void Save()
    {
        // Replaces the stored "Analytics" entry with the current trackedValues, including any
        // default entries that getters created.
        KeyValueStorage.SetDictionary("Analytics", trackedValues);
    }

    /// <summary>
    /// Adds fields shared by most events: focused play minutes, session count, the cohort text from
    /// InitialTimeStamp.ToString() (its format follows the current culture), and the FenbeLioID
    /// from TIRPCubedManager as text.
    /// </summary>
    void AddCommonSegmentationParameters(AnalyticEvent ae)
    {
        ae.AddDouble("ov:PlayTime", OverAllGameTimeActive);
        ae.AddInt("ov:Sessions", SessionCount);
        ae.AddString("ov:Cohort", InitialTimeStamp.ToString());

        long fenbeLioID = Singleton<TIRPCubedManager>.Instance.FenbeLioID;
        ae.AddString("FenbeLioID", fenbeLioID.ToString());        
    }

    /// <summary>
    /// Adds the clock-based fields used by ProgressMade. Both "World Reset" values here are
    /// measured from the last share claim.
    /// </summary>
    void AddTimingInformation(AnalyticEvent ae)
    {
        ae.AddInt("ov:Active Minute #", ActiveMinute);
        ae.AddInt("Active Time since World Reset", LastShareClaimActiveTimeSeconds);
        ae.AddDouble("ov:PlayTime", OverAllGameTimeActive);
        ae.AddInt("Real Time since World Reset", LastShareClaimRealTimeSeconds);
        ae.AddInt("ov:App Session Count", SessionCount);
        ae.AddInt("ov:Share Claim Count", ShareClaimCount);
    }

    /// <summary>
    /// Reads the CTA state as it stood before this event and only then calls RecordCTAInformation,
    /// so the order matters. On the third impression of id x, for example, the event reports
    /// ImpressionsThisSession 2 and the stored count then becomes 3. The timestamp and session
    /// count are read from the Impression_ keys even when impression is false.
    /// </summary>
    void AddCTAInformation(bool impression, AnalyticEvent ae, string id)
    {
        ae.AddDouble("SecondsIntoSession", (DateTime.Now - sessionStartTimeStamp).TotalSeconds);

        string key = "Impression_" + id + "_LastSeenTimeStamp";
        if (CTASessionValues.ContainsKey(key))
        {
            long ticks = CTASessionValues[key];
            var lastTS = new DateTime(ticks);
            ae.AddDouble("SecondsSincePriorImpression", (DateTime.Now - lastTS).TotalSeconds);
        }
        else
        {
            // The first sighting of this id in the current run reports 0 seconds.
            ae.AddDouble("SecondsSincePriorImpression", 0);
        }

        key = "Impression_" + id;
        int val = 0;
        if (CTASessionValues.ContainsKey(key))
        {
            val = CTASessionValues[key];
        }
        
        ae.AddInt("ImpressionsThisSession", val); 

        // The lifetime impression count lives in trackedValues under an _OV suffix, so it survives
        // restarts, unlike the per-run count.
        string ovKey = key+"_OV";
        int ovVal = 0;
        if (trackedValues.ContainsKey(ovKey))
        {
            ovVal = trackedValues[ovKey];
        }
        
        ae.AddInt("ov:ImpressionCount", ovVal);

        ovKey = "Conversion_" + id + "_OV";
        val = 0;
        if (trackedValues.ContainsKey(ovKey))
        {
            val = trackedValues[ovKey];
        }

        ae.AddInt("ov:ConversionCount", val);

        RecordCTAInformation(impression, id);
    }

    /// <summary>
    /// Captures economy and unlock state from the game's manager singletons and encodes each list
    /// as a comma-separated string.
    /// </summary>
    void AddProgressPerformanceInformation(AnalyticEvent ae)
    {
        ae.Add("Lifetime Earnings", ClickerGameController.Instance.LifeTimeEarnings);

        ae.AddDouble("Mutants", System.Math.Round(InvestorManager.Instance.CurrentInvestorTotal, 2));
        ae.AddDouble("Humans", System.Math.Round(InvestorManager.Instance.InvestorsGainedOnRestart, 2));
        ae.AddDouble("Bonus Per Mutant", InvestorManager.Instance.Bonus);

        // Capture Total and which rooms
        List<string> roomsLevels = new List<string>();
        CurrencyGeneratorManager mMan = CurrencyGeneratorManager.Instance;

        int totalPurchased = 0;
        // Walks a fixed grid of 6 areas by 10 generators, giving 60 entries in order. A purchased
        // generator adds its level and an unpurchased one adds "-1", so a string starting "3,-1"
        // means the first generator is at level 3 and the second is not bought.
        for (int levelListIterator = 0; levelListIterator < 6; levelListIterator++)
        {
            for (var genIndex = 0; genIndex < 10; genIndex++)
            {
                var generator = mMan.GetGenerator(levelListIterator, genIndex);
                if (generator.IsPurchased)
                {
                    totalPurchased++;
                    roomsLevels.Add(generator.CurrentLevel.Level.ToString());
                }
                else
                {
                    roomsLevels.Add("-1");
                }
            }
        }
        
        string strRoomsLevels = string.Join(",", roomsLevels.ToArray());
        ae.AddString("Room Unlocks", strRoomsLevels);

        // Sends the number of purchased generators across the whole grid, as text.
        ae.AddString("Max Unlocked Room", totalPurchased.ToString());

        // Capture Total and which upgrades
        roomsLevels = new List<string>();
        var listController = UpgradesManager.Instance.listController;
        // One flag per upgrade list item, in list order: "1" if purchased, "0" if not. A missing
        // list gives an empty string.
        if (listController != null && listController.ListItems != null)
        {
            var listItems = listController.ListItems;
            for (int count = 0; count < listItems.Count; count++)
            {
                roomsLevels.Add(listItems[count].IsPurchased ? "1" : "0");    
            }
        }
        
        var stringRooms = string.Join(",", roomsLevels.ToArray());
        ae.AddString("Unlocks", stringRooms);

        // Capture Total and which items
        roomsLevels = new List<string>();
        listController = InvestorManager.Instance.listController;
        if (listController != null && listController.ListItems != null)
        {
            var listItems = listController.ListItems;
            for (int count = 0; count < listItems.Count; count++)
            {
                roomsLevels.Add(listItems[count].IsPurchased ? "1" : "0");    
            }
        }

        stringRooms = string.Join(",", roomsLevels.ToArray());
        ae.AddString("Mutant Perk Unlocks", stringRooms);


        roomsLevels = new List<string>();
        var shopListController = ShopManager.Instance.listController;
        if (shopListController != null && shopListController.Items != null)
        {
            var items = shopListController.Items;
            for (int count = 0; count < items.Count; count++)
            {
                Value result;
                // Keys start at 1, matching the GoldShop_ keys that ReportGoldShopPurchase writes
                // for a position. Each slot reports its stored purchase count, or "0" if none is
                // stored.
                var key = "GoldShop_" + (count + 1);
                if (trackedValues.TryGetValue(key, out result))
                {
                    roomsLevels.Add(result.ToString());     
                }
                else
                {
                    roomsLevels.Add("0");      
                }
            }
        }
        
        stringRooms = string.Join(",", roomsLevels.ToArray());
        ae.AddString("Gold Shop Unlocks", stringRooms);

        roomsLevels = new List<string>();
        // One purchased flag for each of the same 6 areas used by the generator grid.
        for (int levelListIterator = 0; levelListIterator < 6; levelListIterator++)
        {
            roomsLevels.Add(mMan.GetGeneratorList(levelListIterator).IsPurchased ? "1" : "0");
        }

        stringRooms = string.Join(",", roomsLevels.ToArray());
        ae.AddString("Area Unlocks", stringRooms);
    }

    /// <summary>
    /// Adds the common segmentation fields plus the tap and wheel-spin counters;
    /// GetBaseProgressMadeEvent is its only caller.
    /// </summary>
    void AddUserBehaviorInformation(AnalyticEvent ae)
    {
        AddCommonSegmentationParameters(ae);
        ae.AddInt("Tap Count over last active minute", TapsActiveMinute);
        ae.AddInt("ov:Total Wheel Spins", WheelSpinCount);
    }

    /// <summary>
    /// Appends the purchase count and progress values that count from 1, then sends the event, so
    /// callers add their own fields first. For example, MaxGeneratorListPurchased 2 gives
    /// ov:WorldProgress 3.
    /// </summary>
    void SendEvent(AnalyticEvent ae)
    {
        ae.AddString("ov:PurchaseCount", RealMoneyPurchaseCount.ToString());
        ae.AddInt("ov:WorldProgress", CurrencyGeneratorManager.Instance.MaxGeneratorListPurchased + 1);
        ae.AddInt("ov:PlayerProgress", ClickerGameController.Instance.LifeTimeResets + 1);
        ae.Send();
    }

    /// <summary>
    /// Timer callback. It counts a played minute only while the app is focused, always advances
    /// ActiveMinute, and clears the per-minute counters. These changes stay in memory until the
    /// next storage flush calls Save.
    /// </summary>
    void ReportLastActiveMinute()
    {
        if (timingForTimePlayed)
            OverAllGameTimeActive++;
        ActiveMinute++;
        LevelUpsActiveMinute = 0;
        TapsActiveMinute = 0;
    }
        

    /// <summary>
    /// Sends a CTA_Event whose CountType says whether it is an impression or a conversion. As a
    /// side effect, AddCTAInformation also adds this event to the CTA counters.
    /// </summary>
    public void ReportCTAEvent(bool impression, string impName, string category, string subCategory)
    {
        AnalyticEvent ae = new AnalyticEvent("CTA_Event");

        if (impression)
            ae.AddString("CountType", "Impression");
        else 
            ae.AddString("CountType", "Conversion");

        ae.AddString("ImpressionName", impName);
        ae.AddString("CTA_Category", category);
        ae.AddString("CTA_SubCategory", subCategory);
        ae.AddInt("ImpressionVersion", 1);

        AddCommonSegmentationParameters(ae);
        AddCTAInformation(impression, ae, impName);
        SendEvent(ae);
    }

    public void ReportMachineLevelup(CurrencyGenerator currentLevelupObject, GeneratorLevel gameLevel)
    {
        // Adds to the current minute's level-up count and sends no event.
        LevelUpsActiveMinute++;
    }

    public void ReportUpgradeShopPurchase(int position)
    {
        
    }

    public void ReportShareShopPurchase(int position)
    {
        
    }

    /// <summary>
    /// Keeps a saved purchase count for each shop position under GoldShop_{position}, then sends
    /// GoldShopPurchase with that position. A second purchase at position 3, for example, stores 2.
    /// </summary>
    public void ReportGoldShopPurchase(int position)
    {
        var purchases = 0;
        var key = "GoldShop_" + position;
        Value result;
        if (trackedValues.TryGetValue(key, out result))
        {
            purchases = (int)result;
        }

        purchases++;

        trackedValues[key] = purchases;

        AnalyticEvent ae = new AnalyticEvent("GoldShopPurchase");
        ae.AddInt("Item", position);
        SendEvent(ae);
    }

    public void ReportCasinoPurchase(int position)
    {
        
    }

    public void ReportShareClaim()
    {
        // Counts the claim and snapshots ActiveMinute and the clock, which sets both
        // LastShareClaim measures back to zero.
        ShareClaimCount++;

        ShareClaimActiveMinute = ActiveMinute;
        ShareClaimTimeStamp = DateTime.Now;
    }

    /// <summary>
    /// Sends SpaceBaseEnter or SpaceBaseExit. VisitCount is read before the increment, so the first
    /// entry reports 0. Friends is added only once social data has been updated. The event goes out
    /// through Send directly, so it lacks SendEvent's purchase and progress fields.
    /// </summary>
    public void ReportSpaceBase(bool enter)
    {
        AnalyticEvent ae = new AnalyticEvent("SpaceBase" +
            (enter ? "Enter" : "Exit"));

        ae.Add("VisitCount", SpaceBaseVisits);

        if (OddballSocialManager.Instance.FriendsUpdated)
        {
            ae.AddInt("Friends", OddballSocialManager.Instance.friendsData.Count);    
        }

        int uniqueRoomies = 0;
        int totalRoomies = 0;

        OddballManager.Instance.GetUniqueOddballCount(out uniqueRoomies, out totalRoomies);

        ae.AddInt("Roomies", uniqueRoomies);
        ae.AddInt("MaxRoomies", totalRoomies);
        ae.AddString("Connected", OddballSocialManager.Instance.FacebookLoggedIn ? "True" : "False");

        if (enter)
        {
            SpaceBaseVisits++;
        }

        AddCommonSegmentationParameters(ae);
        ae.Send();        
    }

    /// <summary>
    /// Sent through Send directly, so it carries the common segmentation fields but not SendEvent's
    /// purchase and progress fields.
    /// </summary>
    public void ReportGatchaSpin(int roomie, bool duplicate, bool paid)
    {
        AnalyticEvent ae = new AnalyticEvent("Gatcha");
        ae.AddString("GatchaType", "SpaceStation");
        ae.AddString("GachaIsPaid", paid ? "True" : "False");
        ae.AddInt("PrizeID", roomie);
        ae.AddString("PrizeIsDupe", duplicate ? "True" : "False");

        AddCommonSegmentationParameters(ae);
        ae.Send();
    }

    /// <summary>
    /// Builds a ProgressMade event with timing, progress, behaviour and roomie fields but does not
    /// send it; the caller must do that.
    /// </summary>
    AnalyticEvent GetBaseProgressMadeEvent()
    {
        AnalyticEvent ae = new AnalyticEvent("ProgressMade");

        AddTimingInformation(ae);
        AddProgressPerformanceInformation(ae);
        AddUserBehaviorInformation(ae);

        int uniqueRoomies = 0;
        int totalRoomies = 0;

        OddballManager.Instance.GetUniqueOddballCount(out uniqueRoomies, out totalRoomies);

        ae.AddInt("Roomies", uniqueRoomies);
        ae.AddInt("MaxRoomies", totalRoomies);
        if (OddballSocialManager.Instance.FriendsUpdated)
        {
            ae.AddInt("Friends", OddballSocialManager.Instance.friendsData.Count);
        }

        return ae;
    }

    public void ReportSessionStart()
    {
        // Counts the new session before SessionStart is sent.
        SessionCount++;
        AnalyticEvent ae = new AnalyticEvent("SessionStart");
        
        SendEvent(ae);
    }

    public void ReportSessionStop()
    {
        AnalyticEvent ae = new AnalyticEvent("SessionStop");

        SendEvent(ae);
    }

    public void ReportPushOpened(bool isLocal)
    {
        // IsLocal is sent as 1 or 0; ReportNotificationClickThrough uses the same event name but
        // sends IsLocal as the string "True".
        AnalyticEvent ae = new AnalyticEvent("Push Opened");
        ae.Add("IsLocal", isLocal ? 1 : 0);

        SendEvent(ae);
    }

    [System.Obsolete("Replaced by MelriLor.Analytics.Analytics.ProductPurchasedEvent()")]
    public void ReportRealPurchase(string productId, int pricingTier, string receipt)
    {
        // The purchase is counted before the event is built, so ov:PurchaseCount includes it.
        // Verified Status and Security Score are always sent as 0.
        RealMoneyPurchaseCount++;

        AnalyticEvent ae = new AnalyticEvent("Real Purchase Success");
        ae.AddString("IAP Name", productId);
        ae.AddInt("IAP Pricing Tier", pricingTier);
        ae.AddInt("Verified Status", 0);
        ae.AddString("Receipt", receipt);
        ae.AddInt("Security Score", 0);

        ae.AddInt("ov:Active Minute #", ActiveMinute);
        ae.AddInt("Active Time since World Reset", LastShareClaimActiveTimeSeconds);
        ae.AddDouble("ov:PlayTime", OverAllGameTimeActive);
        ae.AddInt("Real Time since World Reset", LastShareClaimRealTimeSeconds);
        ae.AddInt("ov:App Session Count", SessionCount);
        ae.AddInt("ov:Share Claim Count", ShareClaimCount);
        ae.AddInt("ov:PurchaseCount", RealMoneyPurchaseCount);
        ae.AddInt("PayingUser", ClickerGameController.Instance.HasBoughtGold ? 1 : 0);

        SendEvent(ae); 
    }

    public void ProductPurchasedEvent(string product_id, string category, float price, string localised_price, string currency_code, bool verified, string receipt, Dictionary<string, object> transactionData = null)
    {
        // The analytics library builds the purchase event. Only when it returns one is the
        // purchase counted and the event sent with the common segmentation fields.
        var event_ = Analytics.ProductPurchasedEvent(product_id, category,  price, localised_price, currency_code, verified, receipt, transactionData);
        if (event_ != null)
        {
            RealMoneyPurchaseCount++;

            AddCommonSegmentationParameters(event_);

            SendEvent(event_);
        }
    }

    public void ReportCurrencySpent(double amount, string itemBought, string type)
    {
        AnalyticEvent ae = new AnalyticEvent("Currency_Spent");
        ae.AddString("CurrencyType", type);
        ae.AddDouble("Amount", amount);
        ae.AddString("Item Bought", itemBought);
        ae.AddDouble("ov:PlayTime", OverAllGameTimeActive);

        // The gold check ignores letter case. Only gold spends add PlayerLevel, which is taken
        // from lifetime investors earned.
        if (type.ToLower() == "gold")
            ae.AddDouble("PlayerLevel", InvestorManager.Instance.LifeTimeInvestorsEarned);
        
        ae.AddInt("PayingUser", ClickerGameController.Instance.HasBoughtGold ? 1 : 0);

        AddCommonSegmentationParameters(ae);
        SendEvent(ae);
    }

    public void ReportCurrencyGained(double amountReceived, string source, string type)
    {
        AnalyticEvent ae = new AnalyticEvent("Currency_Gained");
        ae.AddString("CurrencyType", type);
        ae.AddDouble("Amount", amountReceived);
        ae.AddString("Source", source);

        double balance = ClickerGameController.Instance.CurrentGoldTotal;
        double gainedInTotal = ClickerGameController.Instance.LifeTimeEarnings;
        // Balance and the lifetime total use the gold figures only when type is exactly "Gold"
        // (case-sensitive); any other type uses the investor totals.
        if (type != "Gold")
        {
            balance = InvestorManager.Instance.CurrentInvestorTotal;
            gainedInTotal = InvestorManager.Instance.LifeTimeInvestorsEarned;
        }

        ae.AddInt("PayingUser", ClickerGameController.Instance.HasBoughtGold ? 1 : 0);
        ae.AddDouble("Balance", balance);
        ae.AddDouble("PlayerLevel", InvestorManager.Instance.LifeTimeInvestorsEarned);
        ae.AddDouble("ov:Gained:", gainedInTotal);
        ae.AddDouble("ov:PlayTime", OverAllGameTimeActive);

        AddCommonSegmentationParameters(ae);

        SendEvent(ae);
    }

    public void ReportMachineFunnel(CurrencyGenerator currentLevelupObject)
    {
        int index = currentLevelupObject.Index;
        // Sends a funnel.room step for each generator index above 0; index 0 sends nothing.
        if (index > 0)
        {   
            AnalyticEvent ae = new AnalyticEvent("funnel.room");
            ae.AddInt("Progression", index);
            ae.AddInt("Branch", 0);
            ae.AddInt("Version", 1);

            SendEvent(ae);
        }
    }

    public void ReportNUFFunnel(int position)
    {
        // The branch is always 0 and the version always 1 for this step.
        AnalyticEvent ae = new AnalyticEvent("funnel.nuf");
        ae.AddInt("Progression", position);
        ae.AddInt("Branch", 0);
        ae.AddInt("Version", 1);

        SendEvent(ae);
    }

    public void RecordTap()
    {
        TapsActiveMinute++;
    }

    public void RecordWheelSpin()
    {
        WheelSpinCount++;
    }

    /// <summary>
    /// Counts a CTA impression or conversion in two places. The per-run count goes in
    /// CTASessionValues with a last-seen tick stamp, and the lifetime count goes in trackedValues
    /// under the _OV key. Missing keys start at 0, so the first call stores 1. Start must have
    /// created CTASessionValues first.
    /// </summary>
    public void RecordCTAInformation(bool impression, string id)
    {
        string key = (impression ? "Impression_" : "Conversion_") + id;
        string tsKey = key + "_LastSeenTimeStamp";

        if (!CTASessionValues.ContainsKey(key))
            CTASessionValues[key] = 0;
        CTASessionValues[key] = (int)CTASessionValues[key] + 1;
        // Stored as ticks; AddCTAInformation turns them back into a DateTime with new
        // DateTime(ticks).
        CTASessionValues[tsKey] = DateTime.Now.Ticks;

        key = key + "_OV";
        if (!trackedValues.ContainsKey(key))
            trackedValues[key] = 0;
        trackedValues[key] = (int)trackedValues[key] + 1;
    }

    public void ReportPermissions(bool internalPopupDecision, bool systemPopupDecision)
    {
        AnalyticEvent ae = new AnalyticEvent("IVI_Permission");
        ae.AddInt("InternalPopupAllowed", internalPopupDecision ? 1 : 0);
        ae.AddInt("SystemPopupAllowed", systemPopupDecision ? 1 : 0);

        SendEvent(ae);
    }

    public void ReportNotificationClickThrough(string deepLinkingID)
    {
        // Uses the same "Push Opened" event name as ReportPushOpened, but always marks the push as
        // local and adds the deep-link ID.
        AnalyticEvent ae = new AnalyticEvent("Push Opened");
        ae.AddString("NotificationID", deepLinkingID);
        ae.AddString("IsLocal", "True");

        SendEvent(ae);

    }

    public void ReportSocialShare(string provider, string content)
    {
        AnalyticEvent ae = new AnalyticEvent("Social Share");
        ae.AddString("SocialNetwork", provider);
        ae.AddString("ContentID", content);

        AddCommonSegmentationParameters(ae);
        SendEvent(ae);
    }

    public void ReportBreakPiggyBank(int goldgiven)
    {
        AnalyticEvent ae = new AnalyticEvent("PiggyBankBroken");
        // BreakCount reports the count this break will reach (2 on the second break) because the
        // counter is only incremented afterwards. The elapsed time must be read before the
        // timestamp is overwritten below; a first break reports 0.
        ae.AddInt("BreakCount", PiggyBankBreakCount + 1);
        ae.AddInt("GoldInBank", goldgiven);
        ae.AddInt("DoomsdayCount", ClickerGameController.Instance.LifeTimeResets + 1);

        double tSince = 0;
        if (TimeSinceBrokenPiggyBank != DateTime.MinValue)
        {
            tSince = (DateTime.Now - TimeSinceBrokenPiggyBank).TotalSeconds;
        }

        TimeSinceBrokenPiggyBank = DateTime.Now;
        PiggyBankBreakCount++;
        ae.AddDouble("TimeSinceLastBreak", tSince);

        AddCommonSegmentationParameters(ae);
        SendEvent(ae);
    }

    public void ReportIVIComplete()
    {
        AnalyticEvent ae = new AnalyticEvent("IVICompleted");
        // Adds the advertising ID under the key named by Parameters.AdvertisingIDType.
        ae.AddString(Parameters.AdvertisingIDType, Parameters.AdvertisingID);
        AddCommonSegmentationParameters(ae);
        SendEvent(ae);
    }
}
