/*
 * Shows ShopManager's CoinClonerMultiplier through Format and replays this object's Animation
 * whenever the shop reports a change.
 */
using UnityEngine;
using UnityEngine.UI;

public class MultiplierBoostIcon : MonoBehaviour
{
    Text m_text;

    /// <summary>
    /// N0 formats with the culture's digit grouping and no decimals, so a multiplier of 1500 can
    /// read x1,500 after the smaller x.
    /// </summary>
    public string Format = "<size=56>x</size>{0:N0}";

    Animation m_animation;

	void Start ()
    {
        m_text = GetComponent<Text>();
        m_animation = GetComponent<Animation>();

        // Subscribed once and removed only at destroy, so updates keep arriving while disabled.
        ShopManager.Instance.onMultiplierChanged += OnMultiplierChanged;
	}

    void OnDestroy()
    {
        ShopManager.Instance.onMultiplierChanged -= OnMultiplierChanged;
    }
    void OnEnable()
    {
        // OnEnable can run before Start on a newly enabled object, so the Text is fetched here as
        // well.
        if (m_text == null)
        {
            m_text = GetComponent<Text>();
        }

        m_text.text = string.Format(Format, ShopManager.Instance.CoinClonerMultiplier);
    }

    void OnMultiplierChanged()
    {
        m_text.text = string.Format(Format, ShopManager.Instance.CoinClonerMultiplier);
        m_animation.Stop();
        m_animation.Play();
    }
}
