/*
 * Button for one share destination. Populate shows the name as given and keeps a lowercase copy,
 * which Share passes to SocialShareManager.ShareWith.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;

public class ShareDestinationButton : MonoBehaviour {

    public Text destinationText;
    public Image destinationImage;

    private string shareDestination;

    public void Populate(string destination)
    {
        shareDestination = destination.ToLower();
        destinationText.text = destination;
    }

    public void Share()
    {
        SocialShareManager.Instance.ShareWith(shareDestination);
    }

}
