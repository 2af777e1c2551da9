/*
 * Cycles a Text through loading-tip keys once localization has loaded. The localization event
 * builds and shuffles the list of tip numbers 1 to 15 and shows the first. After that, Update
 * counts unscaled time and shows the next key every MaxElapsedTime seconds, wrapping back to the
 * start of the list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(Text))]
public class LoadingText : MonoBehaviour
{
	public Text Text;

	public float MaxElapsedTime;

	private static readonly int MaxNumLoadingTips = 15;
	
	/// <summary>
	/// D2 pads the tip number to two digits, so tip 3 gives Loading_Text_Fun_03.
	/// </summary>
	private static readonly string LoadingTextFormat = "Loading_Text_Fun_{0:D2}";
	
	//Random Loading
    private bool RandomEnabled { get; set; }
    private List<int> RandomIndices { get; set; }
	
	private int Index { get; set; }

	//Timer
	private float ElapsedTime { get; set; }
	
	private void Awake()
	{
		LocalizationManager.Instance.onLocalizationLoaded += OnLocalizationLoaded;
	}
	
	private void OnDestroy()
	{
		LocalizationManager.Instance.onLocalizationLoaded -= OnLocalizationLoaded;
	}
	
	private void OnLocalizationLoaded()
	{
		// Until this runs, Update skips its work, so RandomIndices is never read while still null.
		RandomEnabled = true;
		
		RandomIndices = new List<int>();
		
		for(int i=1;i<=MaxNumLoadingTips;++i)
		{
			RandomIndices.Add(i);	
		}
		
		RandomIndices.Shuffle();
		
		Index = 0;
		
		SetRandomLoadingText();
	}
	
	private void Update()
	{
		if(RandomEnabled)
		{
			ElapsedTime += Time.unscaledDeltaTime;
			
			if(ElapsedTime > MaxElapsedTime)
			{
				SetRandomLoadingText();
				ElapsedTime = 0.0f;
			}
		}
	}

	void SetRandomLoadingText()
	{
		string loadingTextKey = string.Format(LoadingTextFormat, RandomIndices[Index]);

		Text.SetText(loadingTextKey);
		
		// With 15 entries, index 14 wraps to (14+1)%15 = 0, and the same shuffled order repeats.
		Index = (Index + 1) % RandomIndices.Count;
	}
}
