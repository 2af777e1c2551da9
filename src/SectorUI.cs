/*
 * Drives a sector's UI from its CurrencyGeneratorList. It chooses which of three containers is
 * shown, fills the name, description and price texts, sets the purchase button, and shows an
 * incident alert border. OnSectorIndexChanged rebinds to the sector's current list, moves the
 * rarity subscription from the old list to the new one, and refreshes the state and text. A rarity
 * change plays the popup and rebuilds the trophies from the silver, gold and platinum counts. A
 * successful purchase shows the rate popup two seconds later.
 */
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Sector))]
public class SectorUI : MonoBehaviour
{
    public Sector Sector;
    public new Animation Animation;

    public GameObject PurchasedContainer;
    public GameObject PurchasableVisibleContainer;
    public GameObject PurchasableInvisibleContainer;

    public Transform OffscreenEarningsLocator;

    public Button PurchaseButton;
    public Text[] Costs;
    public Text[] Names;
    public Text PurchasableInvisibleName;
    public Text Description;

    public Image EnvironmentImage;
    public GameObject IncidentAlertBorder;

    public CurrencyGeneratorList Controller { get; private set; }

    public void OnSectorIndexChanged()
    {
        // Unsubscribing from the old list first keeps rarity events from a list this sector no
        // longer shows from reaching it.
        if (Controller != null)
        {
            Controller.OnEnvironmentRarityChanged -= OnEnvironmentRarityChanged;
        }

        Controller = Sector.CurrencyGeneratorList;

        if (Controller != null)
        {
            Controller.OnEnvironmentRarityChanged += OnEnvironmentRarityChanged;
        }

        UpdatePurchaseState();
        UpdateText();

        // The border check reads Controller.Index, so it is skipped when no list is bound.
        if (Controller != null)
        {
            CheckFlashBorder();
        }
    }

    public void CheckFlashBorder()
    {
        // The border shows when the incidents manager reports at least one incident for this
        // environment.
        var isFlashing = (IncidentsManager.Instance.CheckIncidentForEnvironment(Controller.Index) > 0);
        IncidentAlertBorder.SetActive(isFlashing);
    }
    public void ToggleFlashBorder(bool active)
    {
        IncidentAlertBorder.SetActive(active);
    }

    private void OnEnvironmentRarityChanged(CurrencyGeneratorList list)
    {
        // Events from any list other than the one currently bound are ignored.
        if (list == Controller)
        {
            double baseMultiplier;
            double actualMultiplier;

            CurrencyGeneratorManager.Instance.GetEnvironmentMultiplier(list.EnvironmentRarity, out baseMultiplier, out actualMultiplier);

            EnvironmentRarityPopup.Instance.PlayAnimation(list.EnvironmentRarity, actualMultiplier);

            int sectorIndex = Sector.SectorIndex;

            // The counts are per sector and passed as silver, gold and platinum, in that order.
            int numSilver = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Silver, sectorIndex, true);
            int numGold = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Gold, sectorIndex, true);
            int numPlatinum = CurrencyGeneratorManager.Instance.CountCurrencyGeneratorOfRarity(ClickerConstants.Rarity.Platinum, sectorIndex, true);

            Sector.trophyController.SetupTrophies(sectorIndex, numSilver, numGold, numPlatinum);
        }
    }

    private void UpdatePurchaseState()
    {
        CurrencyGeneratorList.PurchaseState purchaseState = CurrencyGeneratorManager.Instance.GetPurchaseState(Sector.SectorIndex);

        // Each visible or invisible state maps to one container whether it is Purchasable or
        // NotPurchasable. Any other state changes no container.
        switch (purchaseState)
        {
            case CurrencyGeneratorList.PurchaseState.Purchased:
            {
                PurchasedContainer.SetActive(true);
                PurchasableVisibleContainer.SetActive(false);
                PurchasableInvisibleContainer.SetActive(false);
                break;
            }
            case CurrencyGeneratorList.PurchaseState.PurchasableVisible:
            case CurrencyGeneratorList.PurchaseState.NotPurchasableVisible:
            {
                PurchasedContainer.SetActive(false);
                PurchasableVisibleContainer.SetActive(true);
                PurchasableInvisibleContainer.SetActive(false);
                break;
            }
            case CurrencyGeneratorList.PurchaseState.PurchasableInvisible:
            case CurrencyGeneratorList.PurchaseState.NotPurchasableInvisible:
            {
                PurchasedContainer.SetActive(false);
                PurchasableVisibleContainer.SetActive(false);
                PurchasableInvisibleContainer.SetActive(true);
                break;
            }
        }
    }

    private void UpdateText()
    {
        if (Names != null)
        {
            foreach (var nameText in Names)
            {
                nameText.SetText(Sector.CurrencyGeneratorList.Name);
            }
        }

        if (PurchasableInvisibleName != null)
        {
            // The name in the invisible container reads ??? until the list has been purchased at
            // least once.
            if (Sector.CurrencyGeneratorList.EverPurchased)
            {
                PurchasableInvisibleName.SetText(Sector.CurrencyGeneratorList.Name);
            }
            else
            {
                PurchasableInvisibleName.SetText("???");
            }
        }

        if (Description != null)
        {
            Description.SetText(Sector.CurrencyGeneratorList.Description);
        }

        if (Costs != null)
        {
            // The price is formatted once and written to every cost text.
            string cost = ClickerHelpers.PrettyPrintDouble(Sector.CurrencyGeneratorList.Price);

            foreach (var cost_text in Costs)
            {
                cost_text.text = cost;
            }
        }
    }

    private void Update()
    {
        if (PurchaseButton != null)
        {
            // This is re-read every frame, so the button follows IsPurchaseable without needing an
            // event.
            PurchaseButton.interactable = Sector.CurrencyGeneratorList.IsPurchaseable;
        }

    }

    public void OnPurchaseButtonClicked()
    {
        var controller = Sector.CurrencyGeneratorList;
        if (controller != null && controller.Purchase())
        {
            // A normalized vertical position of 1 scrolls the list to its top.
            Sector.ScrollRect.verticalNormalizedPosition = 1.0f;
            SoundManager.Instance.PlaySoundType(ClickerSound.buyBunker, 0.225f, true, true);
            // Calling Stop before Play restarts the animation from the start if it is already
            // playing.
            Animation.Stop();
            Animation.Play();

            // Invoke finds the method by its name string, so renaming DelayRateGame would silently
            // stop this call.
            Invoke("DelayRateGame", 2f);
        }
    }

    void DelayRateGame()
    {
        RateGamePopup.Instance.ShowRateGame();
    }

}
