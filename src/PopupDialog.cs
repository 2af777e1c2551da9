using System;
using UnityEngine;

/// <summary>
/// The shared yes/no confirmation dialog: a title, a text and an optional footer, with an action
/// run when the player agrees.
/// </summary>
public class PopupDialog : SingletonInstance<PopupDialog>
{
    /// <summary>
    /// footer may be null for none.
    /// </summary>
    public void ShowYesNoDialog(string title, string text, string footer, Action onYes, bool isWarning, ClickerSound sound = ClickerSound.selection)
    {
        throw new NotImplementedException("Step 8 of 19: upgrades, room rarity, investors and the doomsday reset");
    }
}
