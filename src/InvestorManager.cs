/*
 * Keeps the share (investor) economy for progress resets. Each frame it works out how many shares
 * a reset would pay from lifetime earnings, and AwardInvestors banks them when the reset happens.
 * It also spends shares on a list of perk items and saves or restores all of this through
 * string-keyed dictionaries. Setup has to build the ordered perk list before FromDictionary, which
 * restores purchases by position. Property setters fire change callbacks and keep high-water marks
 * for humans and perks. OnSellShares only confirms with the player: the reset itself belongs to
 * the game controller.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

public sealed class InvestorManager : MonoBehaviour
{
    public const string SellSharesAchievementId = "ACHIEVEMENT_ID_PLACEHOLDER";

    /// <summary>
    /// Curve constants for CalculateNewInvestors: total shares = 150 × √(earnings / 10¹³). For
    /// example, earnings of 10¹⁵ give 150 × 10 = 1500.
    /// </summary>
    private static readonly double InvestorsScalar = Math.Pow(10, 13);
    private const double InvestorsMultiplier = 150.0;
    private const double LinearProportion = 0.1;

    /// <summary>
    /// Filled lazily by Instance.
    /// </summary>
    private static InvestorManager _instance;
    private double _currentInvestorTotal;
    private double _lifeTimeInvestorsEarned;
    private double _investorsGainedOnRestart;
    private double _mutantsPerks;
    private double _maximumMutantsPerks;
    private double _maximumHumans;
    private double _bonus;

    /// <summary>
    /// How many unpurchased cells SetCellsToShow may make visible.
    /// </summary>
    public int cellAmountToShow = 15;
    /// <summary>
    /// Shares added per unlocked generator on top of the earnings curve.
    /// </summary>
    public int humansAwardedPerRoom = 1;
    public DCListController listController;
    public System.Action OnLifeTimeInvestorsChanged;
    public System.Action OnCurrentInvestorTotalChanged;

    public System.Action GotMutantPerk;
    public static Action PurchaseMade;

    public System.Action OnHumansChanged;

    public delegate void SharesRemoved();
    public delegate void SharesAdded();

    public event SharesRemoved onSharesRemoved;
    public event SharesAdded onSharesAdded;

    /// <summary>
    /// Perk items in Setup order. FromDictionary pairs saved entries with them by position, and the
    /// analytics index comes from their Index.
    /// </summary>
    private List<DCListItem> m_investments = new List<DCListItem>();

    /// <summary>
    /// Searches the scene on each access until a manager is found. After that the cached one is
    /// returned.
    /// </summary>
    public static InvestorManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InvestorManager>();
            }
            return _instance;
        }
    }

    /// <summary>
    /// Notifies on every assignment, including compound updates and unchanged values.
    /// </summary>
    public double CurrentInvestorTotal
    {
        get
        {
            return _currentInvestorTotal;
        }
        set
        {
            _currentInvestorTotal = value;
            if (OnCurrentInvestorTotalChanged != null)
            {
                OnCurrentInvestorTotalChanged();
            }
        }
    }

    public double LifeTimeInvestorsEarned
    {
        get
        {
            return _lifeTimeInvestorsEarned;
        }
        private set
        {
            _lifeTimeInvestorsEarned = value;
            if (OnLifeTimeInvestorsChanged != null)
            {
                OnLifeTimeInvestorsChanged();
            }
        }
    }

    /// <summary>
    /// Raises MaximumHumans but never lowers it, so zeroing pending shares keeps the high-water
    /// mark. OnHumansChanged fires on every assignment.
    /// </summary>
    public double InvestorsGainedOnRestart
    {
        get
        {
            return _investorsGainedOnRestart;
        }
        set
        {
            _investorsGainedOnRestart = value;

            if (_investorsGainedOnRestart > this.MaximumHumans)
            {
                this.MaximumHumans = _investorsGainedOnRestart;
            }

            if (OnHumansChanged != null)
            {
                OnHumansChanged();
            }
        }
    }

    /// <summary>
    /// Raises MaximumMutantPerks the same way as MaximumHumans, but without any callback.
    /// </summary>
    public double MutantPerks
    {
        get
        {
            return _mutantsPerks;
        }
        set
        {
            _mutantsPerks = value;
            if (_mutantsPerks > MaximumMutantPerks)
            {
                MaximumMutantPerks = _mutantsPerks;
            }
        }
    }

    public double MaximumMutantPerks
    {
        get
        {
            return _maximumMutantsPerks;
        }
        private set
        {
            _maximumMutantsPerks = value;
        }
    }

    public double MaximumHumans
    {
        get
        {
            return _maximumHumans;
        }
        private set
        {
            _maximumHumans = value;
        }
    }

    /// <summary>
    /// Current shares scaled by Bonus. For example, 200 shares × 0.02 gives 4.
    /// </summary>
    public double InvestorModifier
    {
        get
        {
            return CurrentInvestorTotal * Bonus;
        }
    }

    public double Bonus
    {
        get
        {
            return _bonus;
        }
        set
        {
            _bonus = value;
        }
    }

    /// <summary>
    /// Pending shares scaled by Bonus. OnSellShares shows this as a percentage.
    /// </summary>
    public double InvestorRestartPercent
    {
        get { return InvestorsGainedOnRestart * Bonus; }
    }

    /// <summary>
    /// Snapshots taken by AwardInvestors. CalculateNewInvestors measures progress from them.
    /// </summary>
    public double LifeTimeEarningsAtLastReset { get; private set; }

    public double LifeTimeInvestorsAtLastReset { get; private set; }

    /// <summary>
    /// Pending shares are recomputed every frame.
    /// </summary>
    private void Update()
    {
        CalculateNewInvestors();
        UpdateDisplay();
    }

    public Dictionary<string, object> ToDictionary()
    {
        // The keys match the ones FromDictionary reads. Each list item writes its own entry into
        // one shared upgrades dictionary.
        var data = new Dictionary<string, object>();
        data.Add("CurrentInvestorTotal", CurrentInvestorTotal);
        data.Add("LifeTimeInvestorsEarned", LifeTimeInvestorsEarned);
        data.Add("InvestorsGainedOnRestart", InvestorsGainedOnRestart);
        data.Add("MaximumHumans", MaximumHumans);
        data.Add("MutantPerks", MutantPerks);
        data.Add("MaximumMutantPerks", MaximumMutantPerks);
        data.Add("LifeTimeEarningsAtLastReset", LifeTimeEarningsAtLastReset);
        data.Add("LifeTimeInvestorsAtLastReset", LifeTimeInvestorsAtLastReset);

        if (listController != null && listController.Items != null)
        {
            var items = listController.ListItems;
            var itemData = new Dictionary<string, object>();
            for (var i = 0; i < items.Count; i++)
            {
                items[i].ToDictionary(itemData);
            }
            data.Add("InvestorUpgrades", itemData);
        }
        return data;
    }

    /// <summary>
    /// Every key is optional, and a missing one leaves the current value. Pending shares and
    /// MutantPerks are set before their maxima, so the stored maxima overwrite whatever the setters
    /// raised.
    /// </summary>
    public void FromDictionary(Dictionary<string, object> data)
    {
        object value = null;
        if (data.TryGetValue("CurrentInvestorTotal", out value))
        {
            CurrentInvestorTotal = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("LifeTimeInvestorsEarned", out value))
        {
            LifeTimeInvestorsEarned = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("InvestorsGainedOnRestart", out value))
        {
            InvestorsGainedOnRestart = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("MaximumHumans", out value))
        {
            this.MaximumHumans = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("MutantPerks", out value))
        {
            MutantPerks = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("MaximumMutantPerks", out value))
        {
            MaximumMutantPerks = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("LifeTimeEarningsAtLastReset", out value))
        {
            LifeTimeEarningsAtLastReset = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("LifeTimeInvestorsAtLastReset", out value))
        {
            LifeTimeInvestorsAtLastReset = JSONTools.ReadDouble(value);
        }
        if (data.TryGetValue("InvestorUpgrades", out value))
        {
            // Bonus returns to its starting value before purchased items are replayed with
            // prePurchased set. The replay skips the perk count, analytics and the PurchaseMade
            // callback. Entries are paired in the dictionary's enumeration order, and pairing
            // stops at whichever list is shorter.
            var itemData = value as Dictionary<string, object>;
            var items = new List<KeyValuePair<string, object>>(itemData.Count);
            foreach (KeyValuePair<string, object> item in itemData)
            {
                items.Add(item);
            }
            Bonus = SettingsManager.Instance.StartingInvestorBonus;
            var index = 0;
            for (index = 0; index < items.Count && index < m_investments.Count; index++)
            {
                m_investments[index].FromDictionary(items[index].Value as Dictionary<string, object>);
                if (m_investments[index].IsPurchased)
                {
                    InvestorUpgradePurchased(m_investments[index], true);
                }
            }
            var itemIndex = 0;
            var i = 0;
            // Each cell is hidden and then given the next unpurchased item. For example, purchased
            // flags [yes, no, no] put items 1 and 2 into the first two cells. Cells left over once
            // the items run out stay hidden, and CurrentIndex is left at the item after the last
            // one assigned.
            for (i = 0; i < listController.Items.Count; i++)
            {
                ((DCListObjectController)listController.Items[i]).Hide();
                for (; itemIndex < m_investments.Count; itemIndex++)
                {
                    if (m_investments[itemIndex].IsPurchased)
                    {
                        continue;
                    }
                    ((DCListObjectController)listController.Items[i]).SetData(m_investments[itemIndex]);
                    itemIndex++;
                    break;
                }
            }
            listController.CurrentIndex = itemIndex;
            SetCellsToShow();
        }
    }

    /// <summary>
    /// Builds one item per entry, with Index set to its position in data. This appends and does not
    /// clear m_investments.
    /// </summary>
    public void Setup(List<object> data)
    {
        if (listController != null && data != null)
        {
            for (var i = 0; i < data.Count; i++)
            {
                var itemData = data[i] as Dictionary<string, object>;
                var item = new DCListItem();
                item.SetData(itemData);
                item.Index = i;
                m_investments.Add(item);
            }
            listController.SetupListCells(m_investments);
        }
    }

    /// <summary>
    /// Resets all investor data
    /// </summary>
    public void HardReset()
    {
        // Goes through the setters, so the change callbacks fire. MaximumMutantPerks is zeroed
        // explicitly because the MutantPerks setter only raises it.
        CurrentInvestorTotal = 0;
        InvestorsGainedOnRestart = 0;
        MutantPerks = 0;
        MaximumMutantPerks = 0;
        LifeTimeInvestorsEarned = 0;
        Bonus = SettingsManager.Instance.StartingInvestorBonus;
        if (listController != null)
        {
            listController.ResetListCells(false);
        }
    }

    /// <summary>
    /// Overload for list cells. Analytics gets the item's 1-based position in listController.Items,
    /// and the perk count only rises if the item is in that list. A prePurchased replay skips
    /// analytics, the count and PurchaseMade.
    /// </summary>
    public void InvestorUpgradePurchased(IListItem upgrade, bool prePurchased = false)
    {
        ClickerGameController.Instance.UpgradePurchased(upgrade, prePurchased);

        ClickerGameController.Instance.EverGotMutantPerk = true;

        if (GotMutantPerk != null)
        {
            GotMutantPerk();
        }

        if (!prePurchased && listController != null && listController.Items != null)
        {
            int itemIndex = listController.Items.IndexOf(upgrade);

            if (itemIndex >= 0)
            {
                ClickerAnalytics.Instance.ReportShareShopPurchase(itemIndex + 1);
                MutantPerks += 1;
            }

            if (PurchaseMade != null)
            {
                PurchaseMade();
            }
        }
    }

    /// <summary>
    /// Overload for data items. It reports upgrade.Index, the 0-based position from Setup, and
    /// always counts the perk unless prePurchased.
    /// </summary>
    public void InvestorUpgradePurchased(DCListItem upgrade, bool prePurchased = false)
    {
        ClickerGameController.Instance.UpgradePurchased(upgrade, prePurchased);

        ClickerGameController.Instance.EverGotMutantPerk = true;

        if (GotMutantPerk != null)
        {
            GotMutantPerk();
        }

        if (!prePurchased)
        {
            MutantPerks += 1;
            ClickerAnalytics.Instance.ReportShareShopPurchase(upgrade.Index);
            if (PurchaseMade != null)
            {
                PurchaseMade();
            }
        }
    }

    public void OnSellShares()
    {
        // Too few shares gained yet, so warn before resetting.
        if (this.InvestorsGainedOnRestart <= 5)
        {
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_5_Share_Min_Title", "Gain Shares");
            string text = LocalizationManager.Instance.GetLocalizedText("Dialog_5_Share_Min_Description", "You should wait until you gain atleast 5 shares before resetting.  \nReset Anyways?");

            PopupDialog.Instance.ShowYesNoDialog(title, text, null, SellShares, false, ClickerSound.critterKillVox);
        }
        else if (this.InvestorsGainedOnRestart >= this.CurrentInvestorTotal / 4.0d)
        {
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_Sell_Shares_Confirm_Title", "Gain Shares");
            string text = LocalizationManager.Instance.GetLocalizedText("Dialog_Sell_Shares_Confirm_Description", "You are about to gain {0} shares.  This will reset your progress, but it's worth it!");
            string footer = LocalizationManager.Instance.GetLocalizedText("Dialog_Sell_Shares_Percent", "Claiming will increase your profits by");
            footer += " " + ClickerHelpers.PrettyPrintDouble(this.InvestorRestartPercent, 0, false) + "%";

            text = string.Format(text, ClickerHelpers.PrettyPrintDouble(this.InvestorsGainedOnRestart, 2, false));
            PopupDialog.Instance.ShowYesNoDialog(
                title,
                text,
                footer,
                SellShares,
                false,
                ClickerSound.critterKillVox
            );
        }
        else
        {
            string title = LocalizationManager.Instance.GetLocalizedText("Dialog_25_Percent_Min_Shares_Title", "Gain Shares");
            string text = LocalizationManager.Instance.GetLocalizedText("Dialog_25_Percent_Min_Shares_Description", "You should wait until you gain at least 25% of your current shares before resetting.  \nReset Anyways?");
            PopupDialog.Instance.ShowYesNoDialog(title, text, null, SellShares, false, ClickerSound.critterKillVox);
        }
    }

    private void SellShares()
    {
        ClickerGameController.Instance.SharesSold();

        ClickerAnalytics.Instance.ReportShareClaim();
    }

    /// <summary>
    /// Unlike HardReset, the share totals are kept: only the list cells and Bonus go back to their
    /// defaults.
    /// </summary>
    public void Reset()
    {
        if (listController != null)
        {
            listController.ResetListCells(false);
        }
        Bonus = SettingsManager.Instance.StartingInvestorBonus;
    }

    public void Refresh()
    {
        if (listController != null)
        {
            listController.Refresh();
        }
    }

    /// <summary>
    /// Pending shares are added before they are zeroed, and the lifetime snapshot is taken after
    /// the add. For example, current 100, lifetime 300 and pending 50 become 150, 350 and 0, with
    /// the snapshot at 350.
    /// </summary>
    public void AwardInvestors()
    {
        CurrentInvestorTotal += InvestorsGainedOnRestart;
        LifeTimeInvestorsEarned += InvestorsGainedOnRestart;
        InvestorsGainedOnRestart = 0;
        MutantPerks = 0;
        LifeTimeEarningsAtLastReset = ClickerGameController.Instance.LifeTimeEarnings;
        LifeTimeInvestorsAtLastReset = LifeTimeInvestorsEarned;
    }

    public void CalculateNewInvestors()
    {
        // With 4 cash or less, pending is set straight to generators × humansAwardedPerRoom, which
        // can lower it.
        if (ClickerGameController.Instance.CurrentCashTotal <= 4.0d)
        {
            this.InvestorsGainedOnRestart = CurrencyGeneratorManager.Instance.NumGeneratorsUnlocked * this.humansAwardedPerRoom;
        }
        else
        {
            // The reset snapshot is used once it exceeds 3. Otherwise the running lifetime total
            // is used.
            double lifetimeinvestors = LifeTimeInvestorsAtLastReset > 3 ? LifeTimeInvestorsAtLastReset : LifeTimeInvestorsEarned;
            // Curve total minus shares already earned. For example, earnings of 4×10¹⁵ give 150 ×
            // 20 = 3000, and 1000 earned leaves 2000.
            double investorsForRestart = InvestorsMultiplier * System.Math.Sqrt(ClickerGameController.Instance.LifeTimeEarnings / InvestorsScalar) - lifetimeinvestors;

            // add additional 0.1 * lifetimeinvestors
            double linearInvestors = LinearProportion * lifetimeinvestors;
            if (investorsForRestart < linearInvestors)
            {
                // If we haven't got a significant amount to add from the second term (which is constant)
                // then provide increasing ramp up from (ramp == 0) to (ramp == linearInvestors) according to
                // progress towards lifetimeearnings required to double total investors
                //
                // earnings that doubles total investors
                double earningsToDouble = InvestorsScalar * Mathd.Square(1.1 * lifetimeinvestors / InvestorsMultiplier);
                // proportion from 0 to 1 from last reset until earnings double
                double proportion = (ClickerGameController.Instance.LifeTimeEarnings - LifeTimeEarningsAtLastReset) / (earningsToDouble - LifeTimeEarningsAtLastReset);
                // lerp based on proportion - note result will be linearInvestors at proportion = 1
                double lerped = Mathd.Lerp(0, linearInvestors, proportion);
                // and then lift our investment above this ramp value
                investorsForRestart = System.Math.Max(investorsForRestart, lerped);
            }

            CurrencyGeneratorManager cgm = CurrencyGeneratorManager.Instance;
            investorsForRestart += cgm.NumGeneratorsUnlocked * this.humansAwardedPerRoom;
            // The Max keeps pending from dropping in this branch.
            InvestorsGainedOnRestart = System.Math.Max(InvestorsGainedOnRestart, investorsForRestart);
        }
    }

    /// <summary>
    /// Adds to both current and lifetime shares without touching pending shares.
    /// </summary>
    public void AddSharesBonus(double shares)
    {
        CurrentInvestorTotal += shares;
        LifeTimeInvestorsEarned += shares;
        if (onSharesAdded != null)
        {
            onSharesAdded();
        }
    }

    private void UpdateDisplay()
    {
    }

    /// <summary>
    /// An exact balance is enough to spend. If shares fall short, nothing changes and it returns
    /// false.
    /// </summary>
    public bool RemoveInvestors(double value)
    {
        if (CurrentInvestorTotal >= value)
        {
            CurrentInvestorTotal -= value;

            if (onSharesRemoved != null)
            {
                onSharesRemoved();
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Adds the perk's reward to Bonus, then refreshes the generator manager.
    /// </summary>
    public void UpgradeInvestorBonus(IListItem upgrade)
    {
        Bonus += upgrade.Reward;
        CurrencyGeneratorManager.Instance.Refresh();
    }

    /// <summary>
    /// Only DCListObjectController entries are touched. In list order, the first cellAmountToShow
    /// unpurchased ones are shown, and purchased cells and the rest are hidden.
    /// </summary>
    public void SetCellsToShow()
    {
        if (listController != null && listController.Items != null)
        {
            int cellAmount = cellAmountToShow;
            List<IListItem> items = this.listController.Items;
            if (items != null)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    if (items[i] is DCListObjectController)
                    {
                        DCListObjectController investor = items[i] as DCListObjectController;
                        if (!investor.IsPurchased && cellAmount > 0)
                        {
                            investor.CanBeShown = true;
                            cellAmount--;
                        }
                        else
                        {
                            investor.CanBeShown = false;
                        }
                    }
                }
            }
        }
    }
}
