namespace MelriLor.Core
{
	/// <summary>
	/// The game's log, handed on to UnityEngine.Debug. With arguments the message is a format
	/// string; without, it is written as it is. Info goes to Debug.Log, as Unity has no info level.
	/// </summary>
	public static class Log
	{
		public static void Debug(string message, params object[] args)
		{
			UnityEngine.Debug.Log(Format(message, args));
		}

		public static void Info(string message, params object[] args)
		{
			UnityEngine.Debug.Log(Format(message, args));
		}

		public static void Warning(string message, params object[] args)
		{
			UnityEngine.Debug.LogWarning(Format(message, args));
		}

		public static void Error(string message, params object[] args)
		{
			UnityEngine.Debug.LogError(Format(message, args));
		}

		private static string Format(string message, object[] args)
		{
			if (args == null || args.Length == 0)
			{
				return message;
			}
			return string.Format(message, args);
		}
	}
}
