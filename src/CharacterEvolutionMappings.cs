/*
 * Switches GameObjects on and off per evolution. Each EvoNode holds one flag per state, and
 * ApplyEvolutionState sets every listed node's active state to its flag for the given state.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class CharacterEvolutionMappings : MonoBehaviour
{
    /// <summary>
    /// Integer values serve as indices. Character.Definitions is indexed by state, and
    /// EvolutionManager maps proportion index i to state i+1, so it never assigns Normal.
    /// </summary>
    public enum EvoState
    {
        Normal,
        GasMask,
        Glow,
        GreenSkin,
        Antenna,
        Nose,
        Arms
    }

	[Serializable]
	public class EvoNode
    {
		public GameObject	Node;
		public string		Context;
		public bool			ActiveOnNormal;
		public bool			ActiveOnGasMask;
		public bool			ActiveOnGlow;
		public bool			ActiveOnGreenSkin;
		public bool			ActiveOnAntenna;
        public bool			ActiveOnNose;
        public bool			ActiveOnArms;

		public void SetActive(EvoState state)
        {
			// A value outside the named states matches no case and leaves the node unchanged.
			switch (state)
            {
				case EvoState.Normal:
					Node.SetActive(ActiveOnNormal);
					break;
				case EvoState.GasMask:
					Node.SetActive(ActiveOnGasMask);
					break;
				case EvoState.Glow:
					Node.SetActive(ActiveOnGlow);
					break;
				case EvoState.GreenSkin:
					Node.SetActive(ActiveOnGreenSkin);
					break;
				case EvoState.Antenna:
					Node.SetActive(ActiveOnAntenna);
					break;
                case EvoState.Nose:
                    Node.SetActive(ActiveOnNose);
                    break;
                case EvoState.Arms:
                    Node.SetActive(ActiveOnArms);
                    break;
            }
		}
	}

	public List<EvoNode>	EvolutionNodes;

	public void ApplyEvolutionState(EvoState state)
    {
		for (int i = 0; i < EvolutionNodes.Count; i++)
			EvolutionNodes[i].SetActive(state);
	}
}
