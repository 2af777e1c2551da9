using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold shop: its item list, the boost data, the coin cloner multiplier and the animations
/// played after a purchase.
/// </summary>
public class ShopManager : MonoBehaviour
{
    /// <summary>
    /// ObjectId of the coin cloner's entry in the shop table.
    /// </summary>
    private const string c_coinClonerId = "Multiplier3x";

    /// <summary>
    /// Each coin cloner purchase is a "+3x profit Multiplier" (the "Multiplier3x" item).
    /// </summary>
    public const double CoinClonerMultiplierBase = 3;

    private static ShopManager s_instance;

    public delegate void MultiplierChanged();
    public event MultiplierChanged onMultiplierChanged;

    public ItemListController listController;
    public IAPStoreController iapController;

    private List<object> m_data = new List<object>();
    private double m_coinClonerMultiplier = 1;

    /// <summary>
    /// Lazy lookup: stays null while no ShopManager is in the scene.
    /// </summary>
    public static ShopManager Instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = FindObjectOfType<ShopManager>();
            }
            return s_instance;
        }
    }

    /// <summary>
    /// The boost entries of the game data, each a dictionary with at least "ObjectId".
    /// </summary>
    public List<object> Data
    {
        get { return m_data; }
    }

    /// <summary>
    /// Multiplies every generator's value; 1 until a coin cloner is bought.
    /// </summary>
    public double CoinClonerMultiplier
    {
        get { return m_coinClonerMultiplier; }
    }

    /// <summary>
    /// Takes the shop table of the game data as Data and sets up the shop list's cells with it; the
    /// table needs a row for each cell.
    /// </summary>
    public void Setup(List<object> data)
    {
        m_data = data ?? new List<object>();

        if (listController != null && data != null)
        {
            listController.SetupListCells(m_data, ItemListController.CellType.ShopObject);
        }
    }

    public Dictionary<string, object> ToDictionary()
    {
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("CoinClonerMultiplier", m_coinClonerMultiplier);
        return data;
    }

    public void FromDictionary(Dictionary<string, object> data)
    {
        object value;
        m_coinClonerMultiplier = data.TryGetValue("CoinClonerMultiplier", out value) ? JSONTools.ReadDouble(value) : 1;
    }

    /// <summary>
    /// Gold cost of the next coin cloner: the table's cost times one more than the number bought.
    /// For example, with a table cost of 300: 300 for the first, 600 for the second.
    /// </summary>
    public int GetCoinClonerCost()
    {
        int bought = (int)(m_coinClonerMultiplier / CoinClonerMultiplierBase);
        foreach (object obj in m_data)
        {
            Dictionary<string, object> entry = obj as Dictionary<string, object>;
            if (entry != null && entry.ContainsKey("ObjectId") && entry.ContainsKey("Cost") && entry["ObjectId"].ToString() == c_coinClonerId)
            {
                return (int)JSONTools.ReadDouble(entry["Cost"]) * (bought + 1);
            }
        }
        return 0;
    }

    /// <summary>
    /// Raises the coin cloner multiplier and fires onMultiplierChanged: the first purchase sets it
    /// to the base, each later one adds the base (3, 6, 9...).
    /// </summary>
    public void MultiplierPurchased()
    {
        m_coinClonerMultiplier = m_coinClonerMultiplier > 1 ? m_coinClonerMultiplier + CoinClonerMultiplierBase : CoinClonerMultiplierBase;

        if (onMultiplierChanged != null)
        {
            onMultiplierChanged();
        }
    }

    public void StartSharesAnimation(double investorsGained)
    {
        PlayAnimation("Shares");
    }

    public void StartDaySkipAnimation(double earnings)
    {
        PlayAnimation("DaySkip");
    }

    public void StartMultiplierAnimation()
    {
        PlayAnimation("Multiplier");
    }

    public void StartWheelAnimation()
    {
        PlayAnimation("Wheel");
    }

    /// <summary>
    /// The celebration after a purchase is a trigger of the shop's Animator, when it has one.
    /// </summary>
    private void PlayAnimation(string trigger)
    {
        Animator animator = GetComponent<Animator>();
        if (animator != null)
        {
            animator.SetTrigger(trigger);
        }
    }
}
