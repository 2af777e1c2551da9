/*
 * Turns the DCToggle's call-to-action on only while AdBoostManager's multiplier is exactly 1,
 * refreshing on enable and on each change while enabled.
 */
using UnityEngine;

public class MultiplierButtonCTA : MonoBehaviour 
{

    DCToggle m_toggle;

	// Use this for initialization
	void OnEnable () 
    {	
        m_toggle = GetComponent<DCToggle>();

        AdBoostManager.Instance.onMultiplierChanged += OnMultiplierChanged;

        OnMultiplierChanged();
	}

    void OnDisable()
    {
        // Unsubscribing here pairs with the subscription in OnEnable, so repeated enables do not
        // stack handlers.
        AdBoostManager.Instance.onMultiplierChanged -= OnMultiplierChanged;
    }

    void OnMultiplierChanged()
    {
        if(m_toggle != null)
        {
            m_toggle.CallToActionEnabled = AdBoostManager.Instance.CurrentMultiplier == 1;
        }
    }
}
