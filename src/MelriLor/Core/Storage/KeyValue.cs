namespace MelriLor.Core.Storage
{
	/// <summary>
	/// What KeyValueStorage holds under one key. Changes are journaled only when both storage and
	/// journal are set.
	/// </summary>
	public class KeyValue
	{
		public readonly string Key;

		protected KeyValueStorage m_storage;
		protected Journal m_journal;

		public KeyValue(
			string key,
			KeyValueStorage storage,
			Journal journal)
		{
			Key = key;
			m_storage = storage;
			m_journal = journal;
		}
	}
}
