/*
 * Shows the share popup with a preview of the captured texture, and can build one destination
 * button per provider from a template. SocialShareManager opens it through LaunchPopup, and
 * ClosePopup hands teardown to that manager's Clear before hiding the popup.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class GetSocialPopup : Singleton<GetSocialPopup>
{
    public GameObject Popup;
    public GameObject ButtonsTemplate;
    public GameObject ButtonsHolder;
    public Image ShareImage;

    private void Awake()
    {
    }

    public void Initialise()
    {
    }

    private void Update()
    {
    }

    void InitialiseProvider(string provider)
    {
        Log.Debug("GetSocialPopup: provider: " + provider);
        // Each call adds a new button under ButtonsHolder; passing false to SetParent keeps the
        // template's local layout instead of its world position.
        GameObject t = Instantiate(ButtonsTemplate);
        t.transform.SetParent(ButtonsHolder.transform, false);
        t.transform.localScale = Vector3.one;
        ShareDestinationButton s = t.GetComponent<ShareDestinationButton>();
        s.Populate(provider);
        Debug.Log("Destination:" + provider);

        string resource = provider;

        // Provider names match in any letter case. When no sprite exists at the path, the
        // template's own image stays in place.
        if(resource.ToLower()=="nativeshare")
        {
            resource = "nativeshare_android";
        }

        Sprite i = Resources.Load<Sprite>("GetSocialIcon/" + resource);
        if (i != null)
        {
            s.destinationImage.sprite = i;
            s.destinationImage.SetAllDirty();
        }
    }

    public void LaunchPopup(Texture2D image)
    {
        if (image != null)
        {
            // The sprite spans the whole texture with its pivot at the bottom-left; a null image
            // keeps the previous preview sprite.
            ShareImage.sprite = Sprite.Create(image, new Rect(0f, 0f, image.width, image.height), Vector2.zero);
        }
        Popup.SetActive(true);
    }

    public void ClosePopup()
    {
        SocialShareManager.Instance.Clear();
        Popup.SetActive(false);
    }
}
