using UnityEngine;

/// <summary>
/// Tuning numbers of the game scene, set on the scene object: the investor bonus a round starts
/// with, the wait between welcome-back videos and how long an ad boost lasts.
/// </summary>
public class SettingsManager : MonoBehaviour
{
    //Statics

    private static SettingsManager s_instance;

    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached; stays null while no manager is in the
    /// scene.
    /// </summary>
    public static SettingsManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<SettingsManager>();
            }

            return s_instance;
        }
    }

    /// <summary>
    /// Bonus per investor before any perk is applied; InvestorManager resets to it.
    /// </summary>
    public double StartingInvestorBonus;

    /// <summary>
    /// Seconds before the welcome-back video can be offered again.
    /// </summary>
    public float WelcomeBackVideoCooldown;

    /// <summary>
    /// Minutes an ad boost lasts once granted.
    /// </summary>
    public float AdBoostExpirationMinutes;
}
