/*
 * When enabled, also in edit mode, resets the local scale to DefaultScale and then applies the
 * Scale of each rule whose ratio matches the main camera's aspect, so the last matching rule wins.
 */
using UnityEngine;

[ExecuteInEditMode]
public class AspectRatioScaling : AspectRatioDependentProperty
{
	[System.Serializable]
	public class ScalingRule:Rule
	{
		public Vector3 Scale;
	}

	public ScalingRule[] Rules;
	public Vector3 DefaultScale = Vector3.one;

	protected override void SetProperty()
	{		
		gameObject.transform.localScale = DefaultScale;
		if (Rules != null)
		{
			for (int i=0;i<Rules.Length;++i)
			{
				if (Rules[i].IsCurrentAspectRatio)
				{
					gameObject.transform.localScale = Rules[i].Scale;
				}
			}
		}
	}
}
