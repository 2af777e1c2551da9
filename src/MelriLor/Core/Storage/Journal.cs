namespace MelriLor.Core.Storage
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	/// <summary>
	/// The file behind KeyValueStorage. Each change is a command, written as its values (name, key,
	/// then operands), kept in memory until Flush appends it to the file; Load replays the file
	/// through CommandHandlers. Compact rewrites the file as one command per key between the
	/// total-compacted and finished-compacting markers, keeping the old file as the previous one.
	/// DebugJournal records how each load went.
	/// </summary>
	public class Journal
	{
		public enum JournalReadEndState
		{
			Success,
			FileNotFound,
			EndedInsideCommand,
			Failed,
		}

		const string c_totalCompactedDataMarker = "CTOT";
		const string c_finishedCompactingMarker = "CFIN";
		const string c_previousExtension = ".previous";
		const string c_compactingExtension = ".compacting";

		/// <summary>
		/// Bytes appended since the last compaction past which NeedsCompacting is set.
		/// </summary>
		const long c_compactAfterBytes = 256 * 1024;

		// Each value is written as one of these type bytes followed by its data.
		const byte c_nullType = 0;
		const byte c_boolType = 1;
		const byte c_intType = 2;
		const byte c_longType = 3;
		const byte c_doubleType = 4;
		const byte c_stringType = 5;
		const byte c_dateTimeType = 6;

		public Dictionary<string, Action<Command>> CommandHandlers = new Dictionary<string, Action<Command>>();

		string m_path;
		string m_previousPath;
		string m_compactingPath;

		MemoryStream m_pending = new MemoryStream();
		BinaryWriter m_pendingWriter;

		bool m_replaying = false;
		long m_length = 0;
		long m_compactedLength = 0;

		public Journal(string path)
		{
			m_path = path;
			m_previousPath = path + c_previousExtension;
			m_compactingPath = path + c_compactingExtension;
			m_pendingWriter = new BinaryWriter(m_pending);
		}

		public bool NeedsCompacting
		{
			get
			{
				return m_length - m_compactedLength > c_compactAfterBytes;
			}
		}

		public void AddCommand(string name, string key, params Value[] arguments)
		{
			AddCommand(name, key, new List<Value>(arguments));
		}

		/// <summary>
		/// Ignored while the file is replayed, as the replayed commands are already in it.
		/// </summary>
		public void AddCommand(string name, string key, List<Value> arguments)
		{
			if (m_replaying)
			{
				return;
			}
			WriteCommand(m_pendingWriter, name, key, arguments);
		}

		/// <summary>
		/// Replays the file; when it is missing the previous file is read instead. A command with no
		/// handler, or whose handler throws, is passed over as a failure point and reading goes on;
		/// a command cut short ends the read.
		/// </summary>
		public void Load()
		{
			DebugJournal.ResetStats();
			DebugJournal.BytesToReadFromBuffer = 0;
			DebugJournal.BytesThatWereReadFromBuffer = 0;

			string path = m_path;
			if (!File.Exists(m_path) && File.Exists(m_previousPath))
			{
				DebugJournal.LogJournalLoadedFromPrevious();
				path = m_previousPath;
			}

			JournalReadEndState endState = JournalReadEndState.Success;
			Exception exception = null;
			string lastReadKey = null;
			int commandCount = 0;
			int handled = 0;
			int noHandler = 0;

			if (!File.Exists(path))
			{
				endState = JournalReadEndState.FileNotFound;
			}
			else
			{
				DebugJournal.BytesToReadFromFile = new FileInfo(path).Length;
				byte[] buffer = File.ReadAllBytes(path);
				DebugJournal.BytesThatWereReadFromFile = buffer.Length;
				DebugJournal.BytesToReadFromBuffer = buffer.Length;
				if (path == m_path)
				{
					m_length = buffer.Length;
				}

				m_replaying = true;
				using (BinaryReader reader = new BinaryReader(new MemoryStream(buffer)))
				{
					try
					{
						while (reader.BaseStream.Position < buffer.Length)
						{
							Command command = new Command(ReadCommand(reader));
							DebugJournal.BytesThatWereReadFromBuffer = reader.BaseStream.Position;
							DebugJournal.AddReadKey();
							commandCount++;
							lastReadKey = command.Key;

							Action<Command> handler;
							if (command.Name == c_totalCompactedDataMarker)
							{
								DebugJournal.SawTotalCompactedData = true;
							}
							else if (command.Name == c_finishedCompactingMarker)
							{
								DebugJournal.ContainsFinishedCompacting = true;
							}
							else if (CommandHandlers.TryGetValue(command.Name, out handler))
							{
								try
								{
									handler(command);
									handled++;
								}
								catch (Exception)
								{
									DebugJournal.WentPastFailurePoint();
								}
							}
							else
							{
								noHandler++;
								DebugJournal.WentPastFailurePoint();
							}
						}
					}
					catch (EndOfStreamException e)
					{
						endState = JournalReadEndState.EndedInsideCommand;
						exception = e;
					}
					catch (Exception e)
					{
						endState = JournalReadEndState.Failed;
						exception = e;
					}
				}
				m_replaying = false;
			}

			DebugJournal.FinishedReadingCommands(endState, exception, lastReadKey, commandCount, handled, noHandler);
			DebugJournal.FinishedLoadingJournal();
		}

		/// <summary>
		/// Appends the commands added since the last flush to the file.
		/// </summary>
		public void Flush()
		{
			if (m_pending.Length == 0)
			{
				return;
			}

			using (FileStream file = new FileStream(m_path, FileMode.Append, FileAccess.Write))
			{
				m_pending.WriteTo(file);
				file.Flush(true);
				m_length = file.Length;
			}
			m_pending.SetLength(0);
		}

		/// <summary>
		/// Writes the commands, which must hold the whole store, beside the file, then keeps the file
		/// as the previous one and moves the new one into its place. Commands not yet flushed are
		/// dropped, since the store they changed is in the commands. Throws if the new file cannot be
		/// written or moved; failing to keep the previous file is only reported.
		/// </summary>
		public void Compact(List<Command> commands)
		{
			using (FileStream file = new FileStream(m_compactingPath, FileMode.Create, FileAccess.Write))
			{
				BinaryWriter writer = new BinaryWriter(file);
				WriteCommand(writer, c_totalCompactedDataMarker, string.Empty, new List<Value>());
				foreach (Command command in commands)
				{
					WriteCommand(writer, command.Name, command.Key, command.Arguments);
				}
				WriteCommand(writer, c_finishedCompactingMarker, string.Empty, new List<Value>());
				writer.Flush();
				file.Flush(true);
				m_compactedLength = file.Length;
			}

			if (File.Exists(m_path))
			{
				try
				{
					File.Move(m_path, m_previousPath, true);
				}
				catch (Exception e)
				{
					DebugJournal.LogJournalSavingCompactingBackupMoveFailure(e.Message, new StackTrace(e, true));
				}
			}
			File.Move(m_compactingPath, m_path, true);
			DebugJournal.PostFileMoved();

			m_length = m_compactedLength;
			m_pending.SetLength(0);
			DebugJournal.PostCompacted();
		}

		static void WriteCommand(BinaryWriter writer, string name, string key, List<Value> arguments)
		{
			writer.Write(arguments.Count + 2);
			WriteValue(writer, name);
			WriteValue(writer, key);
			foreach (Value argument in arguments)
			{
				WriteValue(writer, argument);
			}
		}

		static void WriteValue(BinaryWriter writer, Value value)
		{
			object data = value == null ? null : value.Data;
			if (data == null)
			{
				writer.Write(c_nullType);
			}
			else if (data is bool)
			{
				writer.Write(c_boolType);
				writer.Write((bool)data);
			}
			else if (data is int)
			{
				writer.Write(c_intType);
				writer.Write((int)data);
			}
			else if (data is long)
			{
				writer.Write(c_longType);
				writer.Write((long)data);
			}
			else if (data is double)
			{
				writer.Write(c_doubleType);
				writer.Write((double)data);
			}
			else if (data is string)
			{
				writer.Write(c_stringType);
				writer.Write((string)data);
			}
			else
			{
				writer.Write(c_dateTimeType);
				writer.Write(((DateTime)data).ToBinary());
			}
		}

		static List<Value> ReadCommand(BinaryReader reader)
		{
			int count = reader.ReadInt32();
			if (count < 2)
			{
				throw new InvalidDataException("Journal command with " + count + " values");
			}

			List<Value> values = new List<Value>();
			for (int i = 0; i < count; i++)
			{
				values.Add(ReadValue(reader));
			}
			return values;
		}

		static Value ReadValue(BinaryReader reader)
		{
			byte type = reader.ReadByte();
			switch (type)
			{
			case c_nullType:
				return (string)null;
			case c_boolType:
				return reader.ReadBoolean();
			case c_intType:
				return reader.ReadInt32();
			case c_longType:
				return reader.ReadInt64();
			case c_doubleType:
				return reader.ReadDouble();
			case c_stringType:
				return reader.ReadString();
			case c_dateTimeType:
				return DateTime.FromBinary(reader.ReadInt64());
			default:
				throw new InvalidDataException("Journal value of unknown type " + type);
			}
		}
	}
}
