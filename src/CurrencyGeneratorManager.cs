/*
 * Owns every currency generator in the game: 60 generators grouped into 6 lists, plus per-topic
 * upgrade multipliers, a sorted table of generator levels and per-rarity environment bonuses.
 * Loading happens in stages: the balance-data calls fill generators, lists, levels and bonuses,
 * and a profile arrives from OnNewProfile or CurrencyGeneratorsFromDictionary. Update advances
 * generator time only once data and profile are both loaded and the app has focus. Awake allocates
 * generators and lists once, so later loads and resets write into those objects instead of
 * replacing them. Saving and loading go through nested dictionaries keyed by fixed string names.
 */
using MelriLor.Core;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// This class is a singleton per game instance.
/// It manages creating and tracking Currency Generators
/// </summary>
public class CurrencyGeneratorManager : MonoBehaviour
{
    //Statics

    private static CurrencyGeneratorManager s_instance;

    /// <summary>
    /// Looked up lazily with FindObjectOfType on first use and then cached; it stays null while no
    /// instance exists in the scene.
    /// </summary>
    public static CurrencyGeneratorManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<CurrencyGeneratorManager>();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Both flags must be true before Update passes time to generators; LoadCurrencyGeneratorData
    /// sets one, OnNewProfile or CurrencyGeneratorsFromDictionary the other.
    /// </summary>
    private bool m_profileLoaded;
    private bool m_dataLoaded;

    /// <summary>
    /// Count of purchased generators inside purchased lists, recomputed by
    /// UpdateNumGeneratorsUnlocked.
    /// </summary>
    public int NumGeneratorsUnlocked { get; private set; }

    /// <summary>
    /// Highest NumGeneratorsUnlocked seen so far; it is saved, and UpdateNumGeneratorsUnlocked
    /// never lowers it.
    /// </summary>
    public int MaxGeneratorPurchased { get; private set; }

    /// <summary>
    /// Highest index of a purchased generator list, saved under "MaxCasinoPurchased".
    /// </summary>
    public int MaxGeneratorListPurchased { get; private set; }

    /// <summary>
    /// Per-topic upgrade totals. Profit and Count add up upgrade rewards, while Speed counts speed
    /// upgrades and is read back by GetMultiplier as a power of two, so its reset value 0 means a
    /// factor of 1.
    /// </summary>
    public class GeneratorMultiplier
    {
        public double Profit { get; set; }
        public double Speed { get; set; }
        public double Count { get; set; }

        public void Reset()
        {
            Profit = 0;
            Speed = 0;
            Count = 0;
        }
    }

    // An array for multipliers for each of the 10 topics
    private GeneratorMultiplier[] m_multipliers = new GeneratorMultiplier[10];
    // An array for each of the generator lists
    private CurrencyGeneratorList[] m_generatorLists = new CurrencyGeneratorList[6];
    // An array for each generator
    private CurrencyGenerator[] m_generators = new CurrencyGenerator[60];

    /// <summary>
    /// Reused by GetPurchaseGeneratorLists, which clears and refills it on each call, so a list
    /// returned earlier changes when the method runs again.
    /// </summary>
    private List<CurrencyGeneratorList> m_purchasedGeneratorLists = new List<CurrencyGeneratorList>();

    // For management of levels across generators
    private List<GeneratorLevel> m_levels = new List<GeneratorLevel>();

    // For capping time in the background
    private bool m_applicationActive = true;

    /// <summary>
    /// Per-rarity environment bonus; the constructor's Bronze, 1 and 1 give neutral factors for any
    /// rarity that the data never sets.
    /// </summary>
    public class RarityBonus
    {
        public RarityBonus()
        {
            Rarity = ClickerConstants.Rarity.Bronze;
            TotalMultiplier = 1;
            DeltaMultiplier = 1;
        }
        public ClickerConstants.Rarity Rarity { get; set; }
        public double TotalMultiplier { get; set; }
        public double DeltaMultiplier { get; set; }
    }
    // For management of the environment rarity bonus
    private RarityBonus m_rarityBonusBronze = new RarityBonus();
    private RarityBonus m_rarityBonusSilver = new RarityBonus();
    private RarityBonus m_rarityBonusGold = new RarityBonus();
    private RarityBonus m_rarityBonusPlatinum = new RarityBonus();

    /// <summary>
    /// Raised after any upgrade changes a multiplier.
    /// </summary>
    public Action OnMultiplierChanged;
    /// <summary>
    /// Raised through OnCurrencyGeneratorPurchased with the generator just bought.
    /// </summary>
    public Action<CurrencyGenerator> OnCurrencyGeneratorPurchasedEvent;

    /// <summary>
    /// Allocates every multiplier, list and generator once; later loads and resets fill these
    /// objects in place, and list i receives its own index.
    /// </summary>
    void Awake()
    {
        for (int i = 0; i < m_multipliers.Length; i++)
        {
            m_multipliers[i] = new GeneratorMultiplier();
        }

        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            m_generatorLists[i] = new CurrencyGeneratorList(this, i);
        }

        for (int i = 0; i < m_generators.Length; ++i)
        {
            m_generators[i] = new CurrencyGenerator(this);
        }
    }

    void Update()
    {
        // When unfocused or not fully loaded, no time is added; unscaled delta keeps generators
        // running at real speed even if Time.timeScale changes.
        if (!m_applicationActive || !m_dataLoaded || !m_profileLoaded)
        {
            return;
        }

        AddTime(Time.unscaledDeltaTime);
    }

    void OnApplicationFocus(bool focused)
    {
        Log.Debug("OnApplicationFocus: " + focused);
        // While unfocused, Update skips AddTime, so time spent in the background is never fed to
        // generators.
        m_applicationActive = focused;

        if (m_applicationActive)
        {
            // BUGFIX: Removed the time while we were in the background - recalculate our timer bases
            // to start fresh
            for (int i = 0; i < m_generators.Length; ++i)
            {
                if (m_generators[i] != null)
                {
                    m_generators[i].RecalculateTimers();
                }
            }
        }
    }

    /// <summary>
    /// Passes the same elapsed seconds to each of the 60 generators; as a public method it can also
    /// advance time outside Update.
    /// </summary>
    public void AddTime(float time)
    {
        for (int i = 0; i < m_generators.Length; ++i)
        {
            m_generators[i].Update(time);
        }
    }

    /// <summary>
    /// A fresh profile counts as loaded at once, and then generators, lists and multipliers return
    /// to their starting state.
    /// </summary>
    public void OnNewProfile()
    {
        m_profileLoaded = true;
        ResetData();
    }

    public void ResetData()
    {
        // The loop starts at 1, so list 0 keeps its state; GetPurchaseState treats list 0 as
        // purchased regardless.
        for (int i = 1; i < m_generatorLists.Length; ++i)
        {
            m_generatorLists[i].ResetData(); 
        }

        for (int i = 0; i < m_generators.Length; ++i )
        {
            m_generators[i].ResetData();
        }

        for (int i = 0; i < m_multipliers.Length; i++)
        {
            m_multipliers[i].Reset();
        }

        // MaxGeneratorPurchased and MaxGeneratorListPurchased are not reset here.
        NumGeneratorsUnlocked = 0;
    }

    /// <summary>
    /// Makes each generator fire its data-changed event so listeners can re-read current values.
    /// </summary>
    public void Refresh()
    {
        for (int i = 0; i < m_generators.Length; ++i)
        {
            m_generators[i].FireOnDataChangedEvent();
        }
    }

    /// <summary>
    /// Initialise the generator with the game Data which describes the generator balance
    /// state. The data is tokenized from the server's return during "On Init Success".
    /// </summary>
    /// <param name="gameData"></param>
    public void LoadCurrencyGeneratorData(List<object> gameData)
    {
        if (gameData != null)
        {
            // A size mismatch is only logged: rows beyond 60 are ignored, and generators without a
            // row keep whatever data they had.
            if (gameData.Count != m_generators.Length)
            {
                Debug.LogError("Unequal number of rows in generator game data. Expecting " + m_generators.Length + ", got " + gameData.Count);
            }

            for (int i = 0; i < gameData.Count; ++i )
            {
                Dictionary<string, object> row = gameData[i] as Dictionary<string, object>;

                // Rows that are not dictionaries are skipped, leaving that generator unchanged.
                if (row != null)
                {
                    if (i < m_generators.Length)
                    {
                        m_generators[i].SetData(row);
                    }
                }
            }
        }

        // Now populate the generator lists
        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            m_generatorLists[i].PopulateGenerators();
        }

        // Now populate the generators
        for (int i = 0; i < m_generators.Length; ++i)
        {
            m_generators[i].PopulateGeneratorList();
        }

        // Set even when gameData was null, after lists have filled their generators and each
        // generator has picked up its list; Update can start once a profile is also loaded.
        m_dataLoaded = true;
    }

    /// <summary>
    /// Initialise the generator listswith the game Data which describes the generator balance
    /// state. The data is tokenized from the server's return during "On Init Success".
    /// </summary>
    /// <param name="gameData"></param>
    public void LoadGeneratorListData(List<object> gameData)
    {
        if (gameData != null)
        {
            // Only logged; the loop bound takes the smaller of the two counts, so surplus rows are
            // dropped and lists without a row stay unchanged.
            if (gameData.Count != m_generatorLists.Length)
            {
                Debug.LogError("Unequal number of rows in generator list game data. Expecting " + m_generatorLists.Length + ", got " + gameData.Count);
            }

            for (int i = 0; i < m_generatorLists.Length && i < gameData.Count; ++i)
            {
                Dictionary<string, object> row = gameData[i] as Dictionary<string, object>;

                if (row != null)
                {
                    m_generatorLists[i].SetData(row);
                }
            }
        }
    }

    /// <summary>
    /// Rows are appended to any levels already loaded, then the whole table is sorted by Level so
    /// GetLevel and GetLevelForCount can work by position.
    /// </summary>
    public void LoadGameLevelData(List<object> levelData)
    {
        if (levelData != null)
        {
            for (int i = 0; i < levelData.Count; ++i)
            {
                Dictionary<string, object> row = levelData[i] as Dictionary<string, object>;
                if (row != null)
                {
                    GeneratorLevel level = new GeneratorLevel();
                    level.LoadData(row);
                    m_levels.Add(level);
                }
            }
        }

        // Ascending Level order; GetLevelForCount also expects XP to rise with Level in this
        // order.
        m_levels.Sort(delegate (GeneratorLevel a, GeneratorLevel b)
        {
            return a.Level.CompareTo(b.Level);
        });
    }



    /// <summary>
    /// Each valid row builds a fresh RarityBonus and replaces the stored one for its rarity, so a
    /// later row for the same rarity wins. A row whose Rarity is missing or unparsable keeps the
    /// Bronze default and so replaces the Bronze bonus; any missing multiplier stays at 1.
    /// </summary>
    public void LoadEnvironmentMultiplierData(List<object> gameData)
    {
        if (gameData != null)
        {
            for (int i = 0; i < gameData.Count; ++i)
            {
                Dictionary<string, object> row = gameData[i] as Dictionary<string, object>;

                if (row != null)
                {
                    RarityBonus rarityBonus = new RarityBonus();

                    ClickerConstants.Rarity currentRarity;
                    if (row.ContainsKey("Rarity") && ClickerHelpers.TryParseEnum<ClickerConstants.Rarity>(row["Rarity"].ToString(), out currentRarity))
                    {
                        rarityBonus.Rarity = currentRarity;
                    }
                    if (row.ContainsKey("TotalMultiplier"))
                    {
                        rarityBonus.TotalMultiplier = Convert.ToDouble(row["TotalMultiplier"]);
                    }
                    if (row.ContainsKey("DeltaMultiplier"))
                    {
                        rarityBonus.DeltaMultiplier = Convert.ToDouble(row["DeltaMultiplier"]);
                    }

                    switch (rarityBonus.Rarity)
                    {
                        case ClickerConstants.Rarity.Bronze: { m_rarityBonusBronze = rarityBonus; break; }
                        case ClickerConstants.Rarity.Silver: { m_rarityBonusSilver = rarityBonus; break; }
                        case ClickerConstants.Rarity.Gold: { m_rarityBonusGold = rarityBonus; break; }
                        case ClickerConstants.Rarity.Platinum: { m_rarityBonusPlatinum = rarityBonus; break; }
                    }
                }

            }
        }



    }


    //Save and Load State

    public Dictionary<string, object> CurrencyGeneratorsToDictionary()
    {
        // "CasinoObjectsData" holds one dictionary per list, in index order, each with a
        // "LevelUpObjects" dictionary that the list's generators write themselves into;
        // "MaxGeneratorPurchased" sits beside it.
        Dictionary<string, object> data = new Dictionary<string, object>();

        List<object> listData = new List<object>();

        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            Dictionary<string, object> subDataOuter = new Dictionary<string, object>();
            // A new inner dictionary per list, so generators from different lists never share
            // keys.
            Dictionary<string, object> subDataInner = new Dictionary<string, object>();

            for (int j = 0; j < m_generatorLists[i].NumGenerators; ++j)
            {
                CurrencyGenerator currencyGenerator = m_generatorLists[i].GetGenerator(j);
                currencyGenerator.ToDictionary(subDataInner);
            }

            subDataOuter.Add("LevelUpObjects", subDataInner);

            listData.Add(subDataOuter);
        }

        data.Add("CasinoObjectsData", listData);

        data.Add("MaxGeneratorPurchased", MaxGeneratorPurchased);

        return data;
    }

    // Load State
    public void CurrencyGeneratorsFromDictionary(Dictionary<string, object> data)
    {
        // Reset multipliers

        for (int j = 0; j < m_multipliers.Length; ++j)
        {
            m_multipliers[j].Reset();
        }

        // Position in the saved list is used as the list index, so the saved order must match
        // m_generatorLists and hold at most 6 entries.
        object subObject;
        if (data.TryGetValue("CasinoObjectsData", out subObject))
        {
            List<object> subList = subObject as List<object>;
            if (subList != null)
            {
                for (int sectorIndex = 0; sectorIndex < subList.Count; ++sectorIndex)
                {
                    object o = subList[sectorIndex];

                    Dictionary<string, object> subData;
                    if ((subData = o as Dictionary<string, object>) != null)
                    {
                        if (subData.TryGetValue("LevelUpObjects", out subObject))
                        {
                            Dictionary<string, object> subData2 = subObject as Dictionary<string, object>;
                            if (subData2 != null)
                            {
                                foreach (var kvp in subData2)
                                {
                                    //The key was saved as an int parsed from "GeneratorType_X" there X was the index of the generator in the enum type.
                                    //Workaround for C# treating enums as ints isn't working with this dictionary.
                                    //So use the index.
                                    CurrencyGenerator gen = m_generatorLists[sectorIndex].GetGenerator(kvp.Key);
                                    // A key for which GetGenerator finds nothing is ignored.
                                    if (gen != null)
                                    {
                                        gen.FromDictionary(kvp.Value as Dictionary<string, object>);
                                    }
                                }
                            }

                        }
                    }
                }
            }
        }

        // A missing key keeps the current value.
        if (data.TryGetValue("MaxGeneratorPurchased", out subObject))
        {
            MaxGeneratorPurchased = Convert.ToInt32(subObject);
        }

        // Update rarity bonus after loading generators
        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            // Runs only after all saved generator state has been read, so each list works from the
            // loaded generators.
            m_generatorLists[i].UpdateRarityBonus(true);
        }

        m_profileLoaded = true;

        // Done last because the count depends on the purchase flags of both lists and generators.
        UpdateNumGeneratorsUnlocked();

    }

    /// <summary>
    /// Purchase flags are saved as "True"/"False" strings in list index order, which
    /// Convert.ToBoolean reads back. As a side effect, MaxGeneratorListPurchased is raised to the
    /// highest purchased index: with lists 0, 1 and 3 purchased it becomes 3.
    /// </summary>
    public Dictionary<string, object> GeneratorListsToDictionary()
    {
        Dictionary<string, object> dict = new Dictionary<string, object>();

        List<object> purchasedArray = new List<object>();
        List<object> everPurchasedArray = new List<object>();

        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            bool purchased = m_generatorLists[i].IsPurchased;
            bool everPurchased = m_generatorLists[i].EverPurchased;

            purchasedArray.Add(purchased.ToString());
            everPurchasedArray.Add(everPurchased.ToString());

            if (purchased)
            {
                MaxGeneratorListPurchased = Mathf.Max(MaxGeneratorListPurchased, i);
            }
        }

        dict.Add("Purchased", purchasedArray);
        dict.Add("EverPurchased", everPurchasedArray);
        dict.Add("MaxCasinoPurchased", MaxGeneratorListPurchased);

        return dict;
    }

    /// <summary>
    /// Reads the saved maximum first, then may raise it from the purchase flags. Each flag list is
    /// applied by position and must not be longer than the 6 lists; a missing key leaves those
    /// flags unchanged.
    /// </summary>
    public void GeneratorListsFromDictionary(Dictionary<string,object> data)
    {
        object subObject;

        if (data.TryGetValue("MaxCasinoPurchased", out subObject))
        {
            MaxGeneratorListPurchased = Convert.ToInt32(subObject);
        }

        if (data.TryGetValue("Purchased", out subObject))
        {
            List<object> subList = subObject as List<object>;
            for(int i = 0; i < subList.Count; ++i)
            {
                m_generatorLists[i].IsPurchased = Convert.ToBoolean(subList[i]);
                if (m_generatorLists[i].IsPurchased)
                {
                    MaxGeneratorListPurchased = Mathf.Max(MaxGeneratorListPurchased, i);
                }
            }
        }

        if (data.TryGetValue("EverPurchased", out subObject))
        {
            // Added Ever Purchased as a new field on the json
            List<object> subList = subObject as List<object>;
            for (int i = 0; i < subList.Count; ++i)
            {
                m_generatorLists[i].EverPurchased = Convert.ToBoolean(subList[i]);
            }
        }
    }

    /// <summary>
    /// Generators at locations with no incident are switched on; those with an incident keep their
    /// current IsActive value.
    /// </summary>
    public void OnIncidentsLoaded()
    {
        IncidentsManager incidentsManager = IncidentsManager.Instance;

        for (int i = 0; i < m_generators.Length; ++i)
        {
            Incident incident = incidentsManager.GetIncidentForLocation(m_generators[i].GeneratorListIndex, (int)m_generators[i].ItemTopic);
            if (incident == null)
            {
                // There is no incident here, so force enable it.
                // This will handle any off-by-one case whereby we didn't save the 'IsActive' state on a new incident
                // for a current profile.
                if (!m_generators[i].IsActive)
                {
                    m_generators[i].IsActive = true;
                }
            }

        }

    }

    public List<CurrencyGeneratorList> GetPurchaseGeneratorLists()
    {
        m_purchasedGeneratorLists.Clear();
        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            if (m_generatorLists[i].IsPurchased)
            {
                m_purchasedGeneratorLists.Add(m_generatorLists[i]);
            }
        }

        return m_purchasedGeneratorLists;
    }

    /// <summary>
    /// Returns null for an index outside 0 to 5.
    /// </summary>
    public CurrencyGeneratorList GetGeneratorList(int i)
    {
        if (0 <= i && i < m_generatorLists.Length)
        {
            return m_generatorLists[i];
        }

        return null;
    }

    /// <summary>
    /// List 0 is always Purchased. For a later list, the state depends on whether it can be bought
    /// and whether the previous list is owned: list 2 purchasable with list 1 not owned gives
    /// PurchasableInvisible, and list 2 not purchasable with list 1 owned gives
    /// NotPurchasableVisible. The index must be 0 to 5.
    /// </summary>
    public CurrencyGeneratorList.PurchaseState GetPurchaseState(int index)
    {
        CurrencyGeneratorList currentList = GetGeneratorList(index);

        if (index == 0 || currentList.IsPurchased)
        {
            return CurrencyGeneratorList.PurchaseState.Purchased;
        }
        else if (index >= 1 && currentList.IsPurchaseable)
        {
            CurrencyGeneratorList previousList = m_generatorLists[index - 1];

            if (previousList.IsPurchased)
            {
                return CurrencyGeneratorList.PurchaseState.PurchasableVisible;
            }
            else
            {
                return CurrencyGeneratorList.PurchaseState.PurchasableInvisible;
            }
        }
        else if (index >= 1 && !currentList.IsPurchaseable)
        {
            CurrencyGeneratorList previousList = m_generatorLists[index - 1];

            if (previousList.IsPurchased)
            {
                return CurrencyGeneratorList.PurchaseState.NotPurchasableVisible;
            }
        }

        return CurrencyGeneratorList.PurchaseState.NotPurchasableInvisible;
    }

    public CurrencyGenerator GetGenerator(int sectorIndex, int roomIndex)
    {
        // Generators are stored ten per list, so sector 2, room 3 maps to index 23; roomIndex must
        // be 0 to 9 and sectorIndex 0 to 5, or the index lands in another list or outside the
        // array.
        int generatorIndex = (sectorIndex * 10) + roomIndex;

        return m_generators[generatorIndex];
    }

    /// <summary>
    /// Sums unlocked generators over all lists and raises MaxGeneratorPurchased if the new total is
    /// higher; it never lowers it.
    /// </summary>
    public void UpdateNumGeneratorsUnlocked()
    {
        int unlocked = 0;
        for (int i = 0; i < m_generatorLists.Length; ++i)
        {
            unlocked += GetNumGeneratorsUnlocked(i);
        }

        NumGeneratorsUnlocked = unlocked;
        MaxGeneratorPurchased = Mathf.Max(MaxGeneratorPurchased, NumGeneratorsUnlocked);
    }

    /// <summary>
    /// Counts purchased generators only when the list itself is purchased; an unpurchased list or
    /// an out-of-range sector gives 0.
    /// </summary>
    public int GetNumGeneratorsUnlocked(int sector)
    {
        int unlocked = 0;
        if (0 <= sector && sector < m_generatorLists.Length)
        {
            CurrencyGeneratorList list = m_generatorLists[sector];
            if (list.IsPurchased)
            {
                for (int i = 0; i < list.NumGenerators; ++i)
                {
                    if (list.GetGenerator(i).IsPurchased)
                    {
                        ++unlocked;
                    }
                }
            }
        }

        return unlocked;
    }

    /// <summary>
    /// Adds the CurrentCount of each purchased generator as a double and truncates the total to
    /// int.
    /// </summary>
    public int GetTotalGeneratorsCount()
    {
        double count = 0;
        for (int i = 0; i < m_generators.Length; ++i)
        {
            if (m_generators[i].IsPurchased)
            {
                count += m_generators[i].CurrentCount;
            }
        }

        return (int)count;
    }

    /// <summary>
    /// The total earned for all generators owned by the player in total seconds.
    /// This is useful during user log on calculations. 
    /// </summary>
    /// <param name="totalSeconds"></param>
    /// <returns></returns>
    public double AmountEarned(double totalSeconds, bool includeRemainder)
    {
        // Sums each generator's own AmountEarned over the same span; unlike TotalValuePerSecond,
        // this loop does not filter on IsPurchased.
        double amountEarned = 0;

        // Total each generator's contribution
        for (int i = 0; i < m_generators.Length; ++i)
        {
            amountEarned += m_generators[i].AmountEarned(totalSeconds, includeRemainder);
        }

        return amountEarned;
    }

    /// <summary>
    /// Returns the first match in array order, so lower lists and rooms win; null when no purchased
    /// generator in a purchased list has reached the level.
    /// </summary>
    public CurrencyGenerator GetCurrencyGeneratorWithLevel(int level)
    {
        for (int i = 0; i < m_generators.Length; ++i)
        {
            CurrencyGeneratorList generatorList = m_generators[i].GeneratorList;
            if (generatorList != null && generatorList.IsPurchased 
                && m_generators[i].IsPurchased && m_generators[i].CurrentLevel.Level >= level)
            {
                return m_generators[i];
            }
        }

        return null;
    }

    /// <summary>
    /// True as soon as one purchased generator is in super speed; unpurchased ones are ignored.
    /// </summary>
    public bool IsAnyGameSuperSpeed
    {
        get
        {
            for (int i = 0; i < m_generators.Length; ++i)
            {
                if (m_generators[i].IsPurchased && m_generators[i].IsSuperSpeed)
                {
                    return true;
                }
            }

            return false;
        }
    }

    /// <summary>
    /// Sum of ValuePerSecond over purchased generators only.
    /// </summary>
    public double TotalValuePerSecond()
    {
        double valuePerSecond = 0;
        for (int i = 0; i < m_generators.Length; ++i)
        {
            if (m_generators[i].IsPurchased)
            {
                valuePerSecond += m_generators[i].ValuePerSecond;
            }
        }

        return valuePerSecond;
    }

    /// <summary>
    /// Indexes by position in the sorted table, not by Level value, so the two match only when
    /// levels are numbered from 0 without gaps.
    /// </summary>
    public GeneratorLevel GetLevel(int level)
    {
        return m_levels[level];
    }

    /// <summary>
    /// Walks from the highest level down and returns the first whose XP threshold the count
    /// reaches: with thresholds 0, 25 and 50, a count of 30 gives the second level. A count below
    /// every threshold falls back to the first level, and at least one level must be loaded.
    /// </summary>
    public GeneratorLevel GetLevelForCount(int count)
    {
        for (int i = m_levels.Count - 1; i >= 0; --i)
        {
            if (count >= m_levels[i].XP) return m_levels[i];
        }

        return m_levels[0];
    }

    /// <summary>
    /// Any rarity outside the four handled ones uses the Bronze bonus.
    /// </summary>
    public void GetEnvironmentMultiplier(ClickerConstants.Rarity rarity, out double totalMultiplier, out double deltaMultiplier)
    {
        switch (rarity)
        {
            case ClickerConstants.Rarity.Bronze:
                totalMultiplier = m_rarityBonusBronze.TotalMultiplier;
                deltaMultiplier = m_rarityBonusBronze.DeltaMultiplier;
                break;
            case ClickerConstants.Rarity.Silver:
                totalMultiplier = m_rarityBonusSilver.TotalMultiplier;
                deltaMultiplier = m_rarityBonusSilver.DeltaMultiplier;
                break;
            case ClickerConstants.Rarity.Gold:
                totalMultiplier = m_rarityBonusGold.TotalMultiplier;
                deltaMultiplier = m_rarityBonusGold.DeltaMultiplier;
                break;
            case ClickerConstants.Rarity.Platinum:
                totalMultiplier = m_rarityBonusPlatinum.TotalMultiplier;
                deltaMultiplier = m_rarityBonusPlatinum.DeltaMultiplier;
                break;
            default:
                totalMultiplier = m_rarityBonusBronze.TotalMultiplier;
                deltaMultiplier = m_rarityBonusBronze.DeltaMultiplier;
                break;
        }
    }

    public void UpgradePurchased(IListItem upgrade)
    {
        SetMultipliers(upgrade.ItemTopic, upgrade.UpgradeType, upgrade.Reward);
    }

    void SetMultipliers(ClickerConstants.TopicType topic, ClickerConstants.UpgradeType upgrade, double bonus)
    {
        if (topic == ClickerConstants.TopicType.All)
        {
            // If 'All' we need to go through multipliers for each topic.
            for (int i = 0; i < m_multipliers.Length; ++i)
            {
                SetMultiplier(i, upgrade, bonus);
            }
        }
        else
        {
            SetMultiplier((int)topic, upgrade, bonus);
        }

        // Inform listeners that multipliers have changed. At time of writing the only use this had is that the 'Available Generators' bar graph would update
        if (OnMultiplierChanged != null)
        {
            OnMultiplierChanged();
        }
    }

    /// <summary>
    /// Speed ignores bonus and always adds one step; Profit and Game add the reward to the topic's
    /// running total, and other upgrade types change nothing.
    /// </summary>
    void SetMultiplier(int topic, ClickerConstants.UpgradeType upgrade, double bonus)
    {
        switch (upgrade)
        {
            case ClickerConstants.UpgradeType.Profit:
                m_multipliers[topic].Profit += bonus;
                break;
            case ClickerConstants.UpgradeType.Speed:
                // First speed upgrade sets to double speed is 1, doubling each upgrade
                m_multipliers[topic].Speed += 1;
                break;
            case ClickerConstants.UpgradeType.Game:
                m_multipliers[topic].Count += bonus;
                break;
        }
    }

    /// <summary>
    /// Speed is returned as 2 raised to the number of speed upgrades, so 0 upgrades give 1 and 3
    /// upgrades give 8. Profit and Game return their summed rewards, which start at 0, and other
    /// upgrade types return 0.
    /// </summary>
    public double GetMultiplier(ClickerConstants.TopicType topic, ClickerConstants.UpgradeType upgrade)
    {
        if(upgrade == ClickerConstants.UpgradeType.Profit)
        {
            return m_multipliers[(int)topic].Profit;
        }
        else if(upgrade == ClickerConstants.UpgradeType.Speed)
        {
            double temp = m_multipliers[(int)topic].Speed;
            return Mathf.Pow(2, (float)temp);
        }
        else if (upgrade == ClickerConstants.UpgradeType.Game)
        {
            return m_multipliers[(int)topic].Count;
        }

        return 0;
    }

    public void OnCurrencyGeneratorPurchased(CurrencyGenerator generator)
    {
        if (OnCurrencyGeneratorPurchasedEvent != null)
        {
            OnCurrencyGeneratorPurchasedEvent(generator);
        }
    }

    /// <summary>
    /// Count the number of currency generators that are of the given rarity or above.
    /// </summary>
    /// <param name="rarity"></param>
    /// <returns></returns>
    public int CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity rarity, int generatorIndex, bool includeHigherRarity)
    {
        // With includeHigherRarity false, only exact matches count; with true, every generator
        // whose rarity compares greater than or equal in the enum's order counts. generatorIndex
        // selects a list, not a single generator.
        int numGenerators = m_generatorLists[generatorIndex].NumGenerators;
        int count = 0;
        for (int i = 0; i < numGenerators; ++i)
        {
            if (m_generatorLists[generatorIndex].GetGenerator(i).CurrentLevel.Rarity == rarity && !includeHigherRarity)
            {
                count += 1;
            }
            else if (m_generatorLists[generatorIndex].GetGenerator(i).CurrentLevel.Rarity >= rarity)
            {
                if (includeHigherRarity)
                {
                    count += 1;
                }
            }
        }
        return count;
    }
}
