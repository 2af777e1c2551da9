/*
 * Modal reward dialog for DCInboxHandler: ShowModalPopup fills title and message, falling back to
 * the default strings when empty, shows either the currency rows or the IAP container, opens the
 * Popup, and yields until its exit animation starts. Closed is reset on each show and set by the
 * handler Awake subscribes, so the caller resumes as soon as closing begins.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class DCInboxPopup : MonoBehaviour
{
	public Popup Popup;
	public Text TitleText;
	public string DefaultTitleText;
	public Text MessageText;
	public string DefaultMessageText;
	
	[Header("Currency")]
	public GameObject CurrencyContainer;
	public GameObject SoftCurrencyContainer;
	public Text SoftCurrencyText;
	public GameObject PremiumCurrencyContainer;
	public Text PremiumCurrencyText;
	public GameObject MutantContainer;
	public Text MutantText;

	[Header("IAP")]
	public GameObject IAPContainer;

	private bool Closed { get; set; }
	
	private void Awake()
	{
		Popup.OnExitAnimationStart += OnExitAnimationStart;
	}

	public IEnumerator ShowModalPopup(string title, string message, double softCurrency, int premiumCurrency, double mutants, DCInboxHandler.MessageIAPReward iapReward)
	{
		Closed = false;
		
		SetDefaultText(TitleText, title, DefaultTitleText);
		SetDefaultText(MessageText, message, DefaultMessageText);
		bool isIAPMessage = iapReward != DCInboxHandler.MessageIAPReward.None;
		
		if (isIAPMessage) {
			PopulateIAP(iapReward);
		} else {
			PopulateCurrency(softCurrency, premiumCurrency, mutants);
		}
		
		CurrencyContainer.SetActive(!isIAPMessage);
		IAPContainer.SetActive(isIAPMessage);;
		Popup.OpenPopup();

		yield return new WaitUntil(() => Closed);
	}
	
	private void PopulateCurrency(double softCurrency, int premiumCurrency, double mutants)
	{
		// Each row shows only for a positive amount, but its text is set either way.
		SoftCurrencyContainer.SetActive(softCurrency > 0.0);
		ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(softCurrency, SoftCurrencyText);
		PremiumCurrencyContainer.SetActive(premiumCurrency > 0);
		PremiumCurrencyText.SetText(premiumCurrency.ToString("N0"));
		MutantContainer.SetActive(mutants > 0.0);
		ClickerHelpers.PrettyPrintDoubleWithLabelStrippingZeros(mutants, MutantText);
	}
	
	private void PopulateIAP(DCInboxHandler.MessageIAPReward iapReward)
	{
		
	}
	
	private void SetDefaultText(Text text, string messageText, string defaultText)
	{
		// Null or empty text falls back to the default.
		if (string.IsNullOrEmpty(messageText)) {
			text.SetText(defaultText);
		} else {
			text.SetText(messageText);
		}
	}
	
	private void OnExitAnimationStart()
	{
		Closed = true;
	}
}
