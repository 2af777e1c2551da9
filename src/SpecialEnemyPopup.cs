/*
 * Shows the popup a guest enemy opens when it dies, filled with its text, image and link, and
 * reports analytics both when the popup is shown and when the link is followed. LaunchPopup has to
 * run first, because it sets the URL and event name that OnConfirmClicked uses.
 */
using OddballServices.Localization;
using MelriLor.Core;
using UnityEngine;
using UnityEngine.UI;

public class SpecialEnemyPopup : SingletonInstance<SpecialEnemyPopup> {	

	private string AnalyticsEventName {get;set;}
	private string URL {get; set;}
	
	public Popup Popup;
	public Text Text;
	public Image Image;

	public void OnCancelClicked(){
		this.Popup.ClosePopup();
	}
	
	public void OnConfirmClicked(){

		UnityEngine.Application.OpenURL(this.URL);

		this.Popup.ClosePopup();

		ClickerAnalytics.Instance.ReportCTAEvent(false, AnalyticsEventName, "Brand", "Guest Monster Popup");
	}

	public void LaunchPopup(string text, Sprite sprite, string url, string analyticsEventName){

		Text.SetText(text);
		Image.sprite = sprite;
		this.URL = url;

		// Adds a prefix, so an event name "X" is reported as "GuestMonster_X".
		this.AnalyticsEventName = string.Format("GuestMonster_{0}", analyticsEventName);

		this.Popup.OpenPopup();

		ClickerAnalytics.Instance.ReportCTAEvent(true, AnalyticsEventName, "Brand", "Guest Monster Popup");
	}
}
