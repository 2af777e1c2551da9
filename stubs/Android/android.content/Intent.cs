// Stand-in for Android's android.content.Intent: the action, data, type, flags and extras it is
// given; createChooser wraps an intent in the system's share chooser.
using System.Collections.Generic;

namespace android.content
{
	public class Intent
	{
		public const string ACTION_CHOOSER = "android.intent.action.CHOOSER";
		public const string EXTRA_INTENT = "android.intent.extra.INTENT";
		public const string EXTRA_TITLE = "android.intent.extra.TITLE";

		public string Action;
		public android.net.Uri Data;
		public string Type;
		public int Flags;
		public readonly Dictionary<string, object> Extras = new Dictionary<string, object>();

		public Intent()
		{
		}

		public Intent(string action)
		{
			Action = action;
		}

		public static Intent createChooser(Intent target, string title)
		{
			var chooser = new Intent(ACTION_CHOOSER);
			chooser.Extras[EXTRA_INTENT] = target;
			chooser.Extras[EXTRA_TITLE] = title;
			return chooser;
		}

		public Intent setAction(string action)
		{
			Action = action;
			return this;
		}

		public Intent setData(android.net.Uri data)
		{
			Data = data;
			return this;
		}

		public Intent setType(string type)
		{
			Type = type;
			return this;
		}

		public Intent addFlags(int flags)
		{
			Flags |= flags;
			return this;
		}

		/// <summary>
		/// Java's putExtra overloads in one: text, a uri or any other value.
		/// </summary>
		public Intent putExtra(string name, object value)
		{
			Extras[name] = value;
			return this;
		}
	}
}
