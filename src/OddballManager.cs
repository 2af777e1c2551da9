using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;
using MelriLor.FenbeLio;
using MelriLor.FenbeLio.Services;

/// <summary>
/// Owns the Roomies (oddballs): the list indexed by oddball ID, the perks they grant, the gatcha
/// state, and the events fired when one is gained or lost.
/// </summary>
public class OddballManager : MonoBehaviour
{
    private const string c_stepMessage = "Step 10 of 19: oddballs: OddballManager, OddballPool, OddballPerksManager";

    private static OddballManager s_instance;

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

    public bool IsAllUnlocked()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public bool IsAllUnlockedUpToEnvironment()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public bool AreAllPriorOddballsUnlocked(Oddball oddball)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void AddOddball(Oddball oddball)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Run as a coroutine after a Facebook login, a doomsday reset or a welcome back: publishes the
    /// investors, resets and lifetime earnings that friends read from the player's public state.
    /// Nothing is sent while no online user is signed in.
    /// </summary>
    public IEnumerator UpdateUserState()
    {
        FenbeLioManager fenbelio = Singleton<TIRPCubedManager>.Instance.FenbeLioManager;
        UserService users = fenbelio != null ? fenbelio.GetService<UserService>() : null;
        if (users == null || users.CurrentUser == null)
        {
            yield break;
        }

        ClickerGameController game = ClickerGameController.Instance;
        Dictionary<string, object> state = new Dictionary<string, object>();
        state.Add("investors", InvestorManager.Instance.CurrentInvestorTotal.ToString());
        state.Add("resets", game.LifeTimeResets.ToString());
        state.Add("earnings", game.LifeTimeEarnings.ToString());
        yield return fenbelio.GetService<PublicUserStateService>().SetCurrentUserState(JSON.Serialise(state)).Wait();
    }

    /// <summary>
    /// The art behind OddballData.Resource and OddballData.Sprite, looked up by resource name.
    /// </summary>
    public class OddballResources
    {
        public Character GetDefinition(string resourceName)
        {
            throw new System.NotImplementedException(c_stepMessage);
        }

        public Sprite GetSprite(string resourceName)
        {
            throw new System.NotImplementedException(c_stepMessage);
        }
    }
}
