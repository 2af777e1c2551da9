/// <summary>
/// The reader that a bare Json names in the global namespace (GameLoader, the cloud conflict
/// popup, the social manager, the product catalogue config). Those files import both MiniJsonEL
/// or Facebook.MiniJSON and MelriLor.Core, each of which has a Json; a global one is found first
/// and so settles which is meant. Handed on to MelriLor.Core.JSON like the others.
/// </summary>
public static class Json
{
	public static object Deserialize(string json)
	{
		return MelriLor.Core.JSON.Deserialise(json);
	}
}
