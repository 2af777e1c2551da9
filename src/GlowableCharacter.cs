/*
 * Pushes an outline size and the sprite's bounds centre into the material of the first child's
 * sprite renderer. SetOutlineParameters marks the values dirty and applies them at once by calling
 * Update; later frames do nothing until the values are marked dirty again.
 */
using UnityEngine;

public class GlowableCharacter : MonoBehaviour
{
	public enum GlowableType
	{
		Small,
		Medium,
		Large
	}
	
	public GlowableType m_type;
	public float m_outlineSize;
	
	protected Vector3 m_outlineCenter;
	protected bool m_dirty = false;
	
	public void SetOutlineParameters(float outlineSize)
	{
		m_outlineSize = outlineSize;
		m_dirty = true;
		Update();
		return;
	}

	public void Update()
	{
		// With no children the dirty flag stays set, so the values are tried again each frame
		// until a child appears.
		if (m_dirty && this.transform.childCount > 0)
		{
			// Resize glow in sprite DEV-9403
			
			// get child renderer
			SpriteRenderer childSpriteRenderer = this.transform.GetChild(0).GetComponentInChildren<SpriteRenderer>();
			if (childSpriteRenderer)
			{
				// get bounds of sprite
				m_outlineCenter = childSpriteRenderer.sprite.bounds.center;
				
				// update values
				childSpriteRenderer.material.SetVector("_Center", m_outlineCenter);
				childSpriteRenderer.material.SetFloat("_OutlineSize", m_outlineSize);
			}
			
			// Cleared even when no sprite renderer was found, so that case is not retried.
			m_dirty = false;
		}
	}
}
