/*
 * Defines journal commands and the handlers that replay them against KeyValueStorage. A command is
 * a name code, the key of the stored value it targets and a list of argument Values. SetupCommand
 * maps each code to a static handler in the journal's CommandHandlers table, so each command read
 * back can be dispatched by its name. List and dictionary element handlers act on the value
 * already stored under the key, while the generic, single and bulk-set handlers call
 * KeyValueStorage directly.
 */
namespace MelriLor.Core.Storage
{
	using System;
	using System.Collections.Generic;

	using UnityEngine;

	public class Command
	{
		public string Name;
		public string Key;
		public List<Value> Arguments;

		public class Generic
		{
			/// <summary>
			/// These short codes are the dispatch keys in CommandHandlers, so every code must be
			/// distinct across all the nested classes; Generic.Remove and List.Remove differ as REM
			/// and LREM.
			/// </summary>
			public static readonly string Remove = "REM";
			public static readonly string Clear = "CLR";

			public static void RemoveCommand(Command command)
			{
				KeyValueStorage.Remove (command.Key);
			}

			public static void ClearCommand(Command command)
			{
				KeyValueStorage.Clear ();
			}
		}

		public class Single
		{
			public static readonly string Set = "SSET";

			public static void SetCommand(Command command)
			{
				// Only the first argument is used, as the new value.
				KeyValueStorage.SetValue(command.Key, command.Arguments[0]);
			}
		}

		public class List
		{
			public static readonly string BulkSet = "LBLK";
			public static readonly string Insert = "LINS";
			public static readonly string Remove = "LREM";
			public static readonly string RemoveAt = "LRAT";
			public static readonly string Add = "LADD";
			public static readonly string Clear = "LCLR";

			public static void BulkSetCommand(Command command)
			{
				KeyValueStorage.SetList(command.Key, command.Arguments);
			}

			public static void InsertCommand(Command command)
			{
				ListValue outputValue = null;
				// When TryGetKeyValue finds no list value under the key, the command is dropped
				// without error; the other list and dictionary element handlers behave the same
				// way.
				if (KeyValueStorage.TryGetKeyValue<ListValue>(command.Key, out outputValue))
				{
					// The arguments are the index, cast to int, followed by the item to insert at
					// that index.
					outputValue.Insert((int)command.Arguments[0], command.Arguments[1]);
				}
			}

			public static void RemoveCommand(Command command)
			{
				ListValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<ListValue>(command.Key, out outputValue))
				{
					outputValue.Remove(command.Arguments[0]);
				}
			}

			public static void RemoveAtCommand(Command command)
			{
				ListValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<ListValue>(command.Key, out outputValue))
				{
					outputValue.RemoveAt((int)command.Arguments[0]);
				}
			}

			public static void AddCommand(Command command)
			{
				ListValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<ListValue>(command.Key, out outputValue))
				{
					outputValue.Add(command.Arguments[0]);
				}
			}

			public static void ClearCommand(Command command)
			{
				ListValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<ListValue>(command.Key, out outputValue))
				{
					outputValue.Clear();
				}
			}
		}

		public class Dictionary
		{
			public static readonly string BulkSet = "DBLK";
			public static readonly string Add = "DADD";
			public static readonly string Remove = "DREM";
			public static readonly string Clear = "DCLR";

			public static void BulkSetCommand(Command command)
			{
				List<KeyValuePair<string, Value>> pairs = new List<KeyValuePair<string, Value>>();
				// Arguments alternate key and value, so their count must be even: [k1, v1, k2, v2]
				// yields the pairs (k1, v1) and (k2, v2).
				for (int i = 0; i < command.Arguments.Count; i+=2)
				{
					pairs.Add(new KeyValuePair<string, Value>(
						(string)command.Arguments[i],
						command.Arguments[i+1]));
				}

				KeyValueStorage.SetDictionary(command.Key, pairs);
			}

			public static void AddCommand(Command command)
			{
				DictionaryValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(command.Key, out outputValue))
				{
					// Uses the indexer rather than Add, so replaying an add for a key that is
					// already present overwrites its value instead of throwing.
					outputValue[(string)command.Arguments[0]] = command.Arguments[1];
				}
			}

			public static void RemoveCommand(Command command)
			{


				DictionaryValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(command.Key, out outputValue))
				{
					outputValue.Remove((string)command.Arguments[0]);
				}
			}

			public static void ClearCommand(Command command)
			{
				DictionaryValue outputValue = null;
				if (KeyValueStorage.TryGetKeyValue<DictionaryValue>(command.Key, out outputValue))
				{
					outputValue.Clear();
				}
			}
		}

		/// <summary>
		/// The first two arguments are the command name and the target key. They are removed from
		/// the given list, which is then kept as Arguments, so the caller's list is changed and
		/// shared.
		/// </summary>
		public Command(List<Value> arguments)
		{
			this.Name = (string)arguments[0];
			this.Key = (string)arguments[1];
			arguments.RemoveRange(0, 2);
			this.Arguments = arguments;
		}

		public static void SetupCommand(
			Journal journal)
		{
			// Assigning through the indexer replaces any earlier handler for the same code, so
			// repeated calls still leave one handler per code.
			journal.CommandHandlers[Generic.Remove] = Generic.RemoveCommand;
			journal.CommandHandlers[Generic.Clear] = Generic.ClearCommand;
			
			journal.CommandHandlers[Single.Set] = Single.SetCommand;			
			
			journal.CommandHandlers[List.BulkSet] = List.BulkSetCommand;
			journal.CommandHandlers[List.Add] = List.AddCommand;
			journal.CommandHandlers[List.Clear] = List.ClearCommand;
			journal.CommandHandlers[List.Insert] = List.InsertCommand;
			journal.CommandHandlers[List.Remove] = List.RemoveCommand;
			journal.CommandHandlers[List.RemoveAt] = List.RemoveAtCommand;
			
			journal.CommandHandlers[Dictionary.Add] = Dictionary.AddCommand;
			journal.CommandHandlers[Dictionary.BulkSet] = Dictionary.BulkSetCommand;
			journal.CommandHandlers[Dictionary.Clear] = Dictionary.ClearCommand;
			journal.CommandHandlers[Dictionary.Remove] = Dictionary.RemoveCommand;
		}
	}
}
