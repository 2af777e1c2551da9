/*
 * Shows a silver, gold or platinum bonus trophy. PlayAnimation picks the matching container,
 * writes the bonus as a percentage into its text and blocks input. After a delay, the container is
 * shown and its trophy animation plays. An animation event then calls OnAnimationEnd, which
 * unblocks input and hides the container, so each shown trophy pairs one block with one unblock.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class EnvironmentRarityPopup : SingletonInstance< EnvironmentRarityPopup >
{
	[System.Serializable]
	public class RarityContainer
	{
		public GameObject Container;
		public Animation Animation;
		public Text BonusText;
	}

	public string RarityTextKey;
	public float AnimationDelay;
	public RarityContainer SilverRarityContainer;
	public RarityContainer GoldRarityContainer;
	public RarityContainer PlatinumRarityContainer;

	/// <summary>
	/// Set by PopulateData and read by the delayed coroutine and OnAnimationEnd; a second call
	/// before the delay ends replaces it.
	/// </summary>
	RarityContainer CurrentContainer { get; set; }

	public void PlayAnimation(ClickerConstants.Rarity rarity, double bonus)
	{
		switch (rarity)
		{
			case ClickerConstants.Rarity.Silver:
			{
				PopulateData(SilverRarityContainer, bonus);
				break;
			}
			case ClickerConstants.Rarity.Gold:
			{
				PopulateData(GoldRarityContainer, bonus);
				break;
			}
			case ClickerConstants.Rarity.Platinum:
			{
				PopulateData(PlatinumRarityContainer, bonus);
				break;
			}
			default:
			{
				// Other rarities show nothing and never block input.
				return;
			}
		}
		ClickerGameController.Instance._clickerUIController.BlockInput();
	}

	private void PopulateData(RarityContainer container, double bonus)
	{
		CurrentContainer = container;

		// Cast to int and multiply by 100 to convert to a percentage
		int bonusPercent = Mathf.RoundToInt( ((float)bonus - 1) * 100 );

		// The key doubles as fallback text; a bonus of 1.25 formats as (1.25 - 1) * 100 = 25.
		string localizedText = LocalizationManager.Instance.GetLocalizedText( RarityTextKey, RarityTextKey );
		container.BonusText.text = string.Format( localizedText, bonusPercent);

		StartCoroutine( PlayAnimation() );
	}

	IEnumerator PlayAnimation()
	{
		// Bug with the trophy comp : It collides into the background if you load into it
		yield return new WaitForSeconds( AnimationDelay );

		if( CurrentContainer != null )
		{
			CurrentContainer.Container.SetActive( true );
			CurrentContainer.Animation.Play("rarity_bonus_trophy");
		}
	}

	// Called by an animation event from the actual animation
	public void OnAnimationEnd()
	{
		ClickerGameController.Instance._clickerUIController.UnblockInput();

		if (CurrentContainer != null)
		{
			CurrentContainer.Container.SetActive(false);
		}
	}
}
