/*
 * Sets a Text to the localized form of a key, then fills in its format arguments.
 */
using UnityEngine;
using UnityEngine.UI;

using MelriLor.Core;

public static class UILocaliseExtensions
{
	public static void SetText(this Text textField, string text, params object[] objs)
	{
		if (textField == null){
			Log.Error ("TextField is null. Aborting.");
			return;
		}

		// With a UILocalise present, the key is stored on it and localized before formatting;
		// otherwise the text is localized and formatted directly.
		UILocalise localise = textField.GetComponent<UILocalise>();
		if (localise != null)
		{
			localise.Key = text;
			localise.OnLocalize ();
			localise.Value = string.Format(localise.Value, objs);
		}
		else
		{
			textField.text = string.Format(LocalizationManager.Instance.GetLocalizedText(text, text), objs);
		}
	}
}
