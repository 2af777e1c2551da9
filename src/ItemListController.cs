/*
 * Fills a grid of pre-placed list cells with data records and keeps the grid laid out. Cells are
 * gathered once from the grid's children that carry an IListItem component. SetupListCells then
 * sends the data to a per-type routine that feeds record i to cell i and rebuilds Items from the
 * cells that got a non-null record. Layout runs through a StaticLinearLayout on the grid, either
 * at once or at the end of the current frame, so that cells just shown or hidden are measured in
 * their new state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MelriLor.Core;
using UnityEngine;

public class ItemListController : MonoBehaviour
{
    /// <summary>
    /// Picks which setup routine SetupListCells uses; itemType also drives Start and OnEnable.
    /// </summary>
    public enum CellType
    {
        LevelupObject,
        UpgradePurchaseObject,
        InvestorPurchaseObject,
        ShopObject,
        CasinoObject
    }

    public CellType itemType;

    public Transform grid;

    /// <summary>
    /// Cell objects found under grid; stays null until CreateCells finds a grid, and while null
    /// every setup and reset step skips the cells.
    /// </summary>
    protected List<GameObject> _cells;
    private List<IListItem> _items;

    public List<IListItem> Items
    {
        get
        {
            // Lazy creation means readers such as ShopListUpdate get an empty list rather than
            // null, even after null is assigned through the setter.
            if (_items == null)
            {
                _items = new List<IListItem>();
            }
         
            return _items;
        }
        set
        {
            _items = value;
        }
    }

    public virtual void Start()
    {
        // Only the investor list starts this tutorial when the component starts.
        if(this.itemType == CellType.InvestorPurchaseObject)
        {
            TutorialManager.Instance.StartTutorial(Tutorial.TutorialType.UseDoomsday);
        }
    }

    public virtual void Update()
    {

    }

    /// <summary>
    /// The cell list is built once, so later calls return at once and cells added to the grid
    /// afterwards are not picked up. Children without an IListItem component are left out, so cell
    /// index i counts only item children.
    /// </summary>
    void CreateCells(int cellCount)
    {
        if(_cells == null)
        {
            if (grid != null)
            {
                _cells = new List<GameObject>();
                for (int i = 0; i < grid.transform.childCount; i++)
                {
                    Transform childTransform = grid.transform.GetChild(i);
                    IListItem item = childTransform.GetComponent<IListItem>();
                    if (item != null)
                        _cells.Add(childTransform.gameObject);
                }
                
                RepositionGrid();
            }
        }
    }

    public virtual void SetupListCells(List<object> data, CellType cType)
    {       
        // Cells must exist before the switch, since every setup routine does nothing while _cells
        // is null.
        CreateCells(data.Count);

        switch (cType)
        {
            case CellType.CasinoObject:
                SetupCasinoObjectCells(data);
                break;

            case CellType.LevelupObject:
                SetupLevelObjectCells(data);
                break;

            case CellType.UpgradePurchaseObject:
                SetupUpgradeObjectCells(data);
                break;

            case CellType.InvestorPurchaseObject:
                SetupInvestorObjectCells(data);
                break;

            case CellType.ShopObject:
                SetupShopObjectCells(data);
                break;

            default:
                break;
        }
    }

    /// <summary>
    /// Clears each cell's data, then queues a relayout; the coroutine starts only while the
    /// component is active and enabled, as Unity cannot run coroutines on an inactive object.
    /// </summary>
    public virtual void ResetListCells(bool reset = false)
    {
        if(this._cells != null)
        {
            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;

                if (item != null)
                    item.ResetData();
            }
        }
        
        if (isActiveAndEnabled)
            StartCoroutine(GridReposition(reset));
        
    }

    void SetupCasinoObjectCells(List<object> data)
    {
        Log.Debug("Setting up casino cells");
        if (_cells != null && data != null)
        {
            var newItems = new List<IListItem>();

            // data needs an entry for every cell index, since data[i] is read for each cell; the
            // same holds in each setup routine below. A cell whose record is null is left out of
            // Items, while a record that is not a dictionary still adds the cell unchanged.
            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;
                if (item != null && data[i] != null)
                {
                    Dictionary<string, object> dict = data[i] as Dictionary<string, object>;

                    if (dict != null)
                        item.SetData(dict);

                    newItems.Add(item);
                }
            }

            Items = newItems;
        }

    }

    void SetupLevelObjectCells(List<object> data)
    {
        if (_cells != null && data != null)
        {
            var newItems = new List<IListItem>();

            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;
                if (item != null && data[i] != null)
                {
                    Dictionary<string, object> dict = data[i] as Dictionary<string, object>;

                    if (dict != null)
                        item.SetData(dict);

                    newItems.Add(item);
                }
            }

            Items = newItems;
        }
    }

    void SetupUpgradeObjectCells(List<object> data)
    {
        if (_cells != null && data != null)
        {
            var newItems = new List<IListItem>();

            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;
                if (item != null && data[i] != null)
                {
                    Dictionary<string, object> dict = data[i] as Dictionary<string, object>;

                    if (dict != null)
                        item.SetData(dict);

                    newItems.Add(item);
                }
            }

            Items = newItems;
        }
    }

    void SetupInvestorObjectCells(List<object> data)
    {
        if (_cells != null && data != null)
        {
            var newItems = new List<IListItem>();

            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;
                if (item != null && data[i] != null)
                {
                    // Here the record becomes an Investor object instead of going through SetData,
                    // so when a dictionary is present the cell must be an
                    // InvestorObjectController.
                    InvestorObjectController invObjController = item as InvestorObjectController;

                    Dictionary<string, object> dict = data[i] as Dictionary<string, object>;
                    if (dict != null)
                        invObjController.Investor = new Investor(dict);

                    newItems.Add(item);
                }
            }

            Items = newItems;
        }
    }
  
    void SetupShopObjectCells(List<object> data)
    {
        if (_cells != null && data != null)
        {
            var newItems = new List<IListItem>();

            for (int i = 0; i < _cells.Count; i++)
            {
                IListItem item = _cells[i].GetComponent(typeof(IListItem)) as IListItem;
                if (item != null && data[i] != null)
                {
                    Dictionary<string, object> dict = data[i] as Dictionary<string, object>;

                    if (dict != null)
                        item.SetData(dict);

                    newItems.Add(item);
                }
            }

            Items = newItems;
            // Shop visibility rules run after Items is rebuilt because ShopListUpdate looks cells
            // up in Items.
            ShopListUpdate();
        }
    }

    public void UpdateGrid(bool reset = false)
    {
        if(isActiveAndEnabled)
            StartCoroutine(GridReposition(reset));
    }

    IEnumerator GridReposition(bool reset = false)
    {
        // delay on new frame so that active states can take effect
        yield return new WaitForEndOfFrame();

        if (grid != null)
        {
            //reposition grid
            RepositionGrid();
        }
    }

    void RepositionGrid()
    {
        if (grid != null)
        {            
            // Only a StaticLinearLayout on the grid is driven; without one, repositioning does
            // nothing.
            StaticLinearLayout layout = grid.GetComponent<StaticLinearLayout>();
            if (layout != null)
            {
                layout.Layout(true);
            }
        }
    }

    void OnEnable()
    {
        // Only the upgrade list relayouts on enable, with the reset flag set.
        if(itemType == CellType.UpgradePurchaseObject)
        {
            //force reposition
            UpdateGrid(true);
        }
    }

    /// <summary>
    /// Finds shop cells by ObjectId: "TimeWarp1" is always hidden, and "Wheel4x" shows only until
    /// ClickerGameController reports the 4x wheel bought. Because this changes active states, it
    /// ends with UpdateGrid, whose end-of-frame delay lets hidden cells drop out of the layout.
    /// </summary>
    public void ShopListUpdate()
    {
        var timeWarp1 = Items.Find(item => item.ObjectId == "TimeWarp1") as ShopObjectController;
        var wheel4x = Items.Find(item => item.ObjectId == "Wheel4x") as ShopObjectController;

        if (timeWarp1 != null)
        {
            timeWarp1.gameObject.SetActive(false);
        }

        if (wheel4x != null)
        {
            wheel4x.gameObject.SetActive(!ClickerGameController.Instance.HasBought4xWheel);
        }

        UpdateGrid();
    }
}
