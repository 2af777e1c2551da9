/*
 * Slides this object's x position between its starting spot and a spot Distance away. The slide
 * follows an AnimationCurve over MaxTime seconds, and a legacy clip can optionally play alongside
 * it. Exit and enter calls are counted, so several callers can hide it, and it only slides back
 * once every exit has been matched by an enter. An ElapsedTime below zero marks it idle, and when
 * an exit slide finishes it deactivates Content.
 */
using UnityEngine;

using System;

public class MainScreenAnimation :  MonoBehaviour
{
	public AnimationCurve Curve;
	
	public float Distance;
	public float MaxTime;
	private float ElapsedTime{ get; set; }
	
	private float m_OnScreenPosition;
	private float StartPosition{ get; set; }
	private float EndPosition{ get; set; }
	
	public GameObject Content;
	
	private Action OnAnimationComplete{ get; set; }
	
	public Animation Animation;
	public string ExitAnimationName;
	public string EnterAnimationName;
	
	/// <summary>
	/// Example: two exits make the count 2. The first enter drops it to 1 and nothing moves; the
	/// second reaches 0 and slides back.
	/// </summary>
	private int m_HideCount;
	
	void Awake()
	{
		ElapsedTime = -1.0f;
		
		m_OnScreenPosition = transform.localPosition.x;
		
		m_HideCount = 0;
	}
	
	void Update ()
	{
		if(ElapsedTime >= 0.0f)
		{
			ElapsedTime += Time.deltaTime;
			
			float time = Mathf.Clamp(ElapsedTime/MaxTime, 0.0f, 1.0f);
			
			float adjusted = Curve.Evaluate(time);
			
			float currentValue = Mathf.Lerp(StartPosition, EndPosition, adjusted);
			
			Vector3 position = transform.localPosition;
			position.x = currentValue;
			
			transform.localPosition = position;
			
			if(ElapsedTime >= MaxTime)
			{
				//Stop update
				ElapsedTime = -1.0f;
				
				//Notify
				if(OnAnimationComplete != null)
				{
					OnAnimationComplete();
				}
			}
		}
	}

	public void PlayEnterAnimation ()
	{
		if(m_HideCount > 0)
			m_HideCount--;
		
		if(m_HideCount == 0)
		{
			StartPosition = transform.localPosition.x;
			EndPosition = m_OnScreenPosition;
			
			// If a slide is already running, its elapsed time is kept rather than restarted.
			if(ElapsedTime < 0.0f)
				ElapsedTime = 0.0f;
			
			Content.SetActive(true);

			// Drops a pending exit callback so that an exit cut short does not hide Content after
			// this enter.
			OnAnimationComplete = null;
			
			if(Animation != null && !string.IsNullOrEmpty(EnterAnimationName))
			{
				Animation.Play(EnterAnimationName);
			}
		}
	}
	
	public void PlayExitAnimation ()
	{
		m_HideCount ++;
		
		if(m_HideCount > 0 )
		{
			StartPosition = transform.localPosition.x;
			EndPosition = m_OnScreenPosition + Distance;
			
			if(ElapsedTime < 0.0f)
				ElapsedTime = 0.0f;
			
			Content.SetActive(true);
			
			OnAnimationComplete = delegate{
				Content.SetActive(false);
			};
			
			if(Animation != null && !string.IsNullOrEmpty(ExitAnimationName))
			{
				Animation.Play(ExitAnimationName);
			}
		}
	}
}
