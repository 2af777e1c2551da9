using System;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class UILocalise : MonoBehaviour
{
	/// <summary>
	/// Localization key.
	/// </summary>

	public string Key;

	/// <summary>
	/// Setting null or empty is ignored, so the label keeps its previous text.
	/// </summary>
	public string Value
	{
		get
		{
			Text label = GetComponent<Text>();
			if (label != null)
			{
				return label.text;
			}
			else
			{
				return string.Empty;
			}
		}
		set
		{
			if (!String.IsNullOrEmpty (value))
			{
				Text label = GetComponent<Text>();
				if (label != null)
				{
					label.text = value;
				}
			}
		}
	}

	void OnEnable()
	{
		// Subscribes before localizing, so a reload during enable still updates the label;
		// OnDisable must remove the same handler.
		LocalizationManager.Instance.onLocalizationLoaded +=  OnLocalize ;
		OnLocalize();
	}

	void OnDisable()
	{
		LocalizationManager.Instance.onLocalizationLoaded -=  OnLocalize ;
	}

	/// <summary>
	/// Localize the widget, using its current text as the key if none is set.
	/// </summary>
	
	public void OnLocalize()
	{
		// With no key set, the current label text becomes the key and stays the key for later
		// reloads.
		if (String.IsNullOrEmpty(Key))
		{
			Text label = GetComponent<Text>();
			if (label != null)
			{
				Key = label.text;
			}
		}

		// The key doubles as the fallback text.
		Value = LocalizationManager.Instance.GetLocalizedText(Key, Key);
	}
}
