/*
 * Shows or hides the PVP event button and stacks it below the sale button. Check compares the
 * current time against a fixed event window: inside it the event icon shows, outside it the
 * default icon shows only while PVP time is left, and in tutorial mode the button is hidden. Check
 * stores the time it read, and OnTap reuses it to choose between an event notice popup and going
 * straight to the PVP list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using System;

public class PvpEventNoticeButtonScript : MonoBehaviour {
	public Image eventIcon;
	public Sprite eventIcon1;
	public Sprite eventImage1;
	public Sprite defaultEventIcon;
	public SaleNoticeButtonScript saleButton;
	
	private MainThread mainThread;
	private double now;
	
	/// <summary>
	/// Both bounds are whole seconds counted from DateTime.MinValue; Check compares them with the
	/// value from GetNowInSeconds, and the end bound is exclusive.
	/// </summary>
	public static double CURRENT_EVENT_STARTS_ON = Math.Round(new System.DateTime(2018, 6, 3).Subtract(DateTime.MinValue).TotalSeconds);
	public static double CURRENT_EVENT_ENDS_ON = Math.Round(new System.DateTime(2018, 7, 1).Subtract(DateTime.MinValue).TotalSeconds);
	
	private void Awake() {
		mainThread = MainThread.GetInstance();
	}
	
	public void Check() {
		now = MathLibrary.GetNowInSeconds();
		eventIcon.sprite = eventIcon1;
		if(MainThread.GetInstance().IsTutorialMode()) {
			gameObject.SetActive(false);
			return;
		}
		else if(now >= CURRENT_EVENT_STARTS_ON && now < CURRENT_EVENT_ENDS_ON) {
			eventIcon.sprite = eventIcon1;
			gameObject.SetActive(true);
		}
		else if(mainThread.GetPvpTimeLeft() > 0d) {
			eventIcon.sprite = defaultEventIcon;
			gameObject.SetActive(true);
		}
		else {
			gameObject.SetActive(false);
			return;
		}
		// When the sale button is showing, this one sits 85 units below it; otherwise it takes the
		// fixed slot at y -165.
		if(saleButton.gameObject.activeSelf) {
			gameObject.transform.localPosition = new Vector2(-270f, saleButton.transform.localPosition.y - 85f);
		}
		else {
			gameObject.transform.localPosition = new Vector2(-270f, -165f);
		}
	}
	
	public void OnTap() {
		// Reads now as stored by the last Check rather than the clock, so Check must have run
		// before a tap.
		if(now >= CURRENT_EVENT_STARTS_ON && now < CURRENT_EVENT_ENDS_ON) {
			AssetManager.PlayClickSFX();
			AssetManager assetManager = AssetManager.GetInstance();
			BasicPopupScript msgPopup = MainThread.MakeNotificationPopup(NotificationData.TYPE_DEFAULT, "LIMITED EVENT NOTICE!", assetManager.iconTrophy, eventImage1, "CARNY CRIMINALS PVP EVENT",
				"Join PVP Tournaments for a chance to win <color=#FF00FF>CARNY CAL</color> & <color=#FFFF00>POPCORN PIP</color>.\nAvailable only on JUNE 2018!");
			msgPopup.transform.SetParent(mainThread.popupContainer.gameObject.transform);
			msgPopup.popupPortrait.SetNativeSize();
			msgPopup.gameObject.SetActive(true);
			msgPopup.dontShowButton.gameObject.SetActive(true);
			msgPopup.dontShowButtonText.text = "Back";
			msgPopup.Show(mainThread.GetCurrentRoom().GoToPvpList, null);
		}
		else {
			mainThread.GetCurrentRoom().GoToPvpList();
		}
	}
}
