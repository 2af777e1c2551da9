/*
 * Collects static statistics while a journal loads and reports anomalies through whatever
 * ACustomExceptionLogging has been installed. During reading, the journal code sets the byte
 * counters and compaction flags and calls AddReadKey and WentPastFailurePoint.
 * FinishedReadingCommands and FinishedLoadingJournal then compare what was expected with what was
 * read and log a custom exception when they disagree. ResetStats clears most of this state between
 * loads.
 */
namespace MelriLor.Core.Storage
{
	using System;
	using System.Diagnostics;

	using UnityEngine;
	using UnityEngine.Events;

	using MelriLor.Core;
	using Fabric.Crashlytics;

	/// <summary>
	/// Used only for tracking stats during runtime. Helps track journal bugs.
	/// </summary>
	public class DebugJournal
	{
		/// <summary>
		/// Counts calls to WentPastFailurePoint; once it is above zero, every later AddReadKey is
		/// counted as a post-failure read.
		/// </summary>
		private static int AfterPotentialFailurePoint = 0;
		private static int PreFailReadCount = 0;
		private static int PostFailReadCount = 0;

		/// <summary>
		/// Expected and actual sizes both start at -1, so a counter pair that is never set still
		/// compares equal and is not reported as a short read.
		/// </summary>
		public static long BytesToReadFromFile = -1;
		public static long BytesThatWereReadFromFile = -1;
		public static long BytesToReadFromBuffer = -1;
		public static long BytesThatWereReadFromBuffer = -1;

		public static bool SawTotalCompactedData = false;
		public static bool ContainsFinishedCompacting = false;
		public static bool CompactOnPause = true;

		private static ACustomExceptionLogging s_exceptionLogging;
		public static void SetCustomExceptionLogging( ACustomExceptionLogging logging )
		{
			s_exceptionLogging = logging;
		}

		private static void LogCustomException(
			ACustomExceptionLogging.CustomExceptionType exceptionType,
			string info,
			StackTrace trace)
		{
			// No logger exists until SetCustomExceptionLogging is called, and until then every
			// report is dropped.
			if (s_exceptionLogging != null)
			{
				s_exceptionLogging.LogCustomException( exceptionType, info, trace );
			}
		}

		public static void ResetStats()
		{
			DebugJournal.AfterPotentialFailurePoint = 0;
			DebugJournal.PreFailReadCount = 0;
			DebugJournal.PostFailReadCount = 0;

			// The buffer byte counters are not reset here and keep the values from the previous
			// load.
			BytesToReadFromFile = -1;
			BytesThatWereReadFromFile = -1;

			DebugJournal.SawTotalCompactedData = false;
			DebugJournal.ContainsFinishedCompacting = false;
			DebugJournal.CompactOnPause = true;
		}

		public static void AddReadKey()
		{
			if (DebugJournal.AfterPotentialFailurePoint > 0)
			{
				PostFailReadCount++;
			}
			else
			{
				PreFailReadCount++;
			}
		}

		public static void WentPastFailurePoint()
		{
			DebugJournal.AfterPotentialFailurePoint++;
		}

		public static void FinishedReadingCommands(Journal.JournalReadEndState endState, Exception ex, string lastReadKey,
		                                           int commandCount, int handled, int noHandler)
		{
			if (DebugJournal.AfterPotentialFailurePoint > 0)
			{
				LogJournalLossWouldHaveOccurred();
			}

			// The finished-compacting key counts as out of sequence when it was seen but the total
			// compacted data was not.
			bool hasSawCommpletedCompactingKeyOutOfSequence = ContainsFinishedCompacting && !SawTotalCompactedData;
			// FileNotFound is accepted as a normal end state alongside Success.
			bool endedAtEndingSequence =
					(endState == Journal.JournalReadEndState.Success ||
					 endState == Journal.JournalReadEndState.FileNotFound);
			// Any one of these conditions triggers the report; for example, reading 80 of 100
			// expected file bytes logs ReadCommandsEndStateFailure even when the end state is
			// Success.
			if (!endedAtEndingSequence ||
			    ex != null ||
			    BytesThatWereReadFromBuffer != BytesToReadFromBuffer ||
			    BytesThatWereReadFromFile != BytesToReadFromFile ||
				 hasSawCommpletedCompactingKeyOutOfSequence)
			{
				string info = "End state journal: " + endState;
				info += "Read " + BytesThatWereReadFromFile + "/" + BytesToReadFromFile + " from journal";
				info += "Read " + BytesThatWereReadFromBuffer + "/" + BytesToReadFromBuffer + " from buffer";
				info += "Last read key: " + lastReadKey +
							"ccount: " + commandCount +
							" Handled: " + handled +
							" NoHandler: " + noHandler;

				if (ex != null)
				{
					info += " message: " + ex.Message + " info: " + ex.StackTrace;
				}
				if (ContainsFinishedCompacting)
				{
					info += " Has finished compacting key";
				}
				else
				{
					info += " No finished compacting key";
				}
				if (SawTotalCompactedData)
				{
					info += " did see both compaction markers";
				}
				else
				{
					info += " failed to see compaction markers.";
				}

				LogCustomException(ACustomExceptionLogging.CustomExceptionType.ReadCommandsEndStateFailure, info, new System.Diagnostics.StackTrace(true));
			}
		}

		public static void LogJournalLoadedFromPrevious ()
		{
			LogCustomException( ACustomExceptionLogging.CustomExceptionType.RestoredFromPrevious, "Journal file was missing, restoring from previous", new System.Diagnostics.StackTrace(true) );
		}

		public static void PostCompacted()
		{
		}

		public static void PostFileMoved()
		{
		}

		public static void FinishedLoadingJournal()
		{
			// Repeats only the byte comparison from FinishedReadingCommands, and reports a
			// mismatch as ReadCommandsFinishedEarly.
			if (BytesThatWereReadFromBuffer != BytesToReadFromBuffer ||
				BytesThatWereReadFromFile != BytesToReadFromFile)
			{
				LogFailedToReadEntireFile();
			}
		}

		private static void LogFailedToReadEntireFile()
		{
			string info =
				"Only read " + BytesThatWereReadFromFile + "/" + BytesToReadFromFile + " from journal";
			info += "Read " + BytesThatWereReadFromBuffer + "/" + BytesToReadFromBuffer + " from buffer";
			if (SawTotalCompactedData)
			{
				info += " did see compaction markers";
			}
			else
			{
				info += " failed to see compaction markers";
			}
			LogCustomException(ACustomExceptionLogging.CustomExceptionType.ReadCommandsFinishedEarly,
			                   info, new StackTrace(true));
		}

		private static void LogJournalLossWouldHaveOccurred()
		{
			
			string info = GenerateInfo();

			LogCustomException(ACustomExceptionLogging.CustomExceptionType.WentPastJournalFailurePoint, info, new StackTrace(true));
		}

		private static string GenerateInfo()
		{
			// Example: two failure points, with 5 keys read before the first and 3 after, give
			// "Fail count: 2" and "5/3".
			string info = "Fail count: " + DebugJournal.AfterPotentialFailurePoint +
				". Number of commands read count pre/post first failure: " + DebugJournal.PreFailReadCount + "/" +
					DebugJournal.PostFailReadCount;

			return info;
		}

		/// <summary>
		/// These three pass a caller-supplied description and trace through unchanged, each under
		/// its own exception type.
		/// </summary>
		public static void LogJournalSavingCompactingFailed(string info, StackTrace trace)
		{
			LogCustomException(ACustomExceptionLogging.CustomExceptionType.CompactionFailed, info, trace);
		}

		public static void LogJournalSavingCompactingBackupMoveFailure(string info, StackTrace trace)
		{
			LogCustomException(ACustomExceptionLogging.CustomExceptionType.CompactionMovedBackupFailed, info, trace);
		}

		public static void LogJournalLoadedCompactingFailed(string info, StackTrace trace)
		{
			LogCustomException(ACustomExceptionLogging.CustomExceptionType.LoadCompactedFailed, info, trace);
		}
	}
}
