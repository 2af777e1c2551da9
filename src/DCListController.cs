/*
 * Drives a list of upgrade cells that are pre-placed under a grid. It binds each cell to a
 * DCListItem, or to a raw dictionary, and reorders the cells as purchases happen. ListItems holds
 * the full ordered upgrade list. Items holds the cells that currently display entries. After a
 * purchase, a cell calls AnimateUnpurchaseObjects: the bought cell is refilled with the next
 * unshown upgrade, slid in below the others, and the list is then rebuilt through Refresh.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

using System.Collections.Generic;

public class DCListController : ItemListController 
{
	/// <summary>
	/// A running counter that hands out sequential UpgradeIndex values. It is not cleared between
	/// SetupListCells calls, only in ResetListCells.
	/// </summary>
	private int m_currentIndex = 0;
	public int CurrentIndex 
	{ 
		get
		{
			return m_currentIndex;
		}
		set
		{
			m_currentIndex = value;
		}
	}

	public List<DCListItem> ListItems;

	public override void SetupListCells (List<object> data, ItemListController.CellType cType = ItemListController.CellType.UpgradePurchaseObject)
	{
		CreateCells(data.Count);
		SetupUpgradeObjectCells(data);
	}

	public void SetupListCells (List<DCListItem> data)
	{
		CreateCells(data.Count);
		// Each cell is given data[i], so data must have at least as many entries as there are
		// cells, or indexing throws.
		if (_cells != null && data != null)
		{
			List<IListItem> items = new List<IListItem>();
			for (int i = 0; i < _cells.Count; i++) {
				DCListObjectController cell = _cells[i].GetComponent<DCListObjectController>();
				if (cell != null) {
					cell.SetData (data[i]);
					items.Add (cell);
				}
			}
			this.Items = items;
			this.ListItems = data;
		}
	}

	protected void CreateCells (int cellCount)
	{
		// Cells are gathered only once, from the grid children that carry an IListItem. The
		// cellCount argument does not limit how many are taken.
		if (_cells == null && grid != null) {
			_cells = new List<GameObject>();

			for (int i = 0; i < grid.transform.childCount; i++) {
				Transform child = grid.transform.GetChild (i);
				IListItem item = child.GetComponent<IListItem>();
				if (item != null) {
					_cells.Add (child.gameObject);
				}
			}
		}
	}

	private void SetupUpgradeObjectCells (List<object> data)
	{
		if (_cells != null && data != null)
		{
			List<IListItem> items = new List<IListItem>();
			for (int i = 0; i < _cells.Count; i++)
			{
				IListItem cell= _cells[i].GetComponent(typeof(IListItem)) as IListItem;
				if (cell != null && data[i] != null) {
					Dictionary <string, object> itemData = data[i] as Dictionary <string, object>;
					if (itemData != null) {
						cell.SetData (itemData);
						(cell as DCListObjectController).UpgradeIndex = m_currentIndex;
						m_currentIndex++;
					}
					items.Add (cell);
				}
			}
			this.Items = items;
		}
	}

	/// <summary>
	/// Resets the list cells, when called the cells are all populated by the next upgrades sequencially.
	/// </summary>
	public override void ResetListCells(bool reset = false)
	{
		//reset all count of upgrades
		m_currentIndex = 0;

		// All data is marked unpurchased before the cells are refilled, so the cells show items 0,
		// 1, 2 and so on in order.
		if (ListItems != null) {
			for (int i = 0; i < ListItems.Count; i++) {
				ListItems[i].ResetData ();
			}
		}

		if (_cells != null)
		{
			for (int i = 0; i < _cells.Count; i++)
			{
				IListItem cell= _cells[i].GetComponent(typeof(IListItem)) as IListItem;
				if (cell != null) {
					// Once the data runs out, GetDataFromIndex returns null and the remaining
					// cells keep their old contents.
					DCListItem data = GetDataFromIndex(m_currentIndex);
					
					if (data != null)
					{

						(cell as DCListObjectController).ResetData();
						(cell as DCListObjectController).SetData (data);
						(cell as DCListObjectController).UpgradeIndex = m_currentIndex;
						m_currentIndex++;

						// Restores the sibling order that the slide animation and Refresh may have
						// changed.
						_cells[i].transform.SetSiblingIndex(i);
					}
				}
			}
		}
	}

	public void Refresh ()
	{
		// count is shared across all cells, so each unpurchased item lands in at most one cell, in
		// list order.
		int count = 0;
		if (ListItems != null)
		{
			for (int i = 0; i < Items.Count; i++)
			{
				(Items[i] as DCListObjectController).Hide();
				// Hide deactivates the cell first. SetData then reactivates it only if an
				// unpurchased item is found, so leftover cells stay hidden.
				for (; count < ListItems.Count; count++)
				{
					if (ListItems[count].IsPurchased == false)
					{
						((DCListObjectController)Items[i]).transform.SetSiblingIndex(i);
						(Items[i] as DCListObjectController).SetData (ListItems[count]);
						count++;
						// Breaking skips the loop's own increment, so count advances exactly once
						// past the item just used.
						break;
					}
				}
			}
		}
	}

	/// <summary>
	/// Gets the data from index.
	/// </summary>
	/// <returns>The data from index.</returns>
	/// <param name="index">Index.</param>
	public DCListItem GetDataFromIndex (int index)
	{
		// Returns null past the end. A negative index still throws.
		if (index < ListItems.Count) {
			return ListItems [index];
		}
		return null;
	}

	public DCListItem GetNextDataFromIndex (int index)
	{
		for (int i = index; i < ListItems.Count; i++) {
			if (!ListItems [i].IsPurchased) {
				return ListItems [i];
			}
		}

		return null;
	} 

	public DCListItem GetNextUpgradeData()
	{
		for (int i = 0; i < ListItems.Count; i++) {
			DCListItem dataItem = ListItems [i];
			if (!dataItem.IsPurchased) {
				bool foundItem= false;

				for (int itemsIndex = 0; itemsIndex < Items.Count; itemsIndex++) {
					// An item counts as shown when some cell's UpgradeIndex equals its Index. For
					// example, if cells hold 0, 1 and 2 and item 1 is purchased, item 3 is
					// returned.
					foundItem = dataItem.Index == ((DCListObjectController)Items [itemsIndex]).UpgradeIndex;
					if (foundItem) {
						break;
					}
				}

				if (!foundItem) {
					return dataItem;
				}
			}
		}
		return null;
	}

	public bool IsLastObject ()
	{
		int activeChild = 0;
		for (int i = 0; i < transform.childCount; i++)
		{
			if (transform.GetChild(i).gameObject.activeInHierarchy)
				activeChild++;
		}
		// True when this cell is the only active child left in the list.
		return activeChild == 1;
	}

	// Animation
	public void AnimateUnpurchaseObjects (Transform purchased, System.Action actionAfterAnimation)
	{
		if (gameObject.activeInHierarchy)
			StartCoroutine(DoAnimation(purchased, actionAfterAnimation));
	}
	
	/// <summary>
	/// Blocks input and turns off layout and scrolling, so that manual positions are not
	/// overwritten. The purchased cell is reloaded with the next upgrade and placed one row below
	/// the last child. Every child from the purchased index onward then rises over about 0.33
	/// seconds, after which layout rebuilds the real positions and the callback runs.
	/// </summary>
	private IEnumerator DoAnimation (Transform purchased, System.Action actionAfterAnimation)
	{
		VerticalLayoutGroup layout = GetComponent<VerticalLayoutGroup>();
		ScrollRect scrollRect = GetComponentInParent<ScrollRect>();
		
		ClickerUIController cUIController = ClickerGameController.Instance._clickerUIController;
		cUIController.BlockInput();
		
		layout.enabled = false;
		scrollRect.enabled = false;
		
		DCListItem dataItem = GetNextUpgradeData();
		if (dataItem != null) {
			
			purchased.GetComponent<DCListObjectController>().SetData(dataItem);
			Transform lastChild  = transform.GetChild(transform.childCount - 1);
			// Places the cell one cell height plus spacing below the current last child.
			purchased.localPosition = new Vector3(lastChild.localPosition.x, lastChild.localPosition.y - ((RectTransform)lastChild).rect.size.y - layout.spacing, lastChild.localPosition.z);
		
			purchased.gameObject.SetActive(true);
		}else{
			//There is no next upgrade 
			purchased.gameObject.SetActive(false);
		}
		int purchasedIndex = purchased.GetSiblingIndex();
		float progress = 0.0f;
		float duration = 0.33f;
		// For example, a height of 100 and spacing of 10 give a total rise of 190.
		float maxMovement = ((RectTransform)purchased).rect.size.y + ((RectTransform)purchased).rect.size.y - layout.spacing;
		float curMovement = 0;
		while (progress < 1f)
		{
			// The step is scaled by frame time, so the duration holds at any frame rate. At 60
			// fps, each frame adds about 0.05 progress, giving roughly 20 frames.
			float dt = Time.deltaTime / duration;
			progress += dt;
			
			float move = maxMovement * dt;
			
			if (curMovement == maxMovement)
			{
				move = 0;
			}
			else
			{
				curMovement += move;
				
				// On overshoot the frame's move is cut by the excess amount.
				if (curMovement > maxMovement)
				{
					// Only the remaining distance is applied on the frame that passes maxMovement.
					move -= curMovement - maxMovement;
				}
			}
			
			// Only the purchased cell and the cells after it move; the ones above stay in place.
			for (int i = purchasedIndex; i < transform.childCount; i++)
			{
				Transform child = transform.GetChild(i);
				child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y + move, child.localPosition.z);
			}
			
			yield return null;
		}
		
		scrollRect.enabled = true;
		// Re-enabling the layout snaps every child back to its computed slot.
		layout.enabled = true;
		
		cUIController.UnblockInput();
		
		if (actionAfterAnimation != null)
			actionAfterAnimation ();
	}
}
