/*
 * Shows an offer banner on a store toggle while StoreManager has active sales and the toggle's
 * disabled-off object is hidden. When shown and the toggle is neither on nor in call-to-action
 * mode, the banner's Animation plays in step with the toggle's ready animation. Update calls
 * Refresh whenever banner and disabled-off object are both active or both inactive. While enabled,
 * downloaded store customisation replaces the banner image and text.
 */
using UnityEngine;
using UnityEngine.UI;
using MelriLor.Core;
using MelriLor.Store;

public class ShopButtonBanner : MonoBehaviour
{
    public GameObject OfferBanner;
    public DCToggle toggle;

    /// <summary>
    /// Fetched lazily in Update and kept once found.
    /// </summary>
    private Animation OfferAnimation { get; set; }

    void Start ()
    {
        Refresh(null);
    }

    void OnEnable()
    {
        Singleton<IAPStoreCustomisationDownloader>.Instance.StoreUIDownloaded += UpdateStoreApperance;
    }

    void OnDisable()
    {
        Singleton<IAPStoreCustomisationDownloader>.Instance.StoreUIDownloaded -= UpdateStoreApperance;
    }

    void Update()
    {
        if (OfferAnimation == null)
        {
            OfferAnimation = OfferBanner.GetComponent<Animation>();
        }

        if (OfferAnimation != null && OfferAnimation.isPlaying)
        {
            // Copies the current time of the toggle's ready clip onto the banner clip so both
            // loops stay aligned.
            OfferAnimation[OfferAnimation.clip.name].time = toggle.m_readyAnimation[toggle.m_readyAnimation.clip.name].time;
        }

        if (toggle.m_DisabledOff.activeInHierarchy == OfferBanner.activeInHierarchy)
        {
            Refresh(null);
        }
    }

    public void Refresh(SaleInformation sale)
    {
        int numActiveSales = Singleton<StoreManager>.Instance.ActiveSales.Count;
        var show = numActiveSales > 0 && !toggle.m_DisabledOff.activeInHierarchy;
        OfferBanner.SetActive(show);

        // Animation plays only while shown, the toggle is off and its call to action is off; in
        // every other case it is stopped.
        bool shouldPlayAnim = show && !toggle.isOn && !toggle.CallToActionEnabled;

        var anim = OfferBanner.GetComponent<Animation>();
        if (shouldPlayAnim)
        {
            anim.Play();
            // Calling Update right away syncs the clip time on the same frame the animation
            // starts.
            Update();
        }
        else
        {
            anim.Stop();
        }
    }

    public void UpdateStoreApperance()
    {
        if (Singleton<IAPStoreCustomisationDownloader>.Instance.Banner != null)
        {
            var bannerImage = OfferBanner.GetComponentInChildren<Image>();
            var storeTexture = Singleton<IAPStoreCustomisationDownloader>.Instance.Banner;

            // The sprite covers the whole downloaded texture with its pivot at the bottom-left,
            // and SetAllDirty forces the Image to redraw with it.
            bannerImage.overrideSprite = Sprite.Create(storeTexture, new Rect(0, 0, storeTexture.width, storeTexture.height), Vector2.zero);
            bannerImage.SetAllDirty();
        }

        if (!string.IsNullOrEmpty(Singleton<IAPStoreCustomisationDownloader>.Instance.BannerString))
        {
            var offerText = OfferBanner.GetComponentInChildren<Text>();
            var text = Singleton<IAPStoreCustomisationDownloader>.Instance.BannerString;
            // BannerString is passed as both arguments to GetLocalizedText.
            offerText.text = LocalizationManager.Instance.GetLocalizedText(text, text);
        }
    }

	public void OnSwitchStore(bool show)
    {
        // Only the switch to shown opens a store; the hide event is ignored.
        if (!show)
        {
            return;
        }

        // Opens the IAP store unless ads were removed, in which case the boosts store opens, and
        // either way ForceGoToBoost is cleared.
        if (!AdUtils.getIsRemoveAd())
        {
            ClickerGameController.Instance._clickerUIController.OpenIAPStore();
        }
        else
        {
            ClickerGameController.Instance._clickerUIController.OpenBoostsStore();
        }

        AdBoostManager.Instance.ForceGoToBoost = false;
    }

    public void OnButtonsPressed()
    {
        Refresh(null);
    }
}
