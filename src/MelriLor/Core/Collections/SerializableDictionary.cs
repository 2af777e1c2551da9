using System;
using System.Collections.Generic;
using UnityEngine;

namespace MelriLor.Core.Collections
{
	/// <summary>
	/// A dictionary that can be a field of a serialised object, such as ProductProperties on a
	/// StoreProduct. Unity cannot serialise a dictionary, so the pairs are kept as two lists.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
	{
		[SerializeField] private List<TKey> m_keys = new List<TKey>();
		[SerializeField] private List<TValue> m_values = new List<TValue>();

		public void OnBeforeSerialize()
		{
			m_keys = new List<TKey>(Keys);
			m_values = new List<TValue>(Values);
		}

		public void OnAfterDeserialize()
		{
			Clear();
			for (int i = 0; i < m_keys.Count && i < m_values.Count; i++)
			{
				this[m_keys[i]] = m_values[i];
			}
		}
	}
}
