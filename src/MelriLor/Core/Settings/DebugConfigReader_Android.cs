/*
 * Reads saved debug settings from the current Android activity's default shared preferences,
 * looking each value up by its Key. The constructor fetches the preferences object once through
 * the Unity player activity. Load reads bool fields with getBoolean and int, long, float and
 * string fields with getString, and leaves type conversion to DebugConfig.Load.
 */
using System;
using MelriLor.Core.Settings;
using UnityEngine;

namespace MelriLor.Core.Settings
{
	public class DebugConfigReader_Android : IDebugConfigReader
	{
		
		AndroidJavaObject m_preferences;
		public DebugConfigReader_Android ()
		{
			using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
			{
				using (AndroidJavaObject activity = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
				{
					using (AndroidJavaClass prefManagerClass = new AndroidJavaClass("android.preference.PreferenceManager"))
					{
						m_preferences = prefManagerClass.CallStatic<AndroidJavaObject>("getDefaultSharedPreferences", activity); 
					}
				}
			}

		}
		
		public object Load (DebugConfig.Value value)
		{
			
			object result = null;
			Type type = value.Variable.FieldType;
			if (type == typeof(bool))
			{
				result = m_preferences.Call<bool>("getBoolean", value.Key, false);
			}
			else if (type == typeof(int) || type == typeof(long) || type == typeof(float) || type == typeof(string))
			{
				result = m_preferences.Call<string>("getString", value.Key, null);
			}
			// Any other field type returns null, which DebugConfig.Load treats as no stored value
			// and skips.
			return result;
		}
		
		public void Dispose ()
		{
			if (m_preferences != null)
			{
				m_preferences.Dispose ();
			}
		}
	}
}
