namespace MelriLor.Core
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Text;
	using System.Text.Encodings.Web;
	using System.Text.Json;

	/// <summary>
	/// The game's JSON reader and writer. Deserialise gives Dictionary&lt;string, object&gt; for
	/// objects, List&lt;object&gt; for arrays, long for whole numbers, double for other numbers,
	/// string, bool and null; null, empty or malformed text gives null. Serialise writes those and
	/// any other dictionary, sequence or number; anything else is written as the string of its
	/// ToString().
	/// </summary>
	public static class JSON
	{
		/// <summary>
		/// Handed on to the MiniJSON stand-in, so there is one parser.
		/// </summary>
		public static object Deserialise(string json)
		{
			return global::MiniJSON.Json.Deserialize(json);
		}

		/// <summary>
		/// Pretty print indents the text; escape unicode writes every character past ASCII, and
		/// those unsafe in HTML, as \u escapes.
		/// </summary>
		public static string Serialise(object value, bool prettyPrint = false, bool escapeUnicode = false)
		{
			JsonWriterOptions options = new JsonWriterOptions
			{
				Indented = prettyPrint,
				Encoder = escapeUnicode ? JavaScriptEncoder.Default : JavaScriptEncoder.UnsafeRelaxedJsonEscaping,
			};

			using (MemoryStream stream = new MemoryStream())
			{
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
				{
					Write(writer, value);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		private static void Write(Utf8JsonWriter writer, object value)
		{
			if (value == null)
			{
				writer.WriteNullValue();
			}
			else if (value is string)
			{
				writer.WriteStringValue((string)value);
			}
			else if (value is bool)
			{
				writer.WriteBooleanValue((bool)value);
			}
			else if (value is IDictionary)
			{
				writer.WriteStartObject();
				foreach (DictionaryEntry entry in (IDictionary)value)
				{
					writer.WritePropertyName(entry.Key.ToString());
					Write(writer, entry.Value);
				}
				writer.WriteEndObject();
			}
			else if (value is IEnumerable)
			{
				writer.WriteStartArray();
				foreach (object item in (IEnumerable)value)
				{
					Write(writer, item);
				}
				writer.WriteEndArray();
			}
			else if (value is float)
			{
				writer.WriteNumberValue((float)value);
			}
			else if (value is double)
			{
				writer.WriteNumberValue((double)value);
			}
			else if (value is decimal)
			{
				writer.WriteNumberValue((decimal)value);
			}
			else if (value is ulong)
			{
				writer.WriteNumberValue((ulong)value);
			}
			else if (value is sbyte || value is byte || value is short || value is ushort ||
			         value is int || value is uint || value is long)
			{
				writer.WriteNumberValue(Convert.ToInt64(value));
			}
			else
			{
				writer.WriteStringValue(value.ToString());
			}
		}
	}

	/// <summary>
	/// JSON under the other spelling, as the cloud save calls it.
	/// </summary>
	public static class Json
	{
		public static string Serialize(object value, bool prettyPrint, bool escapeUnicode)
		{
			return JSON.Serialise(value, prettyPrint, escapeUnicode);
		}

		public static object Deserialize(string json)
		{
			return JSON.Deserialise(json);
		}
	}
}
