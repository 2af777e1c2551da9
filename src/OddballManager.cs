using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;
using UnityEngine;

/// <summary>
/// Owns the Roomies (oddballs): the list indexed by oddball ID, the perks they grant, the gatcha
/// state, and the events fired when one is gained or lost.
/// </summary>
public class OddballManager : MonoBehaviour
{
    private static OddballManager s_instance;

    /// <summary>
    /// Gold one gatcha spin costs.
    /// </summary>
    public int GatchaCost;

    private List<Oddball> m_oddballs = new List<Oddball>();
    private OddballPerksManager m_perksManager = new OddballPerksManager();
    private OddballResources m_resources = new OddballResources();

    /// <summary>
    /// Fired for each oddball won from the gatcha; the argument says whether it was a duplicate.
    /// </summary>
    public System.Action<bool> OnOddballGatched;
    public System.Action<Oddball> OnOddballAdded;
    public System.Action<Oddball> OnOddballRemoved;

    /// <summary>
    /// Lazy lookup: stays null while no OddballManager is in the scene, so callers may wait on it.
    /// </summary>
    public static OddballManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<OddballManager>();
            }
            return s_instance;
        }
    }

    public OddballPerksManager PerksManager
    {
        get { return m_perksManager; }
    }

    /// <summary>
    /// Indexed by oddball ID; callers check the ID against Count before indexing.
    /// </summary>
    public List<Oddball> Oddballs
    {
        get { return m_oddballs; }
    }

    /// <summary>
    /// Looks up the character definitions and sprites named in the oddball game data.
    /// </summary>
    public OddballResources Resources
    {
        get { return m_resources; }
    }

    /// <summary>
    /// True while a gatcha spin is awarding an oddball.
    /// </summary>
    public bool GatchaActive { get; private set; }

    /// <summary>
    /// The oddball that lives in the given environment and room, or null when none does.
    /// </summary>
    public Oddball GetOddballForRoom(int environment, int room)
    {
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && oddball.IsValid && oddball.Data.Environment == environment && (int)oddball.Data.Room == room)
            {
                return oddball;
            }
        }
        return null;
    }

    /// <summary>
    /// unique: the different oddballs owned; total: how many there are to collect.
    /// </summary>
    public void GetUniqueOddballCount(out int unique, out int total)
    {
        unique = 0;
        total = 0;
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && oddball.IsValid)
            {
                total++;
                if (oddball.IsUnlocked)
                {
                    unique++;
                }
            }
        }
    }

    /// <summary>
    /// True when every oddball there is has been won.
    /// </summary>
    public bool IsAllUnlocked()
    {
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && oddball.IsValid && !oddball.IsUnlocked)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when every oddball of the environments bought so far has been won.
    /// </summary>
    public bool IsAllUnlockedUpToEnvironment()
    {
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && oddball.IsValid && !oddball.IsUnlocked && IsEnvironmentReached(oddball.Data.Environment))
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// True when every oddball with a lower ID than the given one has been won.
    /// </summary>
    public bool AreAllPriorOddballsUnlocked(Oddball oddball)
    {
        for (int i = 0; i < oddball.OddballID && i < m_oddballs.Count; i++)
        {
            Oddball prior = m_oddballs[i];
            if (prior != null && prior.IsValid && !prior.IsUnlocked)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Gives the player one more of the oddball; the first one also brings its perk.
    /// </summary>
    public void AddOddball(Oddball oddball)
    {
        oddball.NumOwned++;
        if (oddball.NumOwned == 1)
        {
            if (OnOddballAdded != null)
            {
                OnOddballAdded(oddball);
            }
            if (m_perksManager.OnPerkAdded != null)
            {
                m_perksManager.OnPerkAdded(m_perksManager, oddball);
            }
        }
    }

    /// <summary>
    /// Builds the oddballs from the game data table, each at the index of its OddballID.
    /// </summary>
    public void Setup(List<object> gameData)
    {
        m_oddballs.Clear();
        if (gameData == null)
        {
            return;
        }

        for (int i = 0; i < gameData.Count; i++)
        {
            Dictionary<string, object> row = gameData[i] as Dictionary<string, object>;
            if (row != null)
            {
                OddballData data = new OddballData();
                data.Setup(row, this);
                while (m_oddballs.Count <= data.Index)
                {
                    m_oddballs.Add(null);
                }
                m_oddballs[data.Index] = new Oddball(data.Index) { Data = data };
            }
        }
    }

    /// <summary>
    /// How many of each oddball the player owns, under the oddball's Key; unowned ones are left out.
    /// </summary>
    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> dic = new Dictionary<string, object>();
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && oddball.NumOwned > 0)
            {
                dic.Add(oddball.Key, oddball.NumOwned);
            }
        }
        return dic;
    }

    public void FromDictionary(Dictionary<string, object> data)
    {
        object value;
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball oddball = m_oddballs[i];
            if (oddball != null && data.TryGetValue(oddball.Key, out value))
            {
                oddball.NumOwned = Convert.ToInt32(value);
            }
        }
    }

    /// <summary>
    /// The hatch button: takes the gold and hatches an oddball. Nothing happens while a spin runs
    /// or when the gold falls short.
    /// </summary>
    public void OnGatchaClicked()
    {
        if (GatchaActive || !ClickerGameController.Instance.RemoveGold(GatchaCost))
        {
            return;
        }

        StartCoroutine(Gatcha());
    }

    /// <summary>
    /// Picks an oddball of the bought environments, weighted by GatchaProportion, adds it, saves
    /// and shows it in the result popup; the spin ends when the popup closes.
    /// </summary>
    private IEnumerator Gatcha()
    {
        GatchaActive = true;

        List<Oddball> pool = new List<Oddball>();
        int totalProportion = 0;
        for (int i = 0; i < m_oddballs.Count; i++)
        {
            Oddball candidate = m_oddballs[i];
            if (candidate != null && candidate.IsValid && candidate.Data.GatchaProportion > 0 && IsEnvironmentReached(candidate.Data.Environment))
            {
                pool.Add(candidate);
                totalProportion += candidate.Data.GatchaProportion;
            }
        }

        int pick = UnityEngine.Random.Range(0, totalProportion);
        Oddball oddball = pool[0];
        for (int i = 0; i < pool.Count; i++)
        {
            pick -= pool[i].Data.GatchaProportion;
            if (pick < 0)
            {
                oddball = pool[i];
                break;
            }
        }

        bool isDuplicate = oddball.IsUnlocked;
        AddOddball(oddball);
        SoundManager.Instance.PlaySoundType(isDuplicate ? ClickerSound.spaceBaseGatchaDuplicate : ClickerSound.spaceBaseGatchaCreate);
        ClickerAnalytics.Instance.ReportGatchaSpin(oddball.OddballID, isDuplicate, true);
        if (OnOddballGatched != null)
        {
            OnOddballGatched(isDuplicate);
        }

        ClickerGameController.Instance.SaveableActions++;
        ClickerGameController.Instance.SaveData(false);

        OddballUIResultPopup popup = SingletonInstance<PopupManager>.Instance.Get("OddballResultPopUp").GetComponent<OddballUIResultPopup>();
        yield return popup.OpenModalPopup(oddball, isDuplicate, false);

        GatchaActive = false;
    }

    private bool IsEnvironmentReached(int environment)
    {
        return CurrencyGeneratorManager.Instance.GetPurchaseState(environment) == CurrencyGeneratorList.PurchaseState.Purchased;
    }

    /// <summary>
    /// Run as a coroutine after a Facebook login, a doomsday reset or a welcome back: publishes the
    /// investors, resets and earnings that friends see. Skipped while no user is signed in.
    /// </summary>
    public IEnumerator UpdateUserState()
    {
        FenbeLioManager fenbelio = Singleton<TIRPCubedManager>.Instance.FenbeLioManager;
        UserService users = fenbelio.GetService<UserService>();
        if (users == null || users.CurrentUser == null)
        {
            yield break;
        }

        Dictionary<string, object> state = new Dictionary<string, object>();
        state.Add("investors", InvestorManager.Instance.CurrentInvestorTotal.ToString());
        state.Add("resets", ClickerGameController.Instance.LifeTimeResets.ToString());
        state.Add("earnings", ClickerGameController.Instance.LifeTimeEarnings.ToString());
        yield return fenbelio.GetService<PublicUserStateService>().SetCurrentUserState(JSON.Serialise(state)).Wait();
    }

    /// <summary>
    /// The art behind OddballData.Resource and OddballData.Sprite, looked up by resource name.
    /// </summary>
    public class OddballResources
    {
        public Character GetDefinition(string resourceName)
        {
            return UnityEngine.Resources.Load<Character>(resourceName);
        }

        public Sprite GetSprite(string resourceName)
        {
            return UnityEngine.Resources.Load<Sprite>(resourceName);
        }
    }
}
