// Stand-in for MiniJSON, the small JSON parser that Unity plugins ship: parsing is handed on to
// System.Text.Json. The Facebook SDK's Facebook.MiniJSON stand-in hands on to this one.
using System.Collections.Generic;
using System.Text.Json;

namespace MiniJSON
{
	/// <summary>
	/// Gives the shapes MiniJSON gives: Dictionary&lt;string, object&gt; for an object, List&lt;object&gt; for
	/// an array, long for a whole number, double for any other number, string, bool and null.
	/// </summary>
	public static class Json
	{
		/// <summary>
		/// Null, empty or malformed text gives null. A key given twice keeps its last value.
		/// </summary>
		public static object Deserialize(string json)
		{
			if (string.IsNullOrEmpty(json))
				return null;
			try
			{
				using (JsonDocument document = JsonDocument.Parse(json))
					return ToObject(document.RootElement);
			}
			catch (JsonException)
			{
				return null;
			}
		}

		static object ToObject(JsonElement element)
		{
			switch (element.ValueKind)
			{
				case JsonValueKind.Object:
					var dict = new Dictionary<string, object>();
					foreach (JsonProperty property in element.EnumerateObject())
						dict[property.Name] = ToObject(property.Value);
					return dict;
				case JsonValueKind.Array:
					var list = new List<object>();
					foreach (JsonElement item in element.EnumerateArray())
						list.Add(ToObject(item));
					return list;
				case JsonValueKind.String:
					return element.GetString();
				case JsonValueKind.Number:
					// "3" is a long; "3.0", "3e2" and whole numbers too big for a long are doubles.
					long whole;
					if (element.TryGetInt64(out whole))
						return whole;
					return element.GetDouble();
				case JsonValueKind.True:
					return true;
				case JsonValueKind.False:
					return false;
				default:
					return null;
			}
		}
	}
}
