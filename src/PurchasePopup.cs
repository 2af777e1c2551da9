/*
 * Shows a purchase-result popup: opening blocks game input, fires the given animator trigger and
 * shows an optional gold label, and Close unblocks input.
 */
using UnityEngine;
using UnityEngine.UI;

public class PurchasePopup : SingletonInstance<PurchasePopup>
{
    public Popup Popup;
    public Text BuyGoldAmount;

    public void OpenPurchasePopup(string trigger, double gold)
    {
        ClickerGameController.Instance._clickerUIController.BlockInput();
        Popup.OpenPopup();
        Popup.GetComponent<Animator>().SetTrigger(trigger);
        // Gold of 0 or less clears the label. N0 drops decimals, so 1234.6 shows as 1,235 under
        // comma grouping.
        if(gold>0)
        {
            BuyGoldAmount.text = "+" + gold.ToString("N0") + "!";
        }
        else
        {
            BuyGoldAmount.text =string.Empty;
        }
        

        //SoundManager - added
        if (trigger == "gold_stash")
        {
            SoundManager.Instance.PlaySoundType(ClickerSound.breakPiggy, 0.3f, false, false);
        }
    }

    public void PlayDogCompanionBark()
    {
        DogIAPController dogIAPController = SingletonInstance<Sector>.Instance.DogIAPController;
        // Picks a random bark clip from the sector's dog controller and plays it at that
        // controller's volume.
        SoundManager.Instance.PlaySound(dogIAPController.barkAudio.GetRandom(), dogIAPController.barkVolume, false, false);
 
    }
    #region Actions
    public void Close()
    {
        ClickerGameController.Instance._clickerUIController.UnblockInput();
        Popup.ClosePopup();
    }
    #endregion
}
