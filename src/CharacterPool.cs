/*
 * Indexes RoomCharacterDefinition assets by asset name and by environment. Each definition gets
 * one shared CharacterVisual, so an evolution state written through an environment list is also
 * seen through name lookups.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterPool : SingletonInstance<CharacterPool>
{
	public class CharacterVisual
    {
		public RoomCharacterDefinition          CharacterDefinition { get; set; }
		public CharacterEvolutionMappings.EvoState EvolutionState { get; set; }
	}

	public RoomCharacterDefinition[]			Definitions;

	private Dictionary<string, CharacterVisual> SortedDefinitions { get; set; }
	private List<CharacterVisual>[]				EnvironmentDefinitions { get; set; }

	public void Initialise()
    {
		if (SortedDefinitions == null)
			SortedDefinitions = new Dictionary<string, CharacterVisual>();
		if (EnvironmentDefinitions == null)
        {
			// There are six environment lists. An Environment value outside 0–5 throws when it is
			// added below.
			EnvironmentDefinitions = new List<CharacterVisual>[6];
			for (int i = 0; i < EnvironmentDefinitions.Length; i++)
				EnvironmentDefinitions[i] = new List<CharacterVisual>();
		}

		SortedDefinitions.Clear();
		for (int i = 0; i < EnvironmentDefinitions.Length; i++)
			EnvironmentDefinitions[i].Clear();

		for (int i = 0; i < Definitions.Length; i++)
        {
			var character = new CharacterVisual() { CharacterDefinition = Definitions[i] };
			CharacterVisual encoded = character;
			string key = Definitions[i].name;
			// Dictionary.Add throws on a duplicate asset name.
			SortedDefinitions.Add(key, encoded);

			int environment = Definitions[i].Environment;
			EnvironmentDefinitions[environment].Add(encoded);
		}

		for (int i = 0; i < EnvironmentDefinitions.Length; i++)
        {
			// Sorting by name makes each list's order independent of the Definitions array order.
			EnvironmentDefinitions[i].Sort(
				delegate(CharacterVisual a, CharacterVisual b)
                {
					return (a.CharacterDefinition.name).CompareTo(b.CharacterDefinition.name);
				}
			);
		}
	}
	
	public CharacterVisual GetResource(int environment, int room, int locator)
    {
		// Environment and room are shown 1-based and locator is not, so (0, 2, 5) gives
		// "env01_room03_locator05". An unknown key returns null.
		var key = string.Format("env{0:D2}_room{1:D2}_locator{2:D2}", environment + 1, room + 1, locator);
		CharacterVisual visual = null;
		SortedDefinitions.TryGetValue(key, out visual);
		return visual;
	}

	public List<CharacterVisual> GetResource (int environment)
    {
		if (0 <= environment && environment < EnvironmentDefinitions.Length)
			return EnvironmentDefinitions[environment];
		return null;
	}
}
