/*
 * Shows the quest-complete popup, titled with the quest name. It fills a scroll list with one
 * pooled loot row per reward, in ascending key order.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class QuestSuccessPopupScript : BasicPopupScript {

	public ScrollRect scrollRect;
	public GameObject scrollCanvas;

	public const int START_Y = -60;
	public const int PADDING_Y = 200;
	public const int INTERVAL_Y = -110;

	private List<QuestLootMenuItem> lootItems = new List<QuestLootMenuItem>();

	public void Show(int questID, SortedDictionary<int, double> rewards) {
		MainThread mainThread = MainThread.GetInstance ();
		QuestData data = mainThread.GetQuestDB ().GetQuestData (questID);

		popupTitle.text = "COMPLETED " + data.name.ToUpper () + "!";

		lootItems.Clear ();
		// Rows from an earlier showing go back to the pool before new ones are taken.
		QuestLootMenuItem.Cleanup ();
		// The height leaves room for at least three rows: 2 rewards give -60 + (110 × 3 + 200) =
		// 470.
		float constHeight = START_Y + ((float) Math.Abs(INTERVAL_Y * Math.Max(3, rewards.Count)) + PADDING_Y);
		scrollCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(390, constHeight);
		int i = 0;
		foreach (KeyValuePair<int,double> loot in rewards)
		{
			int lootID = loot.Key;
			double lootQty = loot.Value;

			QuestLootMenuItem script = QuestLootMenuItem.GetInstance ();
			script.SetLootID (lootID, lootQty);
			script.transform.SetParent (scrollCanvas.transform);
			script.transform.localScale = Vector3.one;
			// Rows start 60 units below half the canvas height and step down 110 each. With height
			// 470, row 0 sits at 175 and row 1 at 65.
			script.transform.localPosition = new Vector2 (0, START_Y + (i * INTERVAL_Y) + (scrollCanvas.GetComponent<RectTransform> ().rect.height / 2));
			script.gameObject.SetActive (true);

			lootItems.Add (script);
			++i;
		}

		Show ();
		// Scrolls back to the top 0.1 s later; a normalized y of 1 is the top of a ScrollRect.
		Invoke ("ResetScroll", 0.1f);
	}

	private void ResetScroll() {
		scrollRect.normalizedPosition = new Vector2 (0, 1);
	}

	/// <summary>
	/// Only deactivates the popup; its loot rows stay active until the next Show calls Cleanup.
	/// </summary>
	public override void HideUI() {
		gameObject.SetActive (false);
	}
}
