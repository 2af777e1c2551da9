namespace MelriLor.Core.Storage
{
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// A list stored under one key; like DictionaryValue, each change is written to the journal
	/// before the in-memory list changes, so a replay rebuilds it.
	/// </summary>
	public class ListValue : KeyValue, IEnumerable<Value>
	{
		List<Value> m_collection = new List<Value>();

		/// <summary>
		/// The whole list is journaled as one bulk set; the values are copied first, so the source
		/// may be the list this one replaces.
		/// </summary>
		public ListValue(
			string key,
			KeyValueStorage storage,
			Journal journal,
			IEnumerable<Value> values)
			: base(key, storage, journal)
		{
			m_collection.AddRange(values);
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.List.BulkSet,
					this.Key, new List<Value>(m_collection));
			}
		}

		public int Count
		{
			get
			{
				return m_collection.Count;
			}
		}

		public Value this[int index]
		{
			get
			{
				return m_collection[index];
			}
		}

		public void Add(Value value)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.List.Add,
					this.Key, value);
			}
			m_collection.Add(value);
		}

		public void Insert(int index, Value value)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.List.Insert,
					this.Key, index, value);
			}
			m_collection.Insert(index, value);
		}

		/// <summary>
		/// Journals only when a value was actually removed.
		/// </summary>
		public bool Remove(Value value)
		{
			if (m_collection.Remove(value))
			{
				if (m_storage != null && m_journal != null)
				{
					m_journal.AddCommand(
						Command.List.Remove,
						this.Key, value);
				}
				return true;
			}
			return false;
		}

		public void RemoveAt(int index)
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.List.RemoveAt,
					this.Key, index);
			}
			m_collection.RemoveAt(index);
		}

		public void Clear()
		{
			if (m_storage != null && m_journal != null)
			{
				m_journal.AddCommand(
					Command.List.Clear,
					this.Key);
			}
			m_collection.Clear();
		}

		public IEnumerator<Value> GetEnumerator()
		{
			return m_collection.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return m_collection.GetEnumerator();
		}
	}
}
