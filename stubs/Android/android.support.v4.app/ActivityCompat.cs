// Stand-in for Android's android.support.v4.app.ActivityCompat: the permission checks, answered by
// the activity's and context's own state.
namespace android.support.v4.app
{
	public class ActivityCompat
	{
		public static bool shouldShowRequestPermissionRationale(com.unity3d.player.UnityPlayerActivity activity, string permission)
		{
			return activity.ShouldShowRequestPermissionRationale(permission);
		}

		public static int checkSelfPermission(android.content.Context context, string permission)
		{
			return context.checkSelfPermission(permission);
		}
	}
}
