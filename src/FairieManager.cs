using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Spawns and tracks the tappable critters: the pests (presents) that drop prizes, the IVI drone
/// and the special enemy sent by remote config. Missions listen to its events.
/// </summary>
public class FairieManager : MonoBehaviour
{
    private const string c_stepMessage = "Step 11 of 19: presents, drones, special enemies and room incidents: FairieManager, IncidentsManager";

    private static FairieManager s_instance;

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
    /// Spawns the present the Presents1 tutorial asks the player to tap.
    /// </summary>
    public void CreatePresentForNUF()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void PlayFairieSound()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Grants the present's prize and plays the given particles at the locator.
    /// </summary>
    public void CreatePrize(FairiePresent present, FairieParticles particleTemplates, Transform locator, int sectorIndex)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Plays the particles for a prize kind at the locator, with an optional line of text.
    /// </summary>
    public void CreateParticles(ClickerConstants.Prize prize, FairieParticles particleTemplates, Transform locator, int sectorIndex, string text)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }
}
