/*
 * Forwards journal diagnostics to Crashlytics as custom exceptions, using the enum member's name
 * as the exception name alongside the info text and stack trace.
 */
using Fabric.Crashlytics;

using UnityEngine;
using System.Diagnostics;

namespace MelriLor.Core.Storage
{
	public class CrashlyticsCustomExceptionLogging : ACustomExceptionLogging
	{

		public CrashlyticsCustomExceptionLogging () : base()
		{

		}

		public override void LogCustomException (ACustomExceptionLogging.CustomExceptionType exceptionType, string info, StackTrace trace)
		{
			Crashlytics.RecordCustomException(exceptionType.ToString (), info, trace);
		}
	}

}
