/*
 * Weighted random picker in which each key's chance is its proportion divided by the running total
 * of all proportions added.
 */
using MelriLor.Core;
using UnityEngine;
using System.Collections.Generic;

public class ProportionChance<T>
{
	private List<T> Keys { get; set; }
	private List<float> Chances { get; set; }
	private float Total { get; set; }

	public ProportionChance()
	{
		Keys = new List<T>();
		Chances = new List<float>();
		Total = 0f;
	}

	public void Add(T key, float proportion)
	{
		Keys.Add(key);
		Chances.Add(proportion);
		Total += proportion;
	}

	public T GetRandom(T defaultValue)
	{
		// The draw in [0, Total] selects the first key whose cumulative sum reaches it. With
		// weights 1 and 3 the cut points are 1 and 4, so a draw of 2.5 selects the second key.
		var prop = UnityEngine.Random.Range(0f, Total);
		var test = 0f;
		for (int i = 0; i < Chances.Count; ++i)
		{
			test += Chances[i];
			if (prop <= test)
				return Keys[i];
		}
		return defaultValue;
	}
}
