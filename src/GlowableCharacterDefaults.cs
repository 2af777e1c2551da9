/*
 * Maps each GlowableType to an editable outline size and applies it to every GlowableCharacter
 * under this object, inactive ones included, because GetComponentsInChildren is called with true.
 */
using UnityEngine;

public class GlowableCharacterDefaults : MonoBehaviour
{
	public float m_smallOutlineSize = 0.3f;
	public float m_mediumOutlineSize = 0.2f;
	public float m_largeOutlineSize = 0.1f;
	
	public float GetOutlineSizeFromType(GlowableCharacter.GlowableType type)
	{
		if (type == GlowableCharacter.GlowableType.Large)
			return m_largeOutlineSize;
		if (type == GlowableCharacter.GlowableType.Medium)
			return m_mediumOutlineSize;
		
		// Any type other than Large or Medium gets the small size.
		return m_smallOutlineSize; // Small is default
	}
	
	public void InitialiseGlows()
	{
		GlowableCharacter[] glowables = GetComponentsInChildren<GlowableCharacter>(true);
		// initialise glows to their default values
		for(int i = 0; i < glowables.Length; i++)
		{
			glowables[i].SetOutlineParameters(GetOutlineSizeFromType(glowables[i].m_type));
		}
	}
}
