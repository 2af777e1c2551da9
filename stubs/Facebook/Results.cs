// Stand-in for the Facebook SDK for Unity: the results that FB hands to its callbacks.
using UnityEngine;

namespace Facebook.Unity
{
	public interface IResult
	{
		/// <summary>
		/// Null or empty when the call succeeded.
		/// </summary>
		string Error { get; }

		/// <summary>
		/// The answer as JSON text.
		/// </summary>
		string RawResult { get; }
	}

	public interface ILoginResult : IResult
	{
	}

	public interface IGraphResult : IResult
	{
		/// <summary>
		/// The picture a picture query answers with; null for any other query.
		/// </summary>
		Texture2D Texture { get; }
	}

	public interface IAppRequestResult : IResult
	{
	}

	public interface IShareResult : IResult
	{
	}

	/// <summary>
	/// The one result type the stand-in hands out, for every call.
	/// </summary>
	internal class FacebookResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult
	{
		public FacebookResult(string rawResult, string error, Texture2D texture = null)
		{
			RawResult = rawResult;
			Error = error;
			Texture = texture;
		}

		public string Error { get; private set; }

		public string RawResult { get; private set; }

		public Texture2D Texture { get; private set; }
	}
}
