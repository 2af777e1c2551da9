using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Spawns and tracks the tappable critters: the pests (presents) that drop prizes, the IVI drone
/// and the special enemy sent by remote config. Missions listen to its events.
/// </summary>
public class FairieManager : MonoBehaviour
{
    /// <summary>
    /// Seconds a prize's particles stay before they are removed.
    /// </summary>
    private const float c_particlesSeconds = 2f;

    private static FairieManager s_instance;

    /// <summary>
    /// The pests spawned over the rooms, one picked at random each time; their object names are the
    /// pest types the missions count.
    /// </summary>
    [Header("Templates")]
    public FairiePresent[] PresentTemplates;

    public IVIPresent IviTemplate;

    [Header("Particles")]
    public FairieParticles HitParticleTemplates;
    public FairieParticles DeathParticleTemplates;

    /// <summary>
    /// Extra multiplier the drone awards for a watched video, before any oddball perk bonus.
    /// </summary>
    [Header("IVI Drone")]
    public int IVIDroneMultiplierValue;

    /// <summary>
    /// How long, in seconds, the drone's extra multiplier lasts.
    /// </summary>
    public int IVIDroneMultiplierDuration;

    /// <summary>
    /// Seconds before the drone can be seen again after its popup is resolved.
    /// </summary>
    public double IVIDroneCooldownSeconds;

    /// <summary>
    /// Generators that must be unlocked before the drone appears.
    /// </summary>
    public int MinUnlocksForIviDrone;

    /// <summary>
    /// Pest type name and sector index of each squashed pest.
    /// </summary>
    public System.Action<string, int> PestDestroyed;

    /// <summary>
    /// Gold dropped by a squashed pest.
    /// </summary>
    public System.Action<double> GoldFromPest;

    /// <summary>
    /// A field rather than an event, since the drone popup raises it itself.
    /// </summary>
    public System.Action IviDroneDestroyed;

    /// <summary>
    /// Live presents in the order they were spawned.
    /// </summary>
    private List<FairiePresent> m_presents = new List<FairiePresent>();

    /// <summary>
    /// Templates of the special enemy from the remote payload; null when there is none.
    /// </summary>
    private List<GameObject> m_specialPresents;

    private IVIPresent m_drone;

    private SpecialEnemy m_specialEnemy;

    /// <summary>
    /// Settings from the game data's PresentSettings table: seconds between pests, seconds a pest
    /// stays, the most pests at once in a sector, and the seconds of the rooms' earnings a cash pest
    /// pays when its template leaves the amount at 0.
    /// </summary>
    private float m_spawnSeconds;
    private float m_aliveSeconds;
    private int m_maxPresents;
    private double m_cashSeconds;

    private float m_spawnTimer;
    private double m_specialEnemyTimer;

    /// <summary>
    /// Lazy lookup: stays null while no FairieManager is in the scene.
    /// </summary>
    public static FairieManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<FairieManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// Seconds between special enemy spawns; remote config sets it from minutes.
    /// </summary>
    public double SpecialEnemySpawnFrequency { get; set; }

    /// <summary>
    /// The sector the special enemy is in, or -1 while none is spawned.
    /// </summary>
    public int SpecialEnemySector { get; private set; } = -1;

    /// <summary>
    /// Keeps the special enemy templates; null removes the special enemy content.
    /// </summary>
    public void SetSpecialPresent(List<GameObject> presents)
    {
        m_specialPresents = presents;
    }

    /// <summary>
    /// Called by a present as it stops, so it is no longer tracked.
    /// </summary>
    public void RemovePresent(FairiePresent present)
    {
        m_presents.Remove(present);
        if (present == m_drone)
        {
            m_drone = null;
        }
        if (present == m_specialEnemy)
        {
            m_specialEnemy = null;
            SpecialEnemySector = -1;
        }
    }

    /// <summary>
    /// Reads the PresentSettings table (Key, Value rows); with no table no pests are spawned.
    /// </summary>
    public void LoadData(List<object> gameData)
    {
        if (gameData == null)
        {
            return;
        }

        for (int i = 0; i < gameData.Count; i++)
        {
            Dictionary<string, object> data = gameData[i] as Dictionary<string, object>;
            double value = Convert.ToDouble(data["Value"]);
            switch (data["Key"].ToString())
            {
                case "SpawnSeconds":
                    m_spawnSeconds = (float)value;
                    break;
                case "AliveSeconds":
                    m_aliveSeconds = (float)value;
                    break;
                case "MaxPresents":
                    m_maxPresents = (int)value;
                    break;
                case "CashSeconds":
                    m_cashSeconds = value;
                    break;
            }
        }
    }

    /// <summary>
    /// Once the game is playing: spawns a pest in the shown sector on its timer, the drone when it
    /// may be seen and a video is there to offer, and the special enemy on its timer; then moves
    /// everything spawned.
    /// </summary>
    private void Update()
    {
        ClickerGameController game = ClickerGameController.Instance;
        if (game == null || !game.GoodToGo)
        {
            return;
        }

        Sector sector = SingletonInstance<Sector>.Instance;
        m_spawnTimer += Time.deltaTime;
        if (m_spawnSeconds > 0 && m_spawnTimer >= m_spawnSeconds && CountPresents(sector.SectorIndex) < m_maxPresents)
        {
            m_spawnTimer = 0;
            SpawnPresent(PresentTemplates[UnityEngine.Random.Range(0, PresentTemplates.Length)], m_aliveSeconds);
        }

        // The video check comes last, so it is only asked once everything else lets the drone in.
        if (m_drone == null && sector.IviLocator.gameObject.activeInHierarchy &&
            CurrencyGeneratorManager.Instance.NumGeneratorsUnlocked >= MinUnlocksForIviDrone &&
            DateTime.Now >= game.IVIDroneNextSeen &&
            SingletonInstance<AdvertisingManager>.Instance.VideoAvailable)
        {
            m_drone = Instantiate(IviTemplate);
            m_drone.SetState(IVIState.Ready);
            m_drone.Initialise(this, sector.SectorIndex, 0f);
        }

        if (m_specialEnemy == null && m_specialPresents != null && m_specialPresents.Count > 0 && SpecialEnemySpawnFrequency > 0)
        {
            m_specialEnemyTimer += Time.deltaTime;
            if (m_specialEnemyTimer >= SpecialEnemySpawnFrequency)
            {
                m_specialEnemyTimer = 0;
                GameObject enemy = Instantiate(m_specialPresents[UnityEngine.Random.Range(0, m_specialPresents.Count)]);
                m_specialEnemy = enemy.GetComponent<SpecialEnemy>();
                SpecialEnemySector = sector.SectorIndex;
                sector.SpecialPresentLocator.gameObject.SetActive(true);
                m_specialEnemy.Initialise(this, SpecialEnemySector, 0f);
                Debug.Log("Special enemy " + enemy.name + " spawned in sector " + SpecialEnemySector);
            }
        }

        // A copy, since a present that stops removes itself from the list.
        List<FairiePresent> spawned = new List<FairiePresent>(m_presents);
        if (m_drone != null)
        {
            spawned.Add(m_drone);
        }
        if (m_specialEnemy != null)
        {
            spawned.Add(m_specialEnemy);
        }
        for (int i = 0; i < spawned.Count; i++)
        {
            spawned[i].UpdatePresent();
        }
    }

    private int CountPresents(int sector)
    {
        int count = 0;
        for (int i = 0; i < m_presents.Count; i++)
        {
            if (m_presents[i].SectorIndex == sector)
            {
                count++;
            }
        }
        return count;
    }

    private void SpawnPresent(FairiePresent template, float aliveTime)
    {
        FairiePresent present = Instantiate(template);
        present.Initialise(this, SingletonInstance<Sector>.Instance.SectorIndex, aliveTime);
        m_presents.Add(present);
        Debug.Log("Present " + template.name + " spawned in sector " + present.SectorIndex);
    }

    /// <summary>
    /// The first-spawned present still tracked in the given sector, or null when there is none.
    /// </summary>
    public FairiePresent GetEarliestSpawnedFairy(int sector)
    {
        for (int i = 0; i < m_presents.Count; i++)
        {
            FairiePresent present = m_presents[i];
            if (present != null && present.SectorIndex == sector)
            {
                return present;
            }
        }
        return null;
    }

    /// <summary>
    /// Destroys the object once the delay, in seconds, has passed.
    /// </summary>
    public void TimedDestroy(float delay, GameObject target)
    {
        StartCoroutine(DestroyAfter(delay, target));
    }

    private IEnumerator DestroyAfter(float delay, GameObject target)
    {
        yield return new WaitForSeconds(delay);
        if (target != null)
        {
            Destroy(target);
        }
    }

    /// <summary>
    /// Spawns the present the Presents1 tutorial asks the player to tap; it stays until tapped.
    /// </summary>
    public void CreatePresentForNUF()
    {
        SpawnPresent(PresentTemplates[0], float.MaxValue);
    }

    public void PlayFairieSound()
    {
        SoundManager.Instance.PlaySoundType(ClickerSound.critterKill);
    }

    /// <summary>
    /// Grants the present's prize and plays the given particles at the locator. Each call pays; the
    /// last tap of a present taking several pays finalTapMultiplier times, and only the last tap
    /// counts the pest as squashed.
    /// </summary>
    public void CreatePrize(FairiePresent present, FairieParticles particleTemplates, Transform locator, int sectorIndex)
    {
        ClickerGameController game = ClickerGameController.Instance;
        double amount = present.prizeAmount;
        if (present.prizeType == ClickerConstants.Prize.Cash && amount == 0)
        {
            amount = game.EarningsInTimePeriod(m_cashSeconds);
        }
        if (present.m_numTaps > 1 && present.IsFinalTap())
        {
            amount *= present.finalTapMultiplier;
        }

        switch (present.prizeType)
        {
            case ClickerConstants.Prize.Cash:
                game.AddCash(amount, true);
                break;
            case ClickerConstants.Prize.Shares:
                InvestorManager.Instance.AddSharesBonus(amount);
                break;
            case ClickerConstants.Prize.Gold:
                game.AddGold(amount);
                if (GoldFromPest != null)
                {
                    GoldFromPest(amount);
                }
                break;
        }

        if (present.IsFinalTap() && PestDestroyed != null)
        {
            PestDestroyed(present.name, sectorIndex);
        }

        CreateParticles(present.prizeType, particleTemplates, locator, sectorIndex, null);
    }

    /// <summary>
    /// Plays the particles for a prize kind at the locator, with an optional line of text. Nothing
    /// shows for a sector that is no longer on screen.
    /// </summary>
    public void CreateParticles(ClickerConstants.Prize prize, FairieParticles particleTemplates, Transform locator, int sectorIndex, string text)
    {
        Sector sector = SingletonInstance<Sector>.Instance;
        if (sectorIndex != sector.SectorIndex)
        {
            return;
        }

        FairieParticles particles = Instantiate(particleTemplates, sector.PresentParticlesContainer);
        particles.transform.position = locator.position;
        switch (prize)
        {
            case ClickerConstants.Prize.Cash:
                particles.PlayCashParticle();
                break;
            case ClickerConstants.Prize.Shares:
                particles.PlayShareParticle();
                break;
            case ClickerConstants.Prize.Gold:
                particles.PlayGoldParticle();
                break;
        }

        Text label = particles.GetComponentInChildren<Text>(true);
        if (label != null && !string.IsNullOrEmpty(text))
        {
            label.SetText(text);
        }

        TimedDestroy(c_particlesSeconds, particles.gameObject);
    }
}
