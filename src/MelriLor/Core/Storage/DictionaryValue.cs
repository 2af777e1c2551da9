/*
 * A stored dictionary of string keys to Values that records each change in the journal as well as
 * applying it in memory. Mutating members, the constructors included, write a Command.Dictionary
 * code, this value's Key and the arguments to m_journal when both storage and journal are set, and
 * the handlers in Command replay those codes. Reads go straight to the inner Dictionary. The
 * generic, untyped IDictionary and ICollection interfaces all work on the same inner collection.
 */
namespace MelriLor.Core.Storage
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	
	public class DictionaryValue : KeyValue, IDictionary, IDictionary<string, Value>
	{
		Dictionary<string, Value> m_collection = new Dictionary<string, Value>();
		
		public DictionaryValue(
			string key,
			KeyValueStorage storage,
			Journal journal)
			: base( key, storage, journal )
		{
			m_journal = journal;
		}
		public DictionaryValue(
						string key,
						KeyValueStorage storage,
						Journal journal,
						IEnumerable<KeyValuePair<string, Value>> values )
			: this(key, storage, journal)
		{
			// Keys in values must be distinct. The BulkSet, with keys and values flattened into
			// one alternating argument list, is journaled before the entries are added, and a
			// duplicate key throws in the second loop.
			if (m_storage != null && m_journal != null)
			{
				List<Value> argument = new List<Value>();
				foreach (KeyValuePair<string, Value> value in values)
				{
					argument.Add(value.Key);
					argument.Add(value.Value);
				}
				m_journal.AddCommand(
					Command.Dictionary.BulkSet,
					this.Key, argument);
			}

			foreach (KeyValuePair<string, Value> value in values)
			{
				m_collection.Add(value.Key, value.Value);
			}
		}

		public DictionaryValue(
			string key,
			KeyValueStorage storage,
			Journal journal,
			params Value[] values)
			: this(key, storage, journal)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.Dictionary.BulkSet,
					this.Key, values);
			}

			// The values alternate key and value; with five elements, the loop adds only the pairs
			// at indexes (0, 1) and (2, 3).
			for (int i = 0; i < values.Length && i+1 < values.Length; i+=2)
			{
				m_collection.Add(values[i], values[i+1]);
			}
		}

		#region IEnumerable implementation

		IEnumerator<KeyValuePair<string, Value>> IEnumerable<KeyValuePair<string, Value>>.GetEnumerator ()
		{
			return m_collection.GetEnumerator();
		}

		IEnumerator System.Collections.IEnumerable.GetEnumerator ()
		{
			return m_collection.GetEnumerator();
		}

		#endregion

		#region IDictionary implementation

		IDictionaryEnumerator IDictionary.GetEnumerator ()
		{
			return ((IDictionary)m_collection).GetEnumerator();
		}

		ICollection IDictionary.Keys {
			get
			{
				return m_collection.Keys;
			}
		}

		ICollection IDictionary.Values {
			get
			{
				return m_collection.Values;
			}
		}

		public Value Get(string key)
		{
			if (ContainsKey(key))
			{
				return m_collection[key];
			}
			return null;
		}

		public T Get<T>(string key, T defaultValue) where T : IConvertible
		{
			if (ContainsKey(key))
			{
				// The stored Data is cast to T, which throws InvalidCastException when its runtime
				// type is not T; only a missing key returns defaultValue.
				return (T)m_collection[key].Data;
			}
			return defaultValue;
		}

		public T Get<T>(string key) where T : IConvertible
		{
			Value val = Get(key);
			if (val != null)
			{
				return (T)val.Data;
			}
			else
			{
				return default(T);
			}
		}


		public void Add(string key, Value value) {
			Value val = Get(key);
			// An equal value for an existing key writes nothing and does not throw; a different
			// value throws on the duplicate key before anything is journaled.
			if (val == null || !val.Equals(value))
			{
				if (ContainsKey(key))
				{
					throw new ArgumentException("An item with the same key has already been added.", "key");
				}
				if (m_storage != null && m_journal != null)
				{
					m_journal.AddCommand(
						Command.Dictionary.Add,
						this.Key, key, value);
				}
				m_collection.Add(key, value);
			}
		}

		public bool ContainsKey (string key)
		{
			return m_collection.ContainsKey(key);
		}
		
		public ICollection<string> Keys {
			get {
				return m_collection.Keys;
			}
		}
		
		public bool Remove (string key)
		{
			// The removal is journaled only when a key was actually removed, so removing a missing
			// key records no command.
			if (m_collection.Remove(key))
			{
				if (m_storage != null && m_journal != null)
				{
					m_journal.AddCommand(
						Command.Dictionary.Remove,
						this.Key,
						key);
				}
				return true;
			}
			return false;
		}
		
		public bool TryGetValue (string key, out Value value)
		{
			return m_collection.TryGetValue (key, out value);
		}

		public bool TryGetValue<T> (string key, out T value) where T : IConvertible
		{
			Value val = null;
			if (m_collection.TryGetValue (key, out val))
			{
				value = (T)val.Data;
				return true;
			}
			else
			{
				value = default(T);
				return false;
			}
		}
		
		public ICollection<Value> Values {
			get {
				return m_collection.Values;
			}
		}
		
		public Value this[string key] {
			get
			{
				return Get(key);
			}
			set
			{
				Value val = Get(key);
				// Unlike Add, assignment stores the value whether or not the key exists. It
				// journals under the same Dictionary.Add code only when the new value differs from
				// the stored one, so assigning an equal value writes nothing to the journal.
				if (val == null || !val.Equals(value))
				{
					if (m_storage != null && m_journal != null)
					{
						m_journal.AddCommand(
							Command.Dictionary.Add,
							this.Key, key, value);
					}
				}
				m_collection[key] = value;
			}
		}

		#endregion

		#region IDictionary<string,Value> implementation
		
		public void Add (KeyValuePair<string, Value> item)
		{
			this.Add(item.Key, item.Value);
		}
		
		public void Clear ()
		{
			// Clear is journaled even when the dictionary is already empty.
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.Dictionary.Clear,
					this.Key);
			}
			m_collection.Clear();
		}
		
		public bool Contains (KeyValuePair<string, Value> item)
		{
			Value val = Get(item.Key);
			// A pair matches only when the key exists and the stored value Equals the given one;
			// Remove(KeyValuePair) relies on this check before removing by key.
			return val != null && item.Value.Equals(val);
		}
		
		public void CopyTo (KeyValuePair<string, Value>[] array, int arrayIndex)
		{
			((ICollection<KeyValuePair<string, Value>>)m_collection).CopyTo(array, arrayIndex);
		}
		
		public int Count {
			get {
				return m_collection.Count;
			}
		}
		
		public bool IsReadOnly {
			get {
				return false;
			}
		}
		
		public bool Remove (KeyValuePair<string, Value> item)
		{
			if (Contains(item))
			{
				return Remove(item.Key);
			}
			return false;
		}
		
		#endregion
		
		#region IDictionary implementation
		
		/// <summary>
		/// The untyped IDictionary members go through the typed members, so their changes are
		/// journaled like any other.
		/// </summary>
		public void Add (object key, object value)
		{
			// is string, value is value
			if (key is string && value is Value)
			{
				this.Add(key as string, value as Value);
			}
		}
		
		public bool Contains (object key)
		{
			// Non-string keys are never present, and the untyped Add, Remove and indexer silently
			// ignore keys or values of the wrong type.
			return key is string && this.m_collection.ContainsKey(key as string);
		}
		
		public bool IsFixedSize {
			get {
				return false;
			}
		}
		
		public void Remove (object key)
		{
			if (key is string)
			{
				this.Remove(key as string);
			}
		}
		
		
		public object this [object key] {
			get {
				if (key is string)
				{
					// Returns null for a missing string key, like the typed indexer.
					return Get(key as string);
				}
				return null;
			}
			set {
				if (key is string && value is Value)
				{
					this[key as string] = value as Value;
				}
			}
		}

		#endregion
		
		#region ICollection implementation
		
		public void CopyTo (Array array, int index)
		{
			((ICollection)m_collection).CopyTo(array, index);
		}
		
		public bool IsSynchronized {
			get {
				return false;
			}
		}
		
		public object SyncRoot {
			get {
				// Returns null rather than an object to lock on, and IsSynchronized reports false.
				return null;
			}
		}

		#endregion
	}
}
