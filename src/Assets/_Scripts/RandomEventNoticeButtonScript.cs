/*
 * Shows the event button for a gather event, or failing that a quest map event, and hides it
 * otherwise; OnTap follows the same order to pick the room to open. The button stacks 85 units
 * below the PVP event button if that is showing, else below the sale button, else at y -165, so
 * those buttons' Check should run before this one for the position to be current.
 */
using UnityEngine;
using UnityEngine.UI;

public class RandomEventNoticeButtonScript : MonoBehaviour {
	public Image eventIcon;
	public Sprite gatherEventIcon;
	public Sprite questMapEventIcon;
	
	public SaleNoticeButtonScript saleButton;
	public PvpEventNoticeButtonScript pvpEventNoticeButton;
	
	private MainThread mainThread;
	
	private void Awake() {
		mainThread = MainThread.GetInstance();
	}
	
	public void Check() {
		if(mainThread.HasGatherEvent()) {
			eventIcon.sprite = gatherEventIcon;
			gameObject.SetActive(true);
		}
		else if(mainThread.HasQuestMapEvent()) {
			eventIcon.sprite = questMapEventIcon;
			gameObject.SetActive(true);
		}
		else {
			gameObject.SetActive(false);
		}
		if(pvpEventNoticeButton.gameObject.activeSelf) {
			gameObject.transform.localPosition = new Vector2(-270f, pvpEventNoticeButton.transform.localPosition.y - 85f);
		}
		else if(saleButton.gameObject.activeSelf) {
			gameObject.transform.localPosition = new Vector2(-270f, saleButton.transform.localPosition.y - 85f);
		}
		else {
			gameObject.transform.localPosition = new Vector2(-270f, -165f);
		}
	}
	
	public void OnTap() {
		if(mainThread.HasGatherEvent()) {
			mainThread.GetCurrentRoom().GoToGatherEvent();
		}
		else if(mainThread.HasQuestMapEvent()) {
			mainThread.GetCurrentRoom().GoToQuestMapEvent();
		}
	}
}
