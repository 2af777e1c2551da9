/*
 * Abstract sink for journal diagnostics: DebugJournal passes one of these exception kinds, a text
 * description and a stack trace to LogCustomException, which each subclass implements.
 */
using System.Diagnostics;

namespace MelriLor.Core.Storage
{
	public abstract class ACustomExceptionLogging
	{
		public enum CustomExceptionType
		{
			LoadCompactedFailed = 0,
			WentPastJournalFailurePoint = 1,
			CompactionMovedBackupFailed = 2,
			CompactionFailed = 3,
			ReadCommandsFinishedEarly = 4,
			RestoredFromPrevious = 5,
			ReadCommandsEndStateFailure = 6,
		}

		protected ACustomExceptionLogging ()
		{
		}

		public abstract void LogCustomException (CustomExceptionType exceptionType, string info, StackTrace trace);
	}
}
