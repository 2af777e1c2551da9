// Stand-in for the Facebook SDK for Unity: AccessToken, the token of the logged-in user.
namespace Facebook.Unity
{
	public class AccessToken
	{
		internal AccessToken(string tokenString)
		{
			TokenString = tokenString;
		}

		/// <summary>
		/// The user's token after FB.LogInWithReadPermissions (or FB.Init restoring a kept login); null
		/// before it and after FB.LogOut.
		/// </summary>
		public static AccessToken CurrentAccessToken { get; internal set; }

		public string TokenString { get; private set; }
	}
}
