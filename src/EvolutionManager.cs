/*
 * Assigns an evolution state to every pooled character, deterministically from a game seed. Awake
 * sorts the proportion tiers by reset count and normalises their six weights. GenerateEvolutions
 * picks the tier for the lifetime reset count, shuffles each environment's characters with the
 * seed and hands out states by slot. It then restores the global random seed and raises
 * OnSeedRegenerated.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class EvolutionManager : SingletonInstance<EvolutionManager>
{
	[Serializable]
	public class EvolutionProportion
    {
		public int NumResets;
		public float Proportion1;
		public float Proportion2;
		public float Proportion3;
		public float Proportion4;
		public float Proportion5;
		public float Proportion6;
		
		public float[] Proportions { get; set; }
	}

	public int NumResetsOverride = 0;
	public Action OnSeedRegenerated;

	public List<EvolutionProportion> Proportions;
	
	protected override void Awake()
    {
		base.Awake();
		
		Proportions.Sort(
			delegate(EvolutionProportion a, EvolutionProportion b)
            {
				return a.NumResets.CompareTo(b.NumResets);
			}
		);

		for (int i = 0; i < Proportions.Count; i++)
        {
			EvolutionProportion p = Proportions[i];
			// Normalises so the six weights sum to 1. For example, weights 1, 1, 2, 0, 0, 0 become
			// 0.25, 0.25, 0.5.
			float sum = p.Proportion1 + p.Proportion2 + p.Proportion3 + p.Proportion4 + p.Proportion5 + p.Proportion6;
			p.Proportions = new float[6];
			p.Proportions[0] = p.Proportion1 / sum;
			p.Proportions[1] = p.Proportion2 / sum;
			p.Proportions[2] = p.Proportion3 / sum;
			p.Proportions[3] = p.Proportion4 / sum;
			p.Proportions[4] = p.Proportion5 / sum;
			p.Proportions[5] = p.Proportion6 / sum;
		}
	}

	private void Start()
    {
		CharacterPool.Instance.Initialise();
	}

	public void RefreshEvolutions()
    {
		GenerateEvolutions();
	}

	public void OnLifeTimeResetsChanged()
    {
		GenerateEvolutions();
	}

	private void GenerateEvolutions()
    {
		// The global seed is saved so the fixed reseed below does not change randomness elsewhere.
		int seed = UnityEngine.Random.seed;

		var charPool = CharacterPool.Instance;
		var proportion = GetEvolutionProportion();

		for (int i = 0; i < 6; i++)
        {
			// Reseeding before each environment makes each shuffle depend only on the game seed
			// and that list.
			UnityEngine.Random.seed = ClickerGameController.Instance.EvolutionManagerSeed;
			// A copy is shuffled, so the pool's sorted list keeps its order while the shared
			// visuals still receive the states.
			var locatorCharList = new List<CharacterPool.CharacterVisual>(charPool.GetResource(i));
			locatorCharList.Shuffle();

			for (int j = 0; j < locatorCharList.Count; j++)
            {
				var locatorChar = locatorCharList[j];
				locatorChar.EvolutionState = GetEvoState(proportion, j, locatorCharList.Count);
			}
		}

		UnityEngine.Random.seed = seed;

		OnSeedRegenerated?.Invoke();
	}
	
	/// <summary>
	/// Gives slots from the last weight backward, and weight i maps to state i+1. For example, with
	/// 10 slots and weights 0.5, 0.3, 0.2, 0, 0, 0, slots 0–1 get GreenSkin, slots 2–4 get Glow and
	/// slots 5–9 get GasMask. Slots left over from rounding, or a null tier, fall back to GasMask.
	/// </summary>
	private CharacterEvolutionMappings.EvoState GetEvoState(EvolutionProportion proportion, int locatorID, int numLocators)
    {
		// Iterate backwards
		if (proportion != null)
        {
			int locatorCount = 0;
			for(int i = proportion.Proportions.Length - 1; i >= 0; i--)
            {
				int numCharForEvolution = Mathf.RoundToInt(proportion.Proportions[i] * numLocators);
				if (locatorCount <= locatorID && locatorID < locatorCount + numCharForEvolution)
					return (CharacterEvolutionMappings.EvoState) (i + 1);
				locatorCount += numCharForEvolution;
			}
		}
		return CharacterEvolutionMappings.EvoState.GasMask;
	}
	
	/// <summary>
	/// Tiers are sorted by ascending reset count, so the last tier at or below the count wins. If
	/// none qualify, the first tier is used, and an empty list gives null.
	/// </summary>
	private EvolutionProportion GetEvolutionProportion()
    {
		if (Proportions.Count > 0)
        {
			EvolutionProportion result = Proportions[0];
			int numResets = ClickerGameController.Instance.LifeTimeResets;
			for (int i = 0; i < Proportions.Count; i++)
            {
				if (Proportions[i].NumResets <= numResets)
					result = Proportions[i];
			}
			return result;
		}
		return null;
	}
}
