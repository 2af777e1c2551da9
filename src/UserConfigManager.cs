using System;
using UnityEngine;

/// <summary>
/// Per-player switches that override the normal unlock rules. Callers check Instance for null, so
/// a scene without this manager plays with the normal rules.
/// </summary>
public class UserConfigManager : MonoBehaviour
{
    /// <summary>
    /// One player's switches; all off by default.
    /// </summary>
    [Serializable]
    public class UserConfig
    {
        /// <summary>
        /// Opens the piggy bank and its gold on every upgrade, whatever the resets and tutorials.
        /// </summary>
        public bool EnablePiggybank;
    }

    //Statics

    private static UserConfigManager s_instance;

    /// <summary>
    /// Looked up lazily with FindObjectOfType and cached; stays null while no manager is in the
    /// scene, and the search repeats on each access until one is found.
    /// </summary>
    public static UserConfigManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<UserConfigManager>();
            }

            return s_instance;
        }
    }

    public UserConfig CurrentConfig = new UserConfig();
}
