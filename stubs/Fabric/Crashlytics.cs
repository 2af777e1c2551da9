// Stand-in for Fabric's Crashlytics SDK for Unity: nothing is sent; log lines are logged, custom
// exceptions kept in a list and logged.
using System.Collections.Generic;
using System.Diagnostics;

namespace Fabric.Crashlytics
{
	public static class Crashlytics
	{
		/// <summary>
		/// One RecordCustomException call.
		/// </summary>
		public class CustomException
		{
			public string Name;
			public string Reason;
		}

		private static List<CustomException> s_customExceptions = new List<CustomException>();

		/// <summary>
		/// Every RecordCustomException call, oldest first.
		/// </summary>
		public static List<CustomException> CustomExceptions { get { return s_customExceptions; } }

		public static void Log(string message)
		{
			UnityEngine.Debug.Log("Crashlytics: " + message);
		}

		public static void RecordCustomException(string name, string reason, string stackTraceString)
		{
			s_customExceptions.Add(new CustomException { Name = name, Reason = reason });
			UnityEngine.Debug.Log("Crashlytics: custom exception " + name + ": " + reason + "\n" + stackTraceString);
		}

		/// <summary>
		/// Kept as the string form of the trace.
		/// </summary>
		public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
		{
			RecordCustomException(name, reason, stackTrace.ToString());
		}
	}
}
