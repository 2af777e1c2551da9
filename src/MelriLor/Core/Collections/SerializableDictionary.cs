using System;
using System.Collections.Generic;

namespace MelriLor.Core.Collections
{
	/// <summary>
	/// A dictionary that can be a field of a serialised object, such as ProductProperties on a
	/// StoreProduct.
	/// </summary>
	[Serializable]
	public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
	{
	}
}
