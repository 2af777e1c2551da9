/*
 * Generic helpers for arrays and lists: casting, membership, filling, counting, random picks and
 * removal. Random indices come from UnityEngine.Random.Range with an exclusive integer maximum.
 * The random pick and remove helpers return default(T) for a null or empty collection instead of
 * throwing. RemoveIf does its removal through RemoveRange.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

public static class ArrayExtensions
{
	public static T[] Cast<T>(this Array values)
	{
		T[] returnArray = new T[values.Length];
		for (int i = 0; i < values.Length; ++i)
		{
			returnArray[i] = (T)values.GetValue(i);
		}
		return returnArray;
	}

	/// <summary>
	/// Two nulls count as equal; otherwise Equals is called only on a non-null stored item.
	/// </summary>
	public static bool Contains<T>(this T[] values, T element)
	{
		foreach (T item in values)
		{
			// Null-safe comparison.
			if(item != null && item.Equals(element))
				return true;
			// Just in case someone tries to match two nulls.
			if(item == null && element == null)
				return true;
		}
		return false;
	}

	public static T GetRandom<T>(this T[] values)
	{
		if (values == null || values.Length == 0) return default(T);

		int randomIndex = UnityEngine.Random.Range(0, values.Length);
		return values[randomIndex];
	}

	public static void Set<T>(this T[] values, T value)
	{
		for (int i = 0; i < values.Length; i++)
		{
			values[i] = value;
		}
	}

	/// <summary>
	/// Fisher–Yates shuffle: slot i swaps with a random index in [i, Count). For 3 items, i=0 picks
	/// 0–2, i=1 picks 1–2 and i=2 keeps itself.
	/// </summary>
	public static void Shuffle<T>(this List<T> list)
	{
		for (int i = 0; i < list.Count; i++)
		{
			var temp = list[i];
			var randomIndex = UnityEngine.Random.Range(i, list.Count);
			list[i] = list[randomIndex];
			list[randomIndex] = temp;
		}
	}

	/// <summary>
	/// Each entry removes only the first equal element, so an entry listed twice removes two
	/// copies.
	/// </summary>
	public static void RemoveRange<T>(this List<T> list, List<T> items)
	{
		foreach (var toRemove in items)
		{
			list.Remove(toRemove);
		}
	}

	/// <summary>
	/// Matches are collected first because removing from the list while iterating it would throw;
	/// the removed items are returned in list order.
	/// </summary>
	public static List<T> RemoveIf<T>(this List<T> list, Predicate<T> pred)
	{
		var itemsToRemove = new List<T>();
		foreach (var item in list)
		{
			if (pred(item)) itemsToRemove.Add(item);
		}
		list.RemoveRange(itemsToRemove);
		return itemsToRemove;
	}

	public static T GetRandom<T>(this List<T> values)
	{
		if (values == null || values.Count == 0) return default(T);

		int randomIndex = UnityEngine.Random.Range(0, values.Count);
		return values[randomIndex];
	}

	public static T RemoveRandom<T>(this List<T> values)
	{
		if (values == null || values.Count == 0) return default(T);

		int randomIndex = UnityEngine.Random.Range(0, values.Count);
		T item = values[randomIndex];
		values.RemoveAt(randomIndex);
		return item;
	}

	public static T RemoveLast<T>(this List<T> values)
	{
		if (values.Count > 0)
		{
			T item = values[values.Count - 1];
			values.RemoveAt(values.Count - 1);
			return item;
		}
		else
		{
			return default(T);
		}
	}

	/// <summary>
	/// Requires a non-empty list; an empty one throws.
	/// </summary>
	public static T Last<T>(this List<T> values)
	{
		return values[values.Count - 1];
	}

	public static int CountIf<T>(this List<T> values, Predicate<T> pred )
	{
		int count = 0;

		for (int i = 0; i < values.Count; i++)
		{
			if( pred( values[i] ) )
			{
				count++;
			}
		}

		return count;
	}

	public static void ForEach<T>(this IEnumerable<T> values, Action<T> action)
	{
		foreach (T value in values)
		{
			action(value);
		}
	}
}
