// Stand-in for Android's android.os.Build$VERSION: the phone's SDK level (Android 9).
namespace android.os
{
	public class Build
	{
		public class VERSION
		{
			public static int SDK_INT = 28;
		}
	}
}
