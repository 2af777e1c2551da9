/*
 * Asset listing the node paths CharacterBuilder activates for one evolution state.
 */
using UnityEngine;
using System.Collections.Generic;

public class CharacterDefinition : ScriptableObject
{
	public string											Name;
	public CharacterEvolutionMappings.EvoState				EvoState;
	public List<string>                                     ActiveNodes;
}
