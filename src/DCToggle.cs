/*
 * Toggle subclass that shows its state by activating child GameObjects chosen from on/off,
 * normal/highlighted/pressed/disabled and plain/call-to-action variants. Each transition first
 * turns every variant off and then turns on the ones that match isOn, the CTA flag and the
 * selection state; m_NormalOff is handled last through a computed flag. A runtime listener on
 * onValueChanged re-runs the transition when isOn flips, and SetIsOnStateSilently mutes only
 * persistent listeners, so that refresh still happens. An optional ready Animation is started or
 * reset through RefreshAnimationState, and a coroutine finishes the reset.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class DCToggle : UnityEngine.UI.Toggle
{
	public GameObject m_NormalOff;
	public GameObject m_HighlightedOff;
	public GameObject m_PressedOff;
	public GameObject m_DisabledOff;
	public GameObject m_NormalOn;
	public GameObject m_HighlightedOn;
	public GameObject m_PressedOn;
	public GameObject m_DisabledOn;
	public GameObject m_NormalOffCTA;
	public GameObject m_HighlightedOffCTA;
	public GameObject m_PressedOffCTA;
	public GameObject m_NormalOnCTA;
	public GameObject m_HighlightedOnCTA;
	public GameObject m_PressedOnCTA;
	public Animation m_readyAnimation;
	public GameObject[] m_readyOnlyObjects;
	
	[SerializeField]
	private bool	m_IsCTA;
	/// <summary>
	/// Last isOn value seen by InternalUpdateOnOffState, used to skip refreshes when nothing
	/// changed.
	/// </summary>
	private	bool	m_internalIsOn;
	private bool	m_IsReady;
	/// <summary>
	/// Pending reset coroutine; each refresh stops it first, so two resets never run at once.
	/// </summary>
	private Coroutine	m_resetCoroutine;
	/// <summary>
	/// Invoked after the base handler has toggled isOn, so listeners see the new value.
	/// </summary>
	public Button.ButtonClickedEvent m_onClick;
	
	public bool CallToActionEnabled
	{
		set
		{
			m_IsCTA =  value;
			DoStateTransition(currentSelectionState, true);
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
			// Runs only on a real change; DoStateTransition also calls RefreshAnimationState
			// directly on every state change.
			if ( m_readyAnimation != null && value != m_IsReady)
			{
				RefreshAnimationState(value);
			}
			
			m_IsReady = value;
		}
		
		get
		{
			return m_IsReady;
		}
	}
	
	public void RefreshAnimationState(bool value)
	{
		// The animation object is forced active so the clip can be played or posed. Its earlier
		// active state is restored afterwards: directly when turning on, and at the end of
		// ResetAnimation when turning off.
		bool previouslyActive = m_readyAnimation.gameObject.activeSelf;
		m_readyAnimation.gameObject.SetActive(true);
		m_readyAnimation.enabled = false;
		m_readyAnimation.enabled = true;
		if ( m_resetCoroutine != null )
		{
			StopCoroutine(m_resetCoroutine);
			m_resetCoroutine = null;
		}
		if ( value )
		{
			// Starts only from a rewound clip, so repeated calls while ready, such as one per
			// transition, leave a running animation alone.
			if (m_readyAnimation[m_readyAnimation.clip.name].time == 0.0f) 
			{
				m_readyAnimation.Stop();
				m_readyAnimation.Play();
			}
			m_readyAnimation.gameObject.SetActive(previouslyActive);
		}
		else
		{
			m_resetCoroutine = StartCoroutine(ResetAnimation(previouslyActive));	
		}
	}
	
	/// <summary>
	/// Playing and setting time to 0 poses the first frame, and readyOnlyObjects are hidden. When
	/// interactable, it waits for the end of the frame before stopping. Otherwise the whole routine
	/// finishes synchronously inside StartCoroutine.
	/// </summary>
	System.Collections.IEnumerator ResetAnimation(bool previouslyActive)
	{
		if( m_readyOnlyObjects != null )
		{
			foreach( GameObject obj in m_readyOnlyObjects )
			{
				obj.SetActive( false );
			}
		}
		m_readyAnimation.Play();
		m_readyAnimation[m_readyAnimation.clip.name].time = 0.0f;
		if ( interactable )
		{
			yield return new WaitForEndOfFrame();
		}
		m_readyAnimation.Stop();
		m_readyAnimation.gameObject.SetActive(previouslyActive);
	}
	
	protected override void Awake()
	{
		base.Awake();
		// This is a runtime listener, not a persistent one, so DisableEventListeners never mutes
		// it.
		onValueChanged.AddListener( InternalUpdateOnOffState );
		m_internalIsOn = isOn;
	}

	protected override void DoStateTransition(SelectionState state, bool instant)
	{
		
		// m_NormalOff is left out here and is set once at the end from enableNormalOff.
		DisableGameObject( m_HighlightedOff,
			m_PressedOff,
			m_DisabledOff,
			m_NormalOn,
			m_HighlightedOn,
			m_PressedOn,
			m_DisabledOn,
			m_NormalOffCTA,
			m_HighlightedOffCTA,
			m_PressedOffCTA,
			m_NormalOnCTA,
			m_HighlightedOnCTA,
			m_PressedOnCTA );
			
		bool enableNormalOff = false;
		
		switch( state )
		{
		case SelectionState.Disabled:
			// Handle Disabled State
			EnableGameObject( m_DisabledOff, !isOn || m_DisabledOn == null );
			EnableGameObject( m_DisabledOn, isOn );
			break;
		
		case SelectionState.Highlighted:
			// Example: off, no CTA and no m_HighlightedOff assigned gives true, so the normal off
			// object stands in for the highlight.
			enableNormalOff = !isOn &&
				!CallToActionEnabled &&
				m_HighlightedOff == null;
				
			// Handle Highlighted State
			EnableGameObject( m_HighlightedOff,
				!isOn &&
				!CallToActionEnabled &&
				m_HighlightedOff != null );
				
			EnableGameObject( m_NormalOffCTA,
				!isOn &&
				CallToActionEnabled &&
				m_HighlightedOffCTA == null);
				
			EnableGameObject( m_HighlightedOffCTA,
				!isOn &&
				CallToActionEnabled &&
				m_HighlightedOffCTA != null );
				
			EnableGameObject( m_NormalOn,
				isOn &&
				!CallToActionEnabled &&
				m_HighlightedOn == null );
				
			EnableGameObject( m_HighlightedOn,
				isOn &&
				!CallToActionEnabled &&
				m_HighlightedOn != null );
				
			EnableGameObject( m_NormalOnCTA,
				isOn &&
				CallToActionEnabled &&
				m_HighlightedOnCTA == null );
				
			EnableGameObject( m_HighlightedOnCTA,
				isOn &&
				CallToActionEnabled &&
				m_HighlightedOnCTA != null );
			break;
			
		case SelectionState.Normal:
			enableNormalOff = !isOn &&
				!CallToActionEnabled;
				
			// Handle Normal State
			EnableGameObject( m_NormalOffCTA, !isOn && CallToActionEnabled );
			
			EnableGameObject( m_NormalOn, isOn && !CallToActionEnabled );

			EnableGameObject( m_NormalOnCTA, isOn && CallToActionEnabled );
			break;
			
		case SelectionState.Pressed:
			// Handle Pressed State
			EnableGameObject( m_PressedOff,
				!isOn &&
				!CallToActionEnabled );
				
			EnableGameObject( m_PressedOffCTA,
				!isOn &&
				CallToActionEnabled );
				
			EnableGameObject( m_PressedOn,
				isOn &&
				!CallToActionEnabled );
				
			EnableGameObject( m_PressedOnCTA,
				isOn &&
				CallToActionEnabled );
			break;
		}
		
		if( m_NormalOff != null )
			m_NormalOff.SetActive( enableNormalOff );

		// Every transition re-applies the ready animation. This either leaves a running clip alone
		// or re-runs the reset.
		if( m_readyAnimation != null )
		{
			RefreshAnimationState(m_IsReady);
		}
	}
	
	public override void OnPointerClick( PointerEventData eventData )
	{
		base.OnPointerClick( eventData );
		
		if( m_onClick != null )
			m_onClick.Invoke();
	}
	
	void DisableGameObject( params GameObject[] gos )
	{
		foreach( GameObject go in gos )
		{
			if( go != null ) {
				go.SetActive( false );
			}
		}
	}
	
	/// <summary>
	/// Only ever activates; deactivation is done up front by DisableGameObject.
	/// </summary>
	void EnableGameObject( GameObject go, bool enable )
	{
		if( go != null )
		{
			if( enable )
				go.SetActive( true );
		}
	}
	
	private void InternalUpdateOnOffState( bool isOn )
	{
		if( isOn != m_internalIsOn )
		    DoStateTransition(currentSelectionState, true);

		m_internalIsOn = isOn;
	}
	
	public void SetIsOnStateSilently( bool on )
	{
		// Only persistent, Inspector-wired listeners are muted; the runtime
		// InternalUpdateOnOffState still fires, so the visuals update.
		DisableEventListeners( onValueChanged );
		
		isOn = on;
		
		// Every persistent listener is set back to RuntimeOnly, whatever state it had before.
		EnableEventListeners( onValueChanged );
	}
	
	private static void DisableEventListeners( UnityEventBase unityEvent )
	{
		for( int i = 0; i < unityEvent.GetPersistentEventCount(); i++ )
			unityEvent.SetPersistentListenerState( i, UnityEventCallState.Off );
	}
	
	private static void EnableEventListeners( UnityEventBase unityEvent )
	{
		for( int i = 0; i < unityEvent.GetPersistentEventCount(); i++ )
			unityEvent.SetPersistentListenerState( i, UnityEventCallState.RuntimeOnly );
	}
	
}
