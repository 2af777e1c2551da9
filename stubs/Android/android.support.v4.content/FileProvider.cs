// Stand-in for the support library's android.support.v4.content.FileProvider: a content uri for
// a file in the app's cache folder, under the provider's authority.
namespace android.support.v4.content
{
	public class FileProvider
	{
		public static android.net.Uri getUriForFile(android.content.Context context, string authority, java.io.File file)
		{
			return android.net.Uri.parse("content://" + authority + "/cache/" + file.getName());
		}
	}
}
