/*
 * Clears CallToActionEnabled on a DCButton or DCToggle on the same object the first time it is
 * clicked or changes value. Either component may be absent.
 */
using UnityEngine;

public class SingleUseCTA : MonoBehaviour
{
    private DCButton m_button;
    private DCToggle m_toggle;

    private void OnEnable()
    {
        // Components are looked up on every enable, and OnDisable removes the listeners, so
        // re-enabling never adds a second one.
        m_button = GetComponent<DCButton>();
        m_toggle = GetComponent<DCToggle>();
        if (m_button != null)
        {
            m_button.onClick.AddListener(OnClicked);
        }
        if (m_toggle != null)
        {
            m_toggle.onValueChanged.AddListener(OnValueChanged);
        }
    }

    private void OnDisable()
    {
        if (m_button != null)
        {
            m_button.onClick.RemoveListener(OnClicked);
        }
        if (m_toggle != null)
        {
            m_toggle.onValueChanged.RemoveListener(OnValueChanged);
        }
    }

    private void OnClicked()
    {
        // The Unity object check skips a destroyed button as well as a missing one.
        if (m_button && m_button.CallToActionEnabled)
        {
            m_button.CallToActionEnabled = false;
        }
    }

    private void OnValueChanged(bool on)
    {
        if (m_toggle && m_toggle.CallToActionEnabled)
        {
            m_toggle.CallToActionEnabled = false;
        }
    }
}
