// Stand-in for Android's android.preference.PreferenceManager and android.content.SharedPreferences:
// the app's default preferences, a key/value store; a missing key gives the default asked for.
using System.Collections.Generic;

namespace android.preference
{
	public class PreferenceManager
	{
		static readonly android.content.SharedPreferences s_default = new android.content.SharedPreferences();

		public static android.content.SharedPreferences getDefaultSharedPreferences(android.content.Context context)
		{
			return s_default;
		}
	}
}

namespace android.content
{
	public class SharedPreferences
	{
		readonly Dictionary<string, object> m_values = new Dictionary<string, object>();

		public bool getBoolean(string key, bool defValue)
		{
			object value;
			return m_values.TryGetValue(key, out value) ? (bool)value : defValue;
		}

		public string getString(string key, string defValue)
		{
			object value;
			return m_values.TryGetValue(key, out value) ? (string)value : defValue;
		}
	}
}
