using UnityEngine;

/// <summary>
/// Utility class for building GameObject representation of a character.
/// </summary>
public struct OddballRigCreationWizard
{
	/// <summary>
	/// Bit flags so each Enable call can be combined with the others; EnableAll is the union of the
	/// four single bits (value 15).
	/// </summary>
	[System.Flags]
	private enum Options
	{
		None				= (int)0,
		EnableAnimation		= (int)1 << 0,
		EnableAudio			= (int)1 << 1,
		EnableSpriteOffset	= (int)1 << 2,
		EnableUIScaling		= (int)1 << 3,
		EnableAll			= EnableAnimation | EnableAudio | EnableSpriteOffset | EnableUIScaling,
	}

	/// <summary>
	/// Starts as None, so a wizard built with no Enable calls yields a rig with the audio button
	/// hidden and no animation, offset or scaling.
	/// </summary>
	Options m_builderOptions;

	int m_spriteOffset;

	/// <summary>
	/// Enables animation on the created rig. 
	/// The animation will be set to play once the character is built.
	/// </summary>
	public OddballRigCreationWizard EnableAnimation()
	{
		m_builderOptions |= Options.EnableAnimation;
		// This is a struct, so each Enable call returns a modified copy; the calls must be chained
		// or the result reassigned, or the option is lost.
		return this;
	}

	/// <summary>
	/// Enables audio on the created rig. 
	/// The audio button will be enabled and setup once the character is built.
	/// </summary>
	public OddballRigCreationWizard EnableAudio()
	{
		m_builderOptions |= Options.EnableAudio;
		return this;
	}

	/// <summary>
	/// Enables sprite offseting (stencil) on the created rig. 
	/// Creates an overlay used to mask a portion of the character so it can be drawn on top of the background.
	/// If this specified, the sprite offset will be set once the character is built.
	/// </summary>
	public OddballRigCreationWizard EnableSpriteOffset(int offset)
	{
		m_builderOptions |= Options.EnableSpriteOffset;
		m_spriteOffset = offset;
		return this;
	}

	/// <summary>
	/// Enables UI scaling on the resulting character.
	/// </summary>
	public OddballRigCreationWizard EnableUIScaling()
	{
		m_builderOptions |= Options.EnableUIScaling;
		return this;
	}

	/// <summary>
	/// Uses the specified information and options to construct a character.
	/// </summary>
	/// <param name="locator">The transform this character should be placed as a child of.</param>
	/// <param name="data">The character data.</param>
	/// <returns>The root node of the character GameObject hierarchy.</returns>
	public GameObject Build(Transform locator, Character data)
	{
		GameObject rigPrefab = Resources.Load<GameObject>(CharacterBuilder.OddballRigAsset);
		GameObject rig = Object.Instantiate(rigPrefab);
		// Passing false keeps the prefab's local position, rotation and scale relative to the
		// locator instead of preserving its world transform.
		rig.transform.SetParent(locator, false);

		// setup the animation
		if((m_builderOptions & Options.EnableAnimation) == Options.EnableAnimation)
		{
			CharacterAnimation anim = rig.GetComponent<CharacterAnimation>();
			// Without a clip on the data, the prefab's own default clip is kept.
			if(data.Animation != null)
				anim.DefaultClip = data.Animation;
			anim.Initialise();
			anim.Play();
		}

		// setup the audio button
		CharacterAudio audio = rig.GetComponent<CharacterAudio>();
		if((m_builderOptions & Options.EnableAudio) == Options.EnableAudio)
		{
			audio.Character = data;
			audio.Button.SetActive(true);
			BoxCollider collider = audio.Button.GetComponent<BoxCollider>();
			collider.center = data.UIBoundingBoxCenter;
			collider.size = data.UIBoundingBoxSize;
		}
		else
		{
			// The prefab's button state is not relied on; it is set explicitly on both paths.
			audio.Button.SetActive(false);
		}

		// build the character
		CharacterBuilder builder = rig.GetComponent<CharacterBuilder>();
		// Culling runs before Build so that only nodes the character uses are built.
		builder.CullUnusedNodes(data);
		builder.Build(data, CharacterEvolutionMappings.EvoState.Normal);

		// offset the character so it is at a normal height in the sprite layers
		if((m_builderOptions & Options.EnableSpriteOffset) == Options.EnableSpriteOffset)
		{
			// The locator's sibling index is combined with the stored offset, so moving the
			// locator in the hierarchy changes the sprite layering.
			builder.SetSpriteOffsets(locator.GetSiblingIndex(), m_spriteOffset);
		}

		if((m_builderOptions & Options.EnableUIScaling) == Options.EnableUIScaling)
		{
			// Uniform scale on all three axes, for example a factor of 0.5 halves the rig in each
			// direction.
			rig.transform.localScale =  new Vector3(data.UIScaleFactor, data.UIScaleFactor, data.UIScaleFactor);
		}

		return rig;
	}
}
