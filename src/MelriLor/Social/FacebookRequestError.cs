namespace MelriLor.Social
{
	/// <summary>
	/// Kinds of failed Facebook request, from FacebookRequest.RequestErrorTypes; any other code of
	/// 400 or above is Unknown.
	/// </summary>
	public enum FacebookRequestError
	{
		Unknown,
		BadRequest,
		Forbidden,
		LoginInvalidated,
	}
}
