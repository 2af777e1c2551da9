// Stand-in for Android's android.content.Context and android.app.Activity: the app's context and
// its package name.
namespace android.content
{
	public class Context
	{
		public Context getApplicationContext()
		{
			return this;
		}

		public string getPackageName()
		{
			return UnityEngine.Application.identifier;
		}
	}
}

namespace android.app
{
	public class Activity : android.content.Context
	{
	}
}
