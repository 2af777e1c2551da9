/*
 * Runs the room perks panel. A buy-all button purchases every available upgrade and credits
 * piggybank gold, and Refresh swaps between the perks list and the all-purchased container. The
 * button's interactable state is polled every frame. The panel refreshes when enabled and when
 * CurrencyGeneratorManager reports a multiplier change while the panel is active.
 */
using UnityEngine;

public class RoomPerksController : MonoBehaviour
{
    public GameObject PerksContainer;
    public GameObject AllPerksPurchaseContainer;
    public DCButton BuyAllButton;
    public DCListController List;

    public PiggybankSlideoutAnimation SlideOutAnimation;

    public void OnBuyAllClicked()
    {
        Debug.Log("RoomPerksController OnBuyAllClicked");
        // Gold is one per purchased upgrade with HasPiggybankGold, e.g. five purchases with two
        // flagged add 2; items that are not Upgrade are skipped.
        var items = UpgradesManager.Instance.PurchaseAllAvailableUpgrades();
        int piggybankGoldToAdd = 0;
        for (int i = 0; i < items.Count; i++)
        {
            var upgrade = items[i] as UpgradesManager.Upgrade;
            if (upgrade != null && upgrade.HasPiggybankGold)
            {
                piggybankGoldToAdd++;
            }
        }
        // When no purchased item carries piggybank gold, AddGold is not called.
        if (piggybankGoldToAdd > 0)
        {
            SingletonInstance<PiggybankManager>.Instance.AddGold(PiggybankManager.RewardMoment.RoomPerkPurchase, piggybankGoldToAdd, this);
        }
        Refresh();
    }

	void Start ()
    {
        CurrencyGeneratorManager.Instance.OnMultiplierChanged += OnDataChanged;
        BuyAllButton.interactable = UpgradesManager.Instance.CanPurchaseUpgrade();

        // The piggybank slideout under Graphics/Content is shown only when ads have not been
        // removed.
        if (!AdUtils.getIsRemoveAd())
        {
            gameObject.transform.Find("Graphics").Find("Content").Find("PiggybankSlideout").gameObject.SetActive(true);
        }
        else
        {
            gameObject.transform.Find("Graphics").Find("Content").Find("PiggybankSlideout").gameObject.SetActive(false);
        }
    }

    void OnEnable()
    {
        MusicManager.Instance.PlayMainTheme(true, false);

        // Slides in only when the piggybank is enabled and its gold is not exactly 100.
        if (SingletonInstance<PiggybankManager>.Instance.IsEnabled && SingletonInstance<PiggybankManager>.Instance.Gold != 100)
        {
            SlideOutAnimation.SlideIn();
        }
        Refresh();
    }

    void OnDataChanged()
    {
        // Changes arriving while the panel is hidden are skipped; the Refresh in OnEnable catches
        // up.
        if (gameObject.activeInHierarchy)
        {
            Refresh();
        }
    }

    void Update()
    {
        BuyAllButton.interactable = UpgradesManager.Instance.CanPurchaseUpgrade();
    }

    private void Refresh()
    {
        // The perks container and the all-purchased container are always set opposite to each
        // other, and each is skipped if unassigned.
        bool buyAll = UpgradesManager.Instance.HasPurchasedAllUpgrades;

        if( PerksContainer != null )
        {
            PerksContainer.SetActive(!buyAll);
        }

        if (AllPerksPurchaseContainer != null)
        {
            AllPerksPurchaseContainer.SetActive(buyAll);
        }

        if (List != null)
        {
            List.Refresh();
        }
    }

}
