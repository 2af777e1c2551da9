/*
 * Looks up registered popups by GameObject name, returning the first match in list order or null
 * when none matches; empty slots are logged and skipped.
 */
using System.Collections.Generic;
using UnityEngine;
using MelriLor.Core;

public class PopupManager : SingletonInstance<PopupManager> {

    public List<Popup> Popups = new List<Popup>();

    public Popup Get(string name)
    {
        for (int i = 0; i < Popups.Count; ++i )
        {
            if (Popups[i] != null)
            {
                if (Popups[i].name == name)
                {
                    return Popups[i];
                }
            }
            else
            {
                Log.Error("Missing pop at index " + i, gameObject);
            }
        }

        return null;
    }
}
