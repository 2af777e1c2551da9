/*
 * Places the RectTransform children of this object one after another, either rightward or
 * downward, and can resize this rect to fit them. It can also leave a single child active. Layout
 * walks the children in hierarchy order. A StaticLinearLayoutListener on a child prepares it
 * first; then padding and the child's size are added to a running offset that gives each child its
 * anchored position. Downward offsets are negative because Y decreases downward.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class StaticLinearLayout : MonoBehaviour
{
	/// <summary>
	/// Defaults for new components; serialized values loaded by Unity replace them.
	/// </summary>
	public StaticLinearLayout()
	{
		m_padding = new GridLayoutPadding ();
		m_fitToContent = true;
	}

	public enum GridLayoutDirection
	{
		LeftToRight = 0,
		TopToBottom = 1
	}

	[System.Serializable]
	public class GridLayoutPadding
	{
		public int Top;
		public int Left;
		public int Right;
		public int Bottom;

		/// <summary>
		/// Padding before a child along the layout axis, negated for TopToBottom because downward
		/// means decreasing Y.
		/// </summary>
		public float First(StaticLinearLayout.GridLayoutDirection direction)
		{
			switch (direction)
			{
			default: return 0;
			case StaticLinearLayout.GridLayoutDirection.LeftToRight: return Left;
			case StaticLinearLayout.GridLayoutDirection.TopToBottom: return -Top;
			}
		}

		public float Last(StaticLinearLayout.GridLayoutDirection direction)
		{
			switch (direction)
			{
			default: return 0;
			case StaticLinearLayout.GridLayoutDirection.LeftToRight: return Right;
			case StaticLinearLayout.GridLayoutDirection.TopToBottom: return -Bottom;
			}
		}

		/// <summary>
		/// Cross-axis offset shared by every child: -Top moves a row down and Left moves a column
		/// right.
		/// </summary>
		public float MinorAxis(StaticLinearLayout.GridLayoutDirection direction)
		{
			switch (direction)
			{
			default: return 0;
			case StaticLinearLayout.GridLayoutDirection.LeftToRight: return -Top;
			case StaticLinearLayout.GridLayoutDirection.TopToBottom: return Left;
			}
		}
	}

	[SerializeField] private GridLayoutDirection m_direction;
	[SerializeField] private GridLayoutPadding m_padding;
	[SerializeField] private bool m_fitToContent;
	[SerializeField] private bool m_disableInvisibleItems;
	[SerializeField] private bool m_disableInvisibleItemsOnUpdate ;
	[SerializeField] private int m_defaultIndex;

	public GridLayoutPadding Padding
	{
		get { return m_padding; }
		set { m_padding = value; }
	}

	public GridLayoutDirection Direction
	{
		get { return m_direction; }
		set { m_direction = value; }
	}

	public bool FitToContent
	{
		get { return m_fitToContent; }
		set { m_fitToContent = value; }
	}

	public bool DisableInvisibleItems
	{
		get { return m_disableInvisibleItems; }
		set { m_disableInvisibleItems = value; }
	}

	public bool DisableInvisibleItemsOnUpdate
	{
		get { return m_disableInvisibleItemsOnUpdate; }
		private set { m_disableInvisibleItemsOnUpdate = value; }
	}

	public void Layout(bool forceLayout=false)
	{
		// In play mode an inactive or disabled layout is skipped unless forced; in edit mode it
		// always runs.
		if (Application.isPlaying && !isActiveAndEnabled && !forceLayout)
		{
			return;
		}

		// Worked example, TopToBottom with Top=5, Bottom=5 and two children 20 high: the first
		// child sits at -5 and the offset reaches -30; the second sits at -35 and the offset ends
		// at -60, giving a content size of 60.
		float currentY = 0f;
		// Children are counted whether they are active or not.
		for (int i = 0; i < transform.childCount; i++)
		{
			RectTransform child = transform.GetChild (i) as RectTransform;

			if (child!=null)
			{
				LayoutElement childElement = child.GetComponent<LayoutElement>();
	
				// A child flagged ignoreLayout keeps its position and adds nothing to the offset.
				if (childElement != null && childElement.ignoreLayout)
				{
					continue;
				}

				StaticLinearLayoutListener listener = child.GetComponent<StaticLinearLayoutListener>();
				if (listener != null)
				{
					// PreLayout runs before the child's rect size is read below, so a size change
					// made there is used for the offset.
					listener.PreLayout();
				}

				currentY += Padding.First(Direction);

				Vector2 pos = child.anchoredPosition;
				SetPositionMajorAxis(ref pos, currentY);
				SetPositionMinorAxis(ref pos, Padding.MinorAxis(Direction));
				child.anchoredPosition = pos;

				// A LayoutElement's min size replaces the rect size when it is set, even when that
				// min size is zero.
				currentY += GetSizeMajorAxis(child.rect.size, childElement);
				currentY += Padding.Last(Direction);
			}
		}

		if (FitToContent)
		{
			// Abs turns the negative TopToBottom offset into a positive size.
			float contentSize = Mathf.Abs (currentY);
			RectTransform rect = transform as RectTransform;

			switch (Direction)
			{
				case GridLayoutDirection.LeftToRight:
					rect.SetSizeWithCurrentAnchors (RectTransform.Axis.Horizontal, contentSize);
					break;
				case GridLayoutDirection.TopToBottom:
					rect.SetSizeWithCurrentAnchors (RectTransform.Axis.Vertical, contentSize);
					break;                    
			}
		}

		// Runs after positioning, so deactivated children still keep their slots.
		if( DisableInvisibleItems )
		{
			CheckInvisibleItems();
		}
	}

	void Awake()
	{
		if( DisableInvisibleItems )
		{
			CheckInvisibleItems();
		}
	}
	
	void Update()
	{
		// A one-shot pass: the flag triggers one check on the next Update and is then cleared.
		if( DisableInvisibleItemsOnUpdate )
		{
			CheckInvisibleItems();

			DisableInvisibleItemsOnUpdate=false;
		}
	}

	/// <summary>
	/// Sets the item at the default index to active and all others to inactive
	/// </summary>
	void CheckInvisibleItems()
	{
		// An index outside the child range leaves every child inactive.
		int activeIndex = m_defaultIndex;

		for (int i = 0; i < transform.childCount; i++) 
		{
			bool active = ( i == activeIndex );

			transform.GetChild(i).gameObject.SetActive(active);
		}
	}

	/// <summary>
	/// Returns a signed step: a positive width for LeftToRight and a negative height for
	/// TopToBottom.
	/// </summary>
	private float GetSizeMajorAxis(Vector2 vec, LayoutElement layout)
	{
		switch (Direction)
		{
			case GridLayoutDirection.LeftToRight:

				if (layout!=null && layout.minWidth >= 0)
				{	
					return layout.minWidth;
				}
				else
				{
					return vec.x;
				}

			case GridLayoutDirection.TopToBottom:

				if (layout!=null && layout.minHeight >= 0)
				{
					return -layout.minHeight;
				}
				else
				{
					return -vec.y;
				}

			default: return 0;
		}
	}

	private void SetPositionMajorAxis(ref Vector2 vec, float val)
	{
		switch (Direction)
		{
			case GridLayoutDirection.LeftToRight: vec.x = val; break;
			case GridLayoutDirection.TopToBottom: vec.y = val; break;
		}
	}

	private void SetPositionMinorAxis(ref Vector2 vec, float val)
	{
		switch (Direction)
		{
			case GridLayoutDirection.LeftToRight: vec.y = val; break;
			case GridLayoutDirection.TopToBottom: vec.x = val; break;
		}
	}
}
