/*
 * Asset listing the characters for one environment index; each entry pairs a Character with its
 * inherited rarity toggles.
 */
using UnityEngine;
using System;
using MelriLor.Core;


[AssetCreator]
public class RoomCharacterDefinition: ScriptableObject
{
	[Serializable]
	public class CharacterData : RoomRarityToggles
	{
		public Character Data;
	}
	
	public int Environment;
	public CharacterData[] Characters;
}
