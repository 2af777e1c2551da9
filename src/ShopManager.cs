using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The gold shop: its item list, the boost data, the coin cloner multiplier and the animations
/// played after a purchase.
/// </summary>
public class ShopManager : MonoBehaviour
{
    private const string c_stepMessage = "Step 13 of 19: boost store, casino wheel, piggy bank and dog companion";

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
    /// Gold cost of the next coin cloner.
    /// </summary>
    public int GetCoinClonerCost()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    /// <summary>
    /// Raises the coin cloner multiplier and fires onMultiplierChanged.
    /// </summary>
    public void MultiplierPurchased()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void StartSharesAnimation(double investorsGained)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void StartDaySkipAnimation(double earnings)
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void StartMultiplierAnimation()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }

    public void StartWheelAnimation()
    {
        throw new System.NotImplementedException(c_stepMessage);
    }
}
