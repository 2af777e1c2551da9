/*
 * Button subclass that shows its state by turning child GameObjects on and off rather than using
 * the base tint or sprite swap, with a second set of objects for a call-to-action look.
 * DoStateTransition chooses which objects to show for the current selection state, and the CTA
 * flag decides which of the two sets may be active. A separate ready flag drives an optional
 * Animation, which is restarted after each state change while ready.
 */
using UnityEngine;
using UnityEngine.UI;

public class DCButton : Button
{
	public GameObject m_Normal;
	public GameObject m_Highlighted;
	public GameObject m_Pressed;
	public GameObject m_Disabled;
	public GameObject m_NormalCTA;
	public GameObject m_HighlightedCTA;
	public GameObject m_PressedCTA;
	public Animation m_readyAnimation;
	public GameObject[] m_readyOnlyObjects;
	
	/// <summary>
	/// Serialized so the CTA look can be set in the Inspector; at runtime change it through
	/// CallToActionEnabled so the visuals refresh.
	/// </summary>
	[SerializeField]
	private bool	m_IsCTA;
	private bool	m_IsReady;
	
	public bool CallToActionEnabled
	{
		set
		{
			m_IsCTA =  value;
			// Re-applies the current state at once, so the swap between normal and CTA objects
			// shows without waiting for a pointer event.
			DoStateTransition( currentSelectionState, true );
		}
		
		get
		{
			return m_IsCTA;
		}
	}
			
	public bool ReadyEnabled
	{
		set
		{			
			if ( m_readyAnimation != null )
			{
				// Acts only when the value changes, so setting true twice does not restart the
				// animation.
				if ( value == true && m_IsReady == false )
				{
					m_readyAnimation.Stop();
					m_readyAnimation.Play();
				}
				
				if ( value == false && m_IsReady == true )
				{
					// Make sure the whole thing is reset
					m_readyAnimation.clip.SampleAnimation(m_Normal, 0.0f);
					m_readyAnimation.Stop();
					
					if( m_readyOnlyObjects != null )
					{
						foreach( GameObject obj in m_readyOnlyObjects )
						{
							obj.SetActive( false );
						}
					}
				}
			}
			
			m_IsReady = value;
		}
		
		get
		{
			return m_IsReady;
		}
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		// A non-interactable button always shows the disabled objects, whatever state the base
		// class passed in.
		if (!this.interactable)
		{
			state = SelectionState.Disabled;
		}
		
		switch( state )
		{
		case SelectionState.Disabled:
			EnableGameObject( m_Normal, false );
			EnableGameObject( m_Highlighted, false  );
			EnableGameObject( m_Pressed, false  );
			EnableGameObject( m_Disabled, true  );

			// CTA state
			EnableGameObject( m_NormalCTA, false  );
			EnableGameObject( m_HighlightedCTA, false  );
			EnableGameObject( m_PressedCTA, false  );
			break;
			
		case SelectionState.Highlighted:
			// If no highlighted object is assigned, the normal object stays visible as the
			// highlight; the CTA pair below follows the same fallback.
			EnableGameObject( m_Normal,
				( !CallToActionEnabled && m_Highlighted == null ) );
			EnableGameObject( m_Highlighted,
				( !CallToActionEnabled && m_Highlighted != null ) );
			EnableGameObject( m_Pressed, false  );
			EnableGameObject( m_Disabled, false  );

			// CTA state
			EnableGameObject( m_NormalCTA,
				( CallToActionEnabled && m_HighlightedCTA == null ) );
			EnableGameObject( m_HighlightedCTA,
				( CallToActionEnabled && m_HighlightedCTA != null ) );
			EnableGameObject( m_PressedCTA, false  );
			break;
		case SelectionState.Normal:
			EnableGameObject( m_Normal, !CallToActionEnabled );
			EnableGameObject( m_Highlighted, false );
			EnableGameObject( m_Pressed, false  );
			EnableGameObject( m_Disabled, false  );

			// CTA state
			EnableGameObject( m_NormalCTA, CallToActionEnabled );
			EnableGameObject( m_HighlightedCTA, false  );
			EnableGameObject( m_PressedCTA, false  );
			break;
		case SelectionState.Pressed:
			EnableGameObject( m_Normal, false );
			EnableGameObject( m_Highlighted, false  );
			EnableGameObject( m_Pressed, !CallToActionEnabled );
			EnableGameObject( m_Disabled, false  );

			// CTA state
			EnableGameObject( m_NormalCTA, false  );
			EnableGameObject( m_HighlightedCTA, false  );
			EnableGameObject( m_PressedCTA, CallToActionEnabled );
			break;
		}


		// While ready, a stopped animation is restarted, so every transition leaves it running.
		if( m_readyAnimation != null &&
			m_IsReady == true &&
			m_readyAnimation.isPlaying == false )
		{
			m_readyAnimation.Stop();
			m_readyAnimation.Play();
		}
	}
	
	/// <summary>
	/// Skips null so any state object may be left unassigned.
	/// </summary>
	void EnableGameObject( GameObject go, bool enable )
	{
		if( go != null )
			go.SetActive( enable );
	}

}
