// Stand-in for Google Play services' Java class com.google.android.gms.common.api.Status as the Play
// Games plugin wraps it: the game's Result interface (src/Com/Google/Android/Gms/Common/Api) names it
// and nothing in the game calls into it.
namespace Com.Google.Android.Gms.Common.Api
{
	public class Status
	{
	}
}
