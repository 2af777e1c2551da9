using MelriLor.Core.Platform;
using MelriLor.Core.Storage;
using UnityEngine;

namespace MelriLor.Core
{
    /// <summary>
    /// Cross Platform API Wrapper - Application and Device Parameters.
    /// </summary>
    public class Parameters
    {
        public static readonly int  UnknownParamInt;
        public static readonly string UnknownParamString = "unknown";
        const string SessionCountKey = "param:sc";

        ParametersPlatform m_parameters;
        ProjectConfig m_projectConfig;

		protected Parameters()
		{
			if (m_projectConfig == null)
			{
				m_projectConfig = Resources.Load("ProjectConfig") as ProjectConfig;
			}

#if UNITY_EDITOR || UNITY_STANDALONE
			m_parameters = new ParametersPlatform_Stub();
#elif UNITY_ANDROID
			m_parameters = new ParametersPlaform_Android();
#elif UNITY_IOS
			m_parameters = new ParametersPlatform_iOS();
#elif UNITY_WEBPLAYER
            m_parameters = new ParametersPlatform_Stub();
#endif
            SessionCount++;
            Application.ApplicationPaused += (paused) =>
            {
                // Increment counter after switch to app.
                if (!paused)
                {
                    SessionCount++;
                }
            };
		}
		
		public static string AppName
		{
			get { return Instance.m_projectConfig.AppName; }
        }
        
		public static string AppShortName
		{
			get { return Instance.m_projectConfig.AppShortName; }
        }

		public static string AppVersion
		{
			get { return Instance.m_parameters.AppVersion; }
        }
        
		public static string BundleIdentifier
        {
			get { return Instance.m_parameters.BundleIdentifier; }
		}

		public static string AppVersionCode
		{
            get { return Instance.m_parameters.AppVersionCode; }
        }
        
		public static string BuildNumber
		{
            get { return Instance.m_projectConfig.BuildNumber; }
        }
        
		public static string BuildTime
		{
			get { return Instance.m_projectConfig.BuildTime; }
        }

		public static string iTunesApplicationId
        {
			get { return Instance.m_projectConfig.iTunesApplicationIdentifier; }
		}

		public static string GooglePlayProjectId
        {
			get { return Instance.m_projectConfig.GooglePlayProjectIdentifier; }
		}

		public static string Carrier
        {
			get { return Instance.m_parameters.Carrier; }
        }
        
        public static string DeviceName
        {
            get { return Instance.m_parameters.DeviceName; }
        }
        
		public static string DeviceShortName
        {
            get { return Instance.m_parameters.DeviceShortName; }
        }

		public static string DeviceType
        {
            get { return Instance.m_parameters.DeviceType; }
        }

		public static bool IsTablet
		{
			get { return Instance.m_parameters.IsTablet; }
		}

		public static string Language
		{
			get { return Instance.m_parameters.Language; }
		}

		public static string Locale
		{
			get { return Instance.m_parameters.Locale; }
		}

		public static string OS
		{
			get { return Instance.m_parameters.OS; }
		}

		public static string OsVersion
		{
			get { return Instance.m_parameters.OsVersion; }
        }
        
        public static int SessionCount
        {
            get { return (int) KeyValueStorage.GetValue(SessionCountKey, 0); }
            private set { KeyValueStorage.SetValue(SessionCountKey, value); }
        }
        
        public static string UDID
        {
            get { return Instance.m_parameters.UDID; }
        }

        public static int SecurityScore
        {
            get { return Instance.m_parameters.SecurityScore; }
            set{ Instance.m_parameters.SecurityScore = value; }
        }

        public static string AdvertisingID
        {
            get { return Instance.m_parameters.AdvertisingID; }
        }

        public static string AdvertisingIDType
        {
            get { return Instance.m_parameters.AdvertisingIDType; }
        }

		public static bool IsAdvertisingTrackingEnabled
        {
            get { return Instance.m_parameters.IsAdvertisingTrackingEnabled; }
        }

        public static string Manufacter
        {
            get { return Instance.m_parameters.DeviceManufacturer; }
        }

		private static Parameters s_instance;

		private static Parameters Instance
		{
			get
			{
				if (s_instance == null)
				{
					s_instance = new Parameters ();
				}

				return s_instance;
			}
		}

		public static void LogAll() 
		{
			string message = string.Format(@"Paramaters: AppName: {0}, AppShortName: {1}, AppVersion: {2}, AppVersionCode: {3}, BuildNumber: {4}, BuildTime: {5}, Carrier: {6}, DeviceName: {7}, DeviceShortName: {8}, DeviceType: {9}, IsTablet: {10}, Language: {11}, Locale: {12}, OS: {13}, OsVersion: {14}, UDID: {15}, Manufacturer: {16}",
			                               AppName, AppShortName, AppVersion, AppVersionCode, BuildNumber, BuildTime, Carrier, DeviceName, DeviceShortName, DeviceType, IsTablet, Language, Locale, OS, OsVersion, UDID, Manufacter);
			Log.Debug (message);
		}


    }
}
