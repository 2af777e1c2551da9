namespace MelriLor.Core.Storage
{
	using System;
	using System.Collections.Generic;
	using System.Diagnostics;
	using System.IO;

	/// <summary>
	/// The game's saved store: single values, lists and dictionaries under string keys. Loaded on
	/// first use by replaying the journal in Application.persistentDataPath; each change is added
	/// to the journal and written by Flush. The journal is compacted after loading, when it has
	/// grown, on Close and when the application pauses.
	/// </summary>
	public class KeyValueStorage
	{
		const string c_journalFileName = "KeyValueStorage.journal";

		/// <summary>
		/// Raised by Flush before anything is written, so state kept elsewhere can be set first.
		/// </summary>
		public static event Action OnBeforeFlushed;

		static KeyValueStorage s_instance;

		Dictionary<string, KeyValue> m_keySpace = new Dictionary<string, KeyValue>();
		Journal m_journal;

		/// <summary>
		/// What SetValue puts under a key.
		/// </summary>
		class SingleValue : KeyValue
		{
			public readonly Value Value;

			public SingleValue(
				string key,
				KeyValueStorage storage,
				Journal journal,
				Value value)
				: base(key, storage, journal)
			{
				Value = value;
			}
		}

		private KeyValueStorage()
		{
		}

		static KeyValueStorage Instance
		{
			get
			{
				if (s_instance == null)
				{
					// Set before loading, since the replayed commands come back through the static
					// members.
					s_instance = new KeyValueStorage();
					s_instance.Load();
				}
				return s_instance;
			}
		}

		void Load()
		{
			m_journal = new Journal(Path.Combine(UnityEngine.Application.persistentDataPath, c_journalFileName));
			Command.SetupCommand(m_journal);
			m_journal.Load();
			Compact(true);
			MelriLor.Core.Application.ApplicationPaused += OnApplicationPaused;
		}

		/// <summary>
		/// Setting a value equal to the one already set writes nothing to the journal.
		/// </summary>
		public static void SetValue(string key, Value value)
		{
			KeyValueStorage storage = Instance;
			SingleValue single;
			if (TryGetKeyValue(key, out single) && single.Value.Equals(value))
			{
				return;
			}
			storage.m_journal.AddCommand(Command.Single.Set, key, value);
			storage.m_keySpace[key] = new SingleValue(key, storage, storage.m_journal, value);
		}

		public static void SetValue<T>(string key, T value) where T : Value
		{
			SetValue(key, (Value)value);
		}

		/// <summary>
		/// The default is returned when the key is missing or holds a list or dictionary.
		/// </summary>
		public static Value GetValue(string key, Value defaultValue)
		{
			SingleValue single;
			if (TryGetKeyValue(key, out single))
			{
				return single.Value;
			}
			return defaultValue;
		}

		public static T GetValue<T>(string key, T defaultValue) where T : Value
		{
			return (T)GetValue(key, (Value)defaultValue);
		}

		/// <summary>
		/// A direct cast of the stored data, as in DictionaryValue, so a stored type different from
		/// T throws.
		/// </summary>
		public static bool TryGetValue<T>(string key, out T value) where T : IConvertible
		{
			SingleValue single;
			if (TryGetKeyValue(key, out single))
			{
				value = (T)single.Value.Data;
				return true;
			}
			value = default(T);
			return false;
		}

		/// <summary>
		/// False when the key is missing or holds another kind of value.
		/// </summary>
		public static bool TryGetKeyValue<T>(string key, out T value) where T : KeyValue
		{
			KeyValue keyValue;
			Instance.m_keySpace.TryGetValue(key, out keyValue);
			value = keyValue as T;
			return value != null;
		}

		public static bool Contains(string key)
		{
			return Instance.m_keySpace.ContainsKey(key);
		}

		/// <summary>
		/// Journals only when the key was there.
		/// </summary>
		public static void Remove(string key)
		{
			KeyValueStorage storage = Instance;
			if (storage.m_keySpace.Remove(key))
			{
				storage.m_journal.AddCommand(Command.Generic.Remove, key);
			}
		}

		public static void Clear()
		{
			KeyValueStorage storage = Instance;
			storage.m_journal.AddCommand(Command.Generic.Clear, string.Empty);
			storage.m_keySpace.Clear();
		}

		/// <summary>
		/// Replaces whatever the key held; the new dictionary journals itself.
		/// </summary>
		public static DictionaryValue SetDictionary(string key, IEnumerable<KeyValuePair<string, Value>> values)
		{
			KeyValueStorage storage = Instance;
			DictionaryValue dictionary = new DictionaryValue(key, storage, storage.m_journal, values);
			storage.m_keySpace[key] = dictionary;
			return dictionary;
		}

		public static DictionaryValue SetDictionary(string key, params Value[] values)
		{
			KeyValueStorage storage = Instance;
			DictionaryValue dictionary = new DictionaryValue(key, storage, storage.m_journal, values);
			storage.m_keySpace[key] = dictionary;
			return dictionary;
		}

		public static DictionaryValue SetDictionary(string key, IDictionary<string, string> values)
		{
			List<KeyValuePair<string, Value>> pairs = new List<KeyValuePair<string, Value>>();
			foreach (KeyValuePair<string, string> pair in values)
			{
				pairs.Add(new KeyValuePair<string, Value>(pair.Key, pair.Value));
			}
			return SetDictionary(key, pairs);
		}

		/// <summary>
		/// Replaces whatever the key held; the values may come from the list being replaced.
		/// </summary>
		public static ListValue SetList(string key, IEnumerable<Value> values)
		{
			KeyValueStorage storage = Instance;
			ListValue list = new ListValue(key, storage, storage.m_journal, values);
			storage.m_keySpace[key] = list;
			return list;
		}

		/// <summary>
		/// The live key space, not a copy.
		/// </summary>
		public static Dictionary<string, KeyValue> GetKeySpace()
		{
			return Instance.m_keySpace;
		}

		/// <summary>
		/// Raises OnBeforeFlushed, then writes the journal to disk, compacting it if it has grown.
		/// </summary>
		public static void Flush()
		{
			KeyValueStorage storage = Instance;
			if (OnBeforeFlushed != null)
			{
				OnBeforeFlushed();
			}
			storage.m_journal.Flush();
			if (storage.m_journal.NeedsCompacting)
			{
				storage.Compact(false);
			}
		}

		public static void TempForceSave()
		{
			Flush();
		}

		/// <summary>
		/// Flushes and compacts; the store stays usable afterwards.
		/// </summary>
		public static void Close()
		{
			Flush();
			Instance.Compact(false);
		}

		static void OnApplicationPaused(bool paused)
		{
			if (paused && DebugJournal.CompactOnPause)
			{
				Close();
			}
		}

		/// <summary>
		/// Rewrites the journal as one command per key. A failure is reported through DebugJournal
		/// and leaves the journal as it was.
		/// </summary>
		void Compact(bool loading)
		{
			List<Command> commands = new List<Command>();
			foreach (KeyValuePair<string, KeyValue> entry in m_keySpace)
			{
				List<Value> arguments;
				if (entry.Value is SingleValue)
				{
					arguments = new List<Value> { Command.Single.Set, entry.Key, ((SingleValue)entry.Value).Value };
				}
				else if (entry.Value is ListValue)
				{
					arguments = new List<Value> { Command.List.BulkSet, entry.Key };
					arguments.AddRange((ListValue)entry.Value);
				}
				else
				{
					arguments = new List<Value> { Command.Dictionary.BulkSet, entry.Key };
					foreach (KeyValuePair<string, Value> pair in (DictionaryValue)entry.Value)
					{
						arguments.Add(pair.Key);
						arguments.Add(pair.Value);
					}
				}
				commands.Add(new Command(arguments));
			}

			try
			{
				m_journal.Compact(commands);
			}
			catch (Exception e)
			{
				if (loading)
				{
					DebugJournal.LogJournalLoadedCompactingFailed(e.Message, new StackTrace(e, true));
				}
				else
				{
					DebugJournal.LogJournalSavingCompactingFailed(e.Message, new StackTrace(e, true));
				}
			}
		}
	}
}
