/*
 * When enabled, also in edit mode, sets the local Y position to DefaultPosition and then to the
 * Position of each rule whose width-to-height ratio matches the main camera's aspect. The last
 * matching rule wins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioScrollListPosition : AspectRatioDependentProperty
{
	[System.Serializable]
	public class PositionRule:Rule
	{
		public float Position;
	}

	public PositionRule[] Rules;
	public float DefaultPosition;

	protected override void SetProperty()
	{
		gameObject.transform.localPosition = gameObject.transform.localPosition.SetY (DefaultPosition);
		if (Rules != null)
		{
			for (int i=0;i<Rules.Length;++i)
			{
				if (Rules[i].IsCurrentAspectRatio)
				{
					gameObject.transform.localPosition = gameObject.transform.localPosition.SetY (Rules[i].Position);
				}
			}
		}
	}
}
