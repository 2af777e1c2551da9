// Stand-in for the Facebook SDK for Unity: Facebook.MiniJSON, the JSON parser the SDK ships. It hands
// on to the MiniJSON stand-in (System.Text.Json underneath).
namespace Facebook.MiniJSON
{
	public static class Json
	{
		/// <summary>
		/// Objects become Dictionary&lt;string, object&gt;, arrays List&lt;object&gt;, whole numbers long,
		/// other numbers double; null, empty or malformed text gives null.
		/// </summary>
		public static object Deserialize(string json)
		{
			return global::MiniJSON.Json.Deserialize(json);
		}
	}
}
