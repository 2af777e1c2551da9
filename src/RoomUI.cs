using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class represents the UI implementation of a room, displaying relevant information on level, price, etc.
/// </summary>
[RequireComponent(typeof(Room))]
public class RoomUI : MonoBehaviour
{
    /// <summary>
    /// Pairs one purchase with the pooled effect playing for it. These are queued while the upgrade
    /// animation runs.
    /// </summary>
    public class LevelUpVisuals
    {
        public LevelUpVisuals(CurrencyGenerator.PurchaseInfo info, UpgradeEffectsPool.Effect effect)
        {
            PurchaseInfo = info;
            Effect = effect;
        }

        public CurrencyGenerator.PurchaseInfo PurchaseInfo { get; private set; }
        public UpgradeEffectsPool.Effect Effect { get; private set; }
    }

    /// <summary>
    /// Gets the display level by checking the front of the purchase queue.
    /// </summary>
    /// <value>The display level.</value>
    private GeneratorLevel DisplayLevel
    {
        get
        {
            // While upgrades are still animating, show the level from before the oldest queued
            // purchase. For example, with 2→3 and 3→4 queued, level 2 stays on screen until the
            // first animation completes.
            if (m_upgradeInProgress.Count > 0)
            {
                return m_upgradeInProgress.Peek().PurchaseInfo.PreviousLevel;
            }
            else
            {
                return Room.Controller.CurrentLevel;
            }
        }
    }

    /// <summary>
    /// The room that this UI is representing.
    /// </summary>
    public Room Room;

    #region purchased view
    [Header("Purchased View")]
    public GameObject purchasedView;

    [Header("Purchased View: Timer")]
    /// <summary>
    /// The progress bar that matches the timer
    /// </summary>
    [Tooltip("The progress bar that matches the timer")]
    public Image[] timerSliders;

    /// <summary>
    /// The time until this item produces a payout
    /// </summary>
    [Tooltip("The time until this item produces a payout")]
    public Text timerLabel;

    [Header("Purchased View: Data and Stats")]
    /// <summary>
    /// The number of items the user has purchased
    /// </summary>
    [Tooltip("The number of items the user has purchased")]
    public Text purchasedCountLabel;

    /// <summary>
    /// The amount of money that this item is earning
    /// </summary>
    [Tooltip("The amount of money that this item is earning")]
    public Text purchasedValueLabel;

    /// <summary>
    /// The cost to buy more of this item
    /// </summary>
    [Tooltip("The cost to buy more of this item")]
    public Text[] purchasedPriceLabel;

    /// <summary>
    /// The button to buy more
    /// </summary>
    [Tooltip("The button to buy more")]
    public Button purchasedBuyMoreItems;

    [Header("Purchased View: Level and Rarity")]
    /// <summary>
    /// The star ratings
    /// </summary>
    [Tooltip("The star ratings")]
    public GameObject[] stars;

    /// <summary>
    /// The star ratings effect
    /// </summary>
    [Tooltip("The star ratings effect")]
    public GameObject starEffectTemplate;

    /// <summary>
    /// Experience slider
    /// </summary>
    [Tooltip("Experience slider")]
    public Image expSlider;

    /// <summary>
    /// The label that appears when you level up and the speed doubles
    /// </summary>
    [Tooltip("The label that appears when you level up and the speed doubles")]
    public GameObject speedIncreaseObject;

    #endregion

    #region unpurchased view
    [Header("Unpurchased View")]
    public GameObject unpurchasedView;

    /// <summary>
    /// The cost of this item in the Unpurchased view
    /// </summary>
    [Tooltip("The cost of this item in the Unpurchased view")]
    public Text[] unpurchasedCostLabel;

    /// <summary>
    /// The initial button to buy
    /// </summary>
    [Tooltip("The initial button to buy")]
    public Button unpurchasedBuyItems;

    /// <summary>
    /// Pending roomie notification icon.
    /// </summary>
    [Tooltip("Pending roomie notification icon")]
    public Image oddballNotificationIcon;

    /// <summary>
    /// Pending roomie notification text
    /// </summary>
    [Tooltip("Pending roomie notification text")]
    public GameObject oddballNotificationText;
    #endregion

    #region shared
    [Header("Shared")]
    /// <summary>
    /// The name of this item
    /// </summary>
    [Tooltip("The name of this item")]
    public Text[] titleLabels;

    [Header("VFX")]
    public GameObject effectLocator;

    // The visuals currently in progress.
    // Will get handled appropriately when the event is finished.
    private Queue<LevelUpVisuals> m_upgradeInProgress = new Queue<LevelUpVisuals>();

    private RoomPurchaseEffect m_unlockEffect;
    private const int MaxLevelUpVisualsCount = 3;
    private List<GameObject> m_starEffects = new List<GameObject>();

    #endregion


    #region monobehaviour

    /// <summary>
    /// Start this instance.
    /// </summary>
    void Start()
    {
        CurrencyGeneratorManager.Instance.OnCurrencyGeneratorPurchasedEvent += OnCurrencyGeneratorPurchased;

        AdBoostManager.Instance.onMultiplierChanged += RefreshData;
        AdBoostManager.Instance.onExtraMultiplierChanged += RefreshData;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    void Update()
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        CurrencyGenerator controller = Room.Controller;
        if (timerSliders != null)
        {
            // In super speed every slider is full and the extra sliders beyond index 0 are shown.
            // Otherwise only slider 0 tracks the timer.
            if (controller.IsSuperSpeed)
            {
                for (int i = 0; i < timerSliders.Length; ++i)
                {
                    timerSliders[i].fillAmount = 1.0f;
                    if (i > 0)
                    {
                        timerSliders[i].gameObject.SetActive(true);
                    }
                }

                if (timerLabel != null)
                {
                    timerLabel.gameObject.SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < timerSliders.Length; ++i)
                {
                    // The timer percentage is clamped to 0..1 so fill amount never goes out of
                    // range.
                    timerSliders[i].fillAmount = Mathf.Clamp((float)controller.TimerPercentage, 0.0f, 1.0f);
                    if (i > 0)
                    {
                        timerSliders[i].gameObject.SetActive(false);
                    }
                }

                if (timerLabel != null)
                {
                    timerLabel.gameObject.SetActive(true);
                    // Negative remaining time is shown as zero.
                    timerLabel.text = ClickerHelpers.DoubleToTime(Mathd.Max(controller.RemainingTime, 0d));
                }
            }
        }
    }

    /// <summary>
    /// Raises the enable event.
    /// </summary>
    private void OnEnable()
    {
        // Refresh everything on enable, because the room may have changed controller or state
        // while the UI was inactive.
        RefreshData();
        RefreshExperience();
        RefreshPurchaseableState();
    }

    /// <summary>
    /// Raises the disable event.
    /// </summary>
    private void OnDisable()
    {
        // The unlock effect is destroyed through its root node, since it was instantiated as a
        // whole and is not pooled.
        if (m_unlockEffect != null)
        {
            m_unlockEffect.OnDestroyEvent();
            m_unlockEffect = null;
        }

        // Because we call OnEnable when we set the GameController, we might have killed the upgradeEffects.
        // Loop through the upgradeEffects and destroy them here.
        for (int i = 0; i < m_starEffects.Count; ++i)
        {
            Destroy(m_starEffects[i]);
        }

        m_starEffects.Clear();
    }

    #endregion

    #region updating data

    /// <summary>
    /// Updates the display data for the view.
    /// </summary>
    public void RefreshData()
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        CurrencyGenerator controller = Room.Controller;
        if (!controller.IsPurchased)
        {
            // Only the unpurchased path toggles the views here. The purchased path relies on
            // OnPurchased and OnPurchaseStateChanged for that.
            UpdateUnpurchasedState(controller);
            OnPurchaseStateChanged(false, false);
        }
        else
        {
            UpdatePurchasedValue(controller);
            UpdatePurchasedCount(controller);
            UpdatePurchasedPrice(controller);
        }

        UpdateTitles(controller);
        // This runs after UpdatePurchasedPrice, so its IsPurchaseable value is what the buy
        // buttons end up with here.
        RefreshPurchaseableState();
    }

    /// <summary>
    /// Refreshes the experience display.
    /// </summary>
    public void RefreshExperience()
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        CurrencyGenerator controller = Room.Controller;
        if (controller.IsPurchased)
        {
            UpdateStars(controller);
            UpdateEXP(controller);
        }
    }

    /// <summary>
    /// Refreshes the purchaseable state.
    /// </summary>
    public void RefreshPurchaseableState()
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        CurrencyGenerator controller = Room.Controller;
        unpurchasedBuyItems.interactable = controller.IsPurchaseable;
        purchasedBuyMoreItems.interactable = controller.IsPurchaseable;
    }

    private void UpdatePurchasedValue(CurrencyGenerator controller)
    {
        // Handle the value label.
        if (purchasedValueLabel != null)
        {
            // Normal speed shows the value per payout. Super speed shows value per second with a
            // localized "sec" suffix, falling back to "sec".
            if (!controller.IsSuperSpeed)
            {
                // Update the display of the purchased Value of this generator
                if (purchasedValueLabel != null)
                {
                    ClickerHelpers.PrettyPrintDoubleWithLabel(controller.ModifiedValue, purchasedValueLabel, 2, false);
                }

                for (int i = 1; i < timerSliders.Length; ++i)
                {
                    timerSliders[i].gameObject.SetActive(false);
                }
            }
            else
            {
                // Display instead the value per second of this generator
                double persec = controller.ValuePerSecond;
                if (purchasedValueLabel != null)
                {
                    ClickerHelpers.PrettyPrintDoubleWithLabel(persec, purchasedValueLabel, 2, false);
                    purchasedValueLabel.text = purchasedValueLabel.text + "/" + LocalizationManager.Instance.GetLocalizedText("Misc_Sec", "sec");
                }

                for (int i = 0; i < timerSliders.Length; ++i)
                {
                    timerSliders[i].fillAmount = 1.0f;
                    if (i > 0)
                    {
                        timerSliders[i].gameObject.SetActive(true);
                    }
                }
            }
        }
    }

    private void UpdatePurchasedCount(CurrencyGenerator controller)
    {
        // Handle the count label.
        if (purchasedCountLabel != null)
        {
            purchasedCountLabel.text = Room.Controller.CurrentCount.ToString();
        }
    }

    private void UpdatePurchasedPrice(CurrencyGenerator controller)
    {
        // Handle the price label(s).
        for (int i = 0; i < purchasedPriceLabel.Length; ++i)
        {
            Text label = purchasedPriceLabel[i];
            if (label != null)
            {
                ClickerHelpers.PrettyPrintDoubleWithLabel(controller.Price, label, 2, true);
            }
        }

        // Also see if we can buy it.
        purchasedBuyMoreItems.interactable = controller.Price <= ClickerGameController.Instance.CurrentCashTotal;
    }

    private void UpdateEXP(CurrencyGenerator controller)
    {
        // If we have an EXP slider, see if we need to update its state.
        if (expSlider != null && DisplayLevel != null)
        {
            // Calculate how much EXP is left until the next level
            double remainingExp = controller.CurrentCount - DisplayLevel.XP;
            double nextExp = DisplayLevel.NextXP;
            // This is progress within the current level. For example, XP 10, NextXP 25 and count
            // 16 give (16-10)/(25-10) = 0.4.
            float percentage = (float)remainingExp / (float)(nextExp - DisplayLevel.XP);

            // If the level cap for this room is platinum, the exp bar is always set to full
            if (DisplayLevel.Rarity == ClickerConstants.Rarity.Platinum)
            {
                percentage = 1.0f;
            }

            // Set the exp bar of the item to the correct value
            expSlider.fillAmount = percentage;
        }
    }

    private void UpdateStars(CurrencyGenerator controller)
    {
        // Handle the star labels.
        if (stars != null)
        {
            for (int i = 0; i < stars.Length; ++i)
            {
                if (stars[i] != null)
                {
                    // Stars below the level's star count are shown. For example, StarCount 3 with
                    // five stars shows indices 0 to 2.
                    bool state = i < DisplayLevel.StarCount;
                    stars[i].gameObject.SetActive(state);
                }
            }
        }
    }

    private void UpdateTitles(CurrencyGenerator controller)
    {
        // Handle the title label(s).
        for (int i = 0; i < titleLabels.Length; ++i)
        {
            titleLabels[i].SetText(controller.ItemName);
        }
    }

    private void UpdateUnpurchasedState(CurrencyGenerator controller)
    {
        // Handle the cost label(s).
        for (int i = 0; i < unpurchasedCostLabel.Length; ++i)
        {
            Text label = unpurchasedCostLabel[i];
            if (label != null)
            {
                ClickerHelpers.PrettyPrintDoubleWithLabel(controller.Price, label, 2, true);
            }
        }
    }

    #endregion

    #region events

    public void OnPurchased(bool isUnlocked, bool isPurchased)
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        OnPurchaseStateChanged(Room.Controller.IsPurchased, Room.Controller.IsActive);
    }

    public void ShowPurchaseEffects(CurrencyGenerator.PurchaseInfo info)
    {
        CurrencyGenerator controller = Room.Controller;
        if (info.IsUnlocked)
        {
            GameObject unlockEffects = Instantiate(VisualsPool<UpgradeEffectsPool>.Instance.UnlockEffect);
            m_unlockEffect = unlockEffects.GetComponentInChildren<RoomPurchaseEffect>();
            m_unlockEffect.Trigger(effectLocator.transform, this, null);

            UpdateEXP(controller);
            UpdateStars(controller);
        }
        else
        {
            LevelUpVisuals visuals;
            // Fewer than three effects in progress: take a new pooled effect matching the new
            // rarity.
            if (m_upgradeInProgress.Count < MaxLevelUpVisualsCount)
            {
                UpgradeEffectsPool.Effect newEffect = VisualsPool<UpgradeEffectsPool>.Instance.GetResource(info.CurrentLevel.Rarity);
                visuals = new LevelUpVisuals(info, newEffect);
            }
            else
            {
                // At the limit, the oldest entry is finished early. OnUpgradeEvent dequeues it, so
                // after the enqueue below the queue still holds at most three.
                LevelUpVisuals oldVisuals = m_upgradeInProgress.Peek();
                oldVisuals.Effect.RoomPurchaseEffect.Reset();

                // We need to fire an upgrade event to our in progress room if we're attempting to reuse that room for a new effect.
                OnUpgradeEvent();
                // The old effect is reused only if its rarity matches. Otherwise it goes back to
                // the pool and a matching one is fetched.
                if (oldVisuals.Effect.RoomPurchaseEffect.Rarity != info.CurrentLevel.Rarity)
                {
                    // If we're reusing the room but the rarity is different, we have to return the old effect to the pool and grab a new one that's correct.
                    VisualsPool<UpgradeEffectsPool>.Instance.ReturnResource(oldVisuals.Effect);

                    UpgradeEffectsPool.Effect newEffect = VisualsPool<UpgradeEffectsPool>.Instance.GetResource(info.CurrentLevel.Rarity);
                    visuals = new LevelUpVisuals(info, newEffect);
                }
                else
                {
                    visuals = new LevelUpVisuals(info, oldVisuals.Effect);
                }
            }

            if (visuals != null)
            {
                m_upgradeInProgress.Enqueue(visuals);
                visuals.Effect.RoomPurchaseEffect.Trigger(effectLocator.transform, this, visuals);
            }
        }

        UpdatePurchasedValue(controller);

        OnUnlockEvent();
    }

    private void OnPurchaseStateChanged(bool isPurchased, bool isActive)
    {
        if (unpurchasedView != null && purchasedView != null)
        {
            // Toggle the state of these views.
            unpurchasedView.SetActive(!isPurchased);

            // The purchased view needs the room to be both purchased and active. A purchased but
            // inactive room hides both views.
            purchasedView.SetActive(isPurchased && isActive);

            if (isPurchased)
            {
                oddballNotificationIcon.gameObject.SetActive(false);
                oddballNotificationText.SetActive(false);
            }
            else
            {
                UpdateOddballNotifications();
            }
        }
    }

    private void OnCurrencyGeneratorPurchased(CurrencyGenerator generator)
    {
        // Generators are matched by list index, not by reference.
        if (Room.Controller != null && Room.Controller.GeneratorListIndex == generator.GeneratorListIndex)
        {
            UpdateOddballNotifications();
        }
    }

    private void UpdateOddballNotifications()
    {
        var manager = OddballManager.Instance;
        var oddball = manager.GetOddballForRoom(Room.Controller.GeneratorListIndex, (int)Room.Controller.ItemTopic);

        // The icon shows for a valid unlocked oddball. The text additionally requires every
        // earlier oddball to be unlocked.
        var isOddballPending = oddball != null && oddball.IsValid && oddball.IsUnlocked;
        oddballNotificationIcon.gameObject.SetActive(isOddballPending);
        if (isOddballPending)
        {
            oddballNotificationIcon.sprite = oddball.Data.Sprite;
        }

        var showText = isOddballPending && manager.AreAllPriorOddballsUnlocked(oddball);
        oddballNotificationText.SetActive(showText);
    }

    /// <summary>
    /// Called when we've unlocked a new game level.
    /// </summary>
    /// <param name="generator">The generator that caused this event to fire.</param>
    /// <param name="oldLevel">The old game level.</param>
    /// <param name="newLevel">The new game level.</param>
    public void OnGameLevelChanged(CurrencyGenerator generator, int oldLevel, int newLevel)
    {
        if (Room == null || Room.Controller == null)
        {
            return;
        }

        CurrencyGenerator controller = Room.Controller;

        // Only update on a game level change, which just happens to adjust the room level cap.
        UpdateEXP(controller);
    }

    /// <summary>
    /// Called when this room unlocks purchasability.
    /// </summary>
    public void OnUnlockEvent()
    {
        CurrencyGenerator controller = Room.Controller;

        UpdatePurchasedPrice(controller);
        UpdatePurchasedCount(controller);
    }

    /// <summary>
    /// Called when we've completed an upgrade animation.
    /// </summary>
    public void OnUpgradeEvent()
    {
        // This can be reached with nothing queued, such as from a rarity-change event after an
        // early completion, so an empty queue is ignored.
        if (m_upgradeInProgress.Count == 0)
            return;

        // We'll need to update the information for our star animations here.
        LevelUpVisuals visuals = m_upgradeInProgress.Dequeue();
        CurrencyGenerator.PurchaseInfo info = visuals.PurchaseInfo;

        CurrencyGenerator controller = Room.Controller;

        // Now we'll update the display if anything changed.
        if (info.PreviousLevel.StarCount != info.CurrentLevel.StarCount)
        {
            UpdateStars(controller);
        }

        if (info.PreviousLevel.StarCount < info.CurrentLevel.StarCount)
        {
            // If we have stars and there are valid stars we can assign an animation to..
            if (stars != null && info.CurrentLevel.StarCount <= stars.Length && info.CurrentLevel.StarCount > 0)
            {
                // Show the star upgrade effects.
                Transform effectLocator = stars[(info.CurrentLevel.StarCount - 1)].transform.FindChild("PipUpgradeVFXLocator");

                GameObject upgradeEffects = Instantiate(starEffectTemplate);
                upgradeEffects.transform.SetParent(effectLocator, false);
                m_starEffects.Add(upgradeEffects);

                AudioSource audio = SoundManager.Instance.PlaySoundType(ClickerSound.levelUpSmall, 0.05f, false, false);
                if (audio != null)
                {
                    // Pitch rises with star count. For example, 4 stars give 1.0 + 0.05 * 4 = 1.2.
                    audio.pitch = 1.0f + 0.05f * info.CurrentLevel.StarCount;
                }
            }
        }

        // Check for a rarity change.
        if (info.PreviousLevel.Rarity != info.CurrentLevel.Rarity)
        {
            // Right now the only thing we'll do is play an audio clip.
            switch (info.CurrentLevel.Rarity)
            {
                // Bronze has no case, so it plays no upgrade sound.
                case ClickerConstants.Rarity.Silver:
                    SoundManager.Instance.PlaySoundType(ClickerSound.silverUpgrade, 0.1f, false, false);
                    break;
                case ClickerConstants.Rarity.Gold:
                    SoundManager.Instance.PlaySoundType(ClickerSound.goldUpgrade, 0.1f, false, false);
                    break;
                case ClickerConstants.Rarity.Platinum:
                    SoundManager.Instance.PlaySoundType(ClickerSound.platinumUpgrade, 0.1f, false, false);
                    break;
            }
        }

        // Inform the room that we're completed our animation.
        Room.SetRarityAnimationState();
        // The room is notified before RefreshData, after the dequeue, so DisplayLevel already
        // points at the next queued entry or the current level.
        Room.FireOnRarityChangedAnimEvent(info.PreviousLevel, info.CurrentLevel);

        // Update data.
        RefreshData();
        UpdateEXP(controller);
    }

    #endregion
}
