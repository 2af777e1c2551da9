/*
 * Asset holding a character's per-evolution definitions, evolution node flags, body and incident
 * animation clips, random and ordered voice clips with a playback volume, and the scale and
 * bounding box used for its UI.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Character : ScriptableObject
{
	[Serializable]
	public class EvoNode
	{
		public string Context;
		public bool ActiveOnNormal;
		public bool ActiveOnGasMask;
		public bool ActiveOnGlow;
		public bool ActiveOnGreenSkin;
		public bool ActiveOnAntenna;
        public bool ActiveOnNose;
        public bool ActiveOnArms;
	}

    /// <summary>
    /// CharacterBuilder.Build indexes this array by the integer value of an EvoState, so entries
    /// must follow the enum order.
    /// </summary>
    public CharacterDefinition[] Definitions;
	public List<EvoNode> EvolutionData;
	
	public AnimationClip	Animation;
	public AnimationClip	IncidentAnimation;

	[Header("Audio")]
	public AudioClip[]      RandomVoiceClips;
	public AudioClip[]      SetVoiceClips;
	public float			Volume = 0.15f;

	[Header("UI")]
	public float			UIScaleFactor = 1f;
	public Vector3          UIBoundingBoxCenter = new Vector3(0f, 0.53f, 0f);
	public Vector3          UIBoundingBoxSize = new Vector3(0.8f, 1.25f, 1f);
}
