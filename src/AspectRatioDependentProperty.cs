using UnityEngine;

/// <summary>
/// Runs SetProperty on each enable; the rule check reads Camera.main, so a main camera must exist.
/// </summary>
public abstract class AspectRatioDependentProperty : MonoBehaviour
{
	[System.Serializable]
	public class Rule
	{
		public int Width;
		public int Height;

		/// <summary>
		/// Gets a value indicating whether this <see cref="AspectRatioDependentProperty+Rule"/> is current aspect ratio.
		/// Set proportions for 16:9 = 16/9 = 1.777(777)
		/// </summary>
		public bool IsCurrentAspectRatio
		{
			get
			{
				// With 16 by 9 the ratio is about 1.778, which matches aspects within 0.01 of it;
				// a Height of 0 gives infinity and never matches.
				float ratio = (float)Width / (float)Height;
				float checkVal = Camera.main.aspect;
				if(Mathf.Abs( ratio - checkVal ) < 0.01)
				{
					return true;
				}
				return false;
			}
		}
	}

	protected abstract void SetProperty();

	void OnEnable()
	{
		SetProperty();
	}
}
