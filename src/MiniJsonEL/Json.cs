namespace MiniJsonEL
{
	/// <summary>
	/// The game's MiniJSON-style reader, handed on to MelriLor.Core.JSON: objects come back as
	/// Dictionary&lt;string, object&gt;, arrays as List&lt;object&gt;, whole numbers as long,
	/// other numbers as double; text that is not JSON gives null.
	/// </summary>
	public static class Json
	{
		public static object Deserialize(string json)
		{
			return MelriLor.Core.JSON.Deserialise(json);
		}
	}
}
