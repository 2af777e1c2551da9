/*
 * Supplies localised title, body and button text and a fixed store link for the forced-upgrade
 * dialog. Base error handling waits until localisation has loaded, so the dialog can show
 * translated strings.
 */
using System.Collections;
using OddballServices.Localization;
using MelriLor.FenbeLio.AppIntegration;
using MelriLor.FenbeLio;
using UnityEngine;

public class TIRForcedUpgradeHandler : ForceUpgradeHandler 
{
	public const string ForceUpgradeLink = "http://links.example/play/DC";
	
	/// <summary>
	/// Static flag shared by all instances; each constructor call resets it to false, and the
	/// handler unsubscribes itself after the first load event.
	/// </summary>
	public static bool LocalizationReady { get; private set; }
	public static void OnLocalizationLoaded() {
		LocalizationReady = true;
		LocalizationManager.Instance.onLocalizationLoaded -= OnLocalizationLoaded;
	}
	
	public TIRForcedUpgradeHandler() {
		LocalizationReady = false;
	}

	void Awake() {
		LocalizationManager.Instance.onLocalizationLoaded += OnLocalizationLoaded;
	}

	public override void HandleUpgradeError(Request request)
	{
		StartCoroutine(HandleErrorRoutine(request));
	}

	private IEnumerator HandleErrorRoutine(Request request)
	{
		// If the localisation event never fires, the base error handling is never reached.
		yield return new WaitUntil(()=> LocalizationReady);
		
		base.HandleUpgradeError(request);
	}

	public override string Title
	{
		get
		{
			return LocalizationManager.Instance.GetLocalizedText("Dialog_Force_Update_Title", "Upgrade Required");
		}
	}

	public override string Body
	{
		get
		{
			return LocalizationManager.Instance.GetLocalizedText("Dialog_Force_Update_Body", "You must upgrade this app to a new version.");
		}
	}

	public override string Button
	{
		get
		{
			return LocalizationManager.Instance.GetLocalizedText("Dialog_Force_Update_Button", "Proceed");
		}
	}

	public override string URL
	{
		get
		{
			return ForceUpgradeLink;
		}
	}
}
