/*
 * Holds one list item's data behind the IListItem properties. SetData fills ObjectId and topic
 * from a config dictionary, while only IsPurchased is saved and restored. ToDictionary nests the
 * purchase flag under ObjectId inside the caller's dictionary, and FromDictionary expects that
 * inner dictionary, not the outer one.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class CasinoObjectController : MonoBehaviour, IListItem
{
    //--------------------Private Members    
    private bool _isPurchased = false;
    private string _itemName;
    private ClickerConstants.TopicType _itemTopic;
    private ClickerConstants.UpgradeType _upgradeType;
    private ClickerConstants.CashType _cashType;
    private double _reward;
    private double _price;

    #region IDataModelAccess implementation

    public string ObjectId { get; set; }

    public string ItemName
    {
        get
        {
            return _itemName;
        }
        set
        {
            _itemName = value;
        }
    }

    public ClickerConstants.TopicType ItemTopic
    {
        get
        {
            return _itemTopic;
        }
        set
        {
            _itemTopic = value;
        }
    }

    public ClickerConstants.UpgradeType UpgradeType
    {
        get
        {
            return _upgradeType;
        }
        set
        {
            _upgradeType = value;
        }
    }

    public ClickerConstants.CashType CashType
    {
        get
        {
            return _cashType;
        }
        set
        {
            _cashType = value;
        }
    }

    public double Reward
    {
        get
        {
            return _reward;
        }
        set
        {
            _reward = value;
        }
    }

    public double Price
    {
        get
        {
            return _price;
        }
        set
        {
            _price = value;
        }
    }

    public bool IsPurchased
    {
        get
        {
            return _isPurchased;
        }
        set
        {
            _isPurchased = value;
        }
    }

    #endregion

    // Use this for initialization
    void Start()
    {
	
    }
	
    // Update is called once per frame
    void Update()
    {
	
    }

    /// <summary>
    /// Null data is ignored, and a missing key leaves its value as it was. Enum.Parse is
    /// case-sensitive and throws when the "Game" text names no TopicType.
    /// </summary>
    public void SetData( Dictionary<string,object> data)
    {
        if( data != null)
        {
            if( data.ContainsKey( "ObjectId"))
            {
                ObjectId = data["ObjectId"].ToString();
            }

            if( data.ContainsKey( "Game"))
            {
                var topicstr = data["Game"].ToString();
                _itemTopic = (ClickerConstants.TopicType)System.Enum.Parse( typeof(ClickerConstants.TopicType), topicstr);
            }
        }
    }

    /// <summary>
    /// Only the purchase flag is cleared. ObjectId and the other data stay as they are.
    /// </summary>
    public void ResetData()
    {
        IsPurchased = false;
    }

    #region Save/Load Implementation
    public void ToDictionary( Dictionary<string,object> data)
    {
        Dictionary<string,object> props = new Dictionary<string, object>();
        props.Add( "IsPurchased", IsPurchased);
        // Dictionary.Add throws if another item already wrote the same ObjectId, or if ObjectId is
        // null.
        data.Add( ObjectId, props);
    }

    public void FromDictionary( Dictionary<string,object> data)
    {
        object obj = null;
        // A missing key leaves IsPurchased unchanged.
        if( data.TryGetValue( "IsPurchased", out obj))
        {
            IsPurchased = Convert.ToBoolean( obj);
        }
    }
    #endregion
}
