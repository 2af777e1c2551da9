/*
 * Project-wide settings asset, loaded lazily from a Resources asset named ProjectConfig, that
 * holds app identity fields and a list of sub-configs looked up by type.
 */
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core
{
    public class ProjectConfig : ScriptableObject
    {
        public List<ScriptableObject> Configs = new List<ScriptableObject>();

        public string AppName;
        public string AppShortName;
		public string BuildNumber;
		public string BuildTime;
        public string BuildBundleIdentifier;
        public string BuildVersion;
		public string iTunesApplicationIdentifier;
		public string GooglePlayProjectIdentifier;
        public List<string> Languages;

        public ScriptableObject GetConfig(System.Type type)
        {
            foreach(ScriptableObject config in Configs)
            {
                // Exact type match, so an entry whose type is a subclass of the requested type is
                // not returned, unlike the generic overload.
                if (config.GetType() == type)
                {
                    return config;
                }
            }

            return null;
        }

        public T GetConfig<T>() where T : ScriptableObject
        {
            foreach (ScriptableObject config in Configs)
            {
                // The is test also matches subclasses of T, so the first assignable entry in list
                // order wins.
                if (config is T){
                    return config as T;
                }
            }

            return null;
        }

        #region Singleton
        private static ProjectConfig s_instance;
        public static ProjectConfig Instance
        {
            get
            {
                // If the asset is missing, Load yields null, so this check repeats the load on
                // every access.
                if (s_instance == null)
                {
                    s_instance = Resources.Load("ProjectConfig") as ProjectConfig;
                }

                return s_instance;
            }
        } 
        #endregion
    }
}
