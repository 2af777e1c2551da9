/*
 * When a sale starts or ends and nothing has been downloaded yet, reads a banner string and the
 * hero-item and banner image URLs from the sale's data. It fetches each image with WWW in a
 * coroutine, stores the textures in public fields and raises StoreUIDownloaded.
 * SaleCustomisationDownloaded becomes true once either image has loaded, and after that later sale
 * events start no new downloads.
 */
using UnityEngine;
using System.Collections;
using MelriLor.Core;
using MelriLor.Store;
using System;

public class IAPStoreCustomisationDownloader : Singleton<IAPStoreCustomisationDownloader>
{
    public string BannerString;
    public Texture2D Banner;
    public Texture2D HeroItem;
    /// <summary>
    /// Invoked directly once an image has loaded, so a listener must be attached before then.
    /// </summary>
    public Action StoreUIDownloaded;

    public bool SaleCustomisationDownloaded
    {
        get;
        private set;
    }

    private void Start()
    {
        // Cleared in Start; only the download coroutine sets it to true.
        SaleCustomisationDownloaded = false;
    }

    private void OnEnable()
    {
        StoreManager.SaleEnabled += OnSaleChanged;
        StoreManager.SaleDisabled += OnSaleChanged;
    }

    private void OnDisable()
    {
        StoreManager.SaleEnabled -= OnSaleChanged;
        StoreManager.SaleDisabled -= OnSaleChanged;
    }

    private void OnSaleChanged(SaleInformation sale)
    {
        // Once any image has loaded, further sale changes are ignored.
        if (!SaleCustomisationDownloaded)
        {
            StartCoroutine(DownloadStoreCustomisation(sale));
        }
    }

    private IEnumerator DownloadStoreCustomisation(SaleInformation sale)
    {
        string heroItemUrl = string.Empty;
        string bannerUrl = string.Empty;

        object jsonObj;

        // Each key is optional; a missing key leaves the related field as it was.
        if (sale.Data.TryGetValue("BannerString", out jsonObj))
        {
            BannerString = (string)jsonObj;
        }

        if (sale.Data.TryGetValue("HeroItemImage", out jsonObj))
        {
            heroItemUrl = (string)jsonObj;
            if (!string.IsNullOrEmpty(heroItemUrl))
            {
                WWW www = new WWW(heroItemUrl);
                // Waits for the request to finish; the hero image loads first and the banner after
                // it.
                yield return www;
                HeroItem = www.texture;
                StoreUIDownloaded();
                SaleCustomisationDownloaded = true;
            }
        }

        if (sale.Data.TryGetValue("BannerImage", out jsonObj))
        {
            bannerUrl = (string)jsonObj;
            if (!string.IsNullOrEmpty(bannerUrl))
            {
                WWW www = new WWW(bannerUrl);
                yield return www;
                Banner = www.texture;
                SaleCustomisationDownloaded = true;
            }
        }

        // Gives a final notice once either image has loaded, so listeners also hear about a sale
        // that has only a banner.
        if (SaleCustomisationDownloaded)
        {
            StoreUIDownloaded();
        }
    }

    private void Update()
    {
    }
}
