/*
 * Runs the collection screen that lists every loot ID from the loot database as a two-column grid
 * of pooled LootMenuItem entries. Next to the grid, a detail area shows whichever item was tapped.
 * ShowUI calls Init, which builds the grid once and later only refreshes quantities and the
 * found/total counter. ShowUI then resets the scroll and animates the grid and the default
 * description in. Items call SetLootDetail back through their lootPanel field, and each such call
 * replays the description slide-in.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

public class LootPanel : MonoBehaviour
{
	public const int START_Y = -250;
	public const int POSITION_X = 155;
	public const int INTERVAL_Y = -115;
	public const int SCROLL_PADDING = 400;

	// UNITY PROPERTIES
	public Text lootName;
	public Text lootDescription;
	public Text descriptionQtyText;
	public Text descriptionLootType;
	public Image lootIcon;
	public Image classIcon;
	public Text classFilterText;
	public Image powerIcon;
	public Text powerText;
	public Text lootFoundText;
	public GameObject descriptionObj;
	public GameObject scrollCanvas;
	public ScrollRect container;
	public MoreOptionsPanel moreOptionsPanel;

	// PRIVATE PROPERTIES
	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;
	private List<LootMenuItem> lootItems = new List<LootMenuItem>();
	private AssetManager assets;
	private MainThread mainThread;

	//**************************
	// UNITY METHODS
	//**************************
	/// <summary>
	/// Fixed the update.
	/// </summary>
	public void FixedUpdate()
	{
		// Both handlers are created only in Init, which ShowUI runs before activating this object.
		scrollCanvasTweenHandler.FixedUpdate();
		descriptionObjTweenHandler.FixedUpdate();
	}

	//**************************
	// PUBLIC METHODS
	//**************************
	/// <summary>
	/// Init this instance.
	/// </summary>
	public void Init()
	{
		// AssetManager and MainThread are cached once. SetLootDetail relies on assets for its
		// power icons.
		if (assets == null) {
			assets = AssetManager.GetInstance();
			mainThread = MainThread.GetInstance();
		}

		LootMenuItem.InitPool();
		if (scrollCanvasTweenHandler == null) {
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);

			// Records the description's resting position once. Each ShowDescription call slides
			// back to this recorded spot.
			descriptionObjTweenHandler.ResetOrigPos();
		}
		
		LootDB lootDB                       = mainThread.GetLootDB();
		List<int> lootIDs                   = lootDB.GetAllLootIDs();
		int columns                         = 2;
		int found                           = 0;
		if (lootItems.Count < 1) {
			for (int i = 0; i < lootIDs.Count; i++) {
				int lootID                   = lootIDs[i];
				double qty                   = mainThread.GetLootQuantity(lootID);
				// With 2 columns, even indexes land at x = -155 and odd ones at x = +155. Index 5
				// gets y = -250 + 2 × -115 = -480.
				int posX                     = (i % columns * 2 - Mathf.Max(0, columns - 2) - 1) * POSITION_X;
				int posY                     = START_Y + (i / columns) * INTERVAL_Y;
				LootMenuItem lootItem        = LootMenuItem.GetInstance();
				lootItem.gameObject.transform.SetParent(scrollCanvas.transform);
				lootItem.lootPanel           = this;
				
				lootItem.SetLootID(lootID, qty);
				lootItem.gameObject.transform.localScale = Vector3.one;
				lootItem.gameObject.transform.localPosition = new Vector2(posX, posY);
				lootItem.gameObject.SetActive(true);
				
				lootItems.Add(lootItem);

				if (qty > 0) {
					found += 1;
				}
			}
			// The canvas height covers half the item count in rows, plus padding. For 10 items it
			// is 575 + 400 = 975. Integer division drops the half row for odd counts: 5 items give
			// 287 + 400.
			scrollCanvas.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(640, Mathf.Abs(INTERVAL_Y * lootItems.Count / 2) + SCROLL_PADDING);
		}
		else {
			// The refresh reuses existing items by index. It assumes GetAllLootIDs returns the
			// same IDs in the same order, and at least as many as there are items.
			for (int i = 0; i < lootItems.Count; i++) {
				int lootID                   = lootIDs[i];
				double qty                   = mainThread.GetLootQuantity(lootID);
				lootItems[i].SetLootID(lootID, qty);
				lootItems[i].Check();

				if (qty > 0) {
					found += 1;
				}
			}
		}

		// Shows how many loot types are held against the total listed, such as "7/20".
		lootFoundText.text = found + "/" + lootItems.Count;
	}

	/// <summary>
	/// Shows the UI.
	/// </summary>
	public void ShowUI()
	{
		Init();

		MainThread mainThread = MainThread.GetInstance();

		LootDB lootDB = mainThread.GetLootDB();
		List<int> lootIDs = lootDB.GetAllLootIDs();
		int found = 0;
		for (int i = 0; i < lootIDs.Count; i++) {
			if (mainThread.GetLootQuantity(lootIDs[i]) > 0) {
				found += 1;
			}
		}

		// A ScrollRect normalized y of 1 is the top, so each opening starts the list at its first
		// row.
		container.normalizedPosition = new Vector2(0, 1);
		// Passing -1 for both class and power hides the class and power icons for this generic
		// intro text.
		SetLootDetail(LootDB.GetTypeIcon(0, 4), -1, "TOOLS & TRINKETS FOUND", "You can find loot after successfully completing missions. They will increase your survivors' productivity!", string.Empty, string.Empty, -1, null);
		gameObject.SetActive(true);
		// After a 0.15 s delay, the grid fades in over 0.5 s while sliding from a 100-unit x
		// offset back to its recorded position.
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.5f);
		scrollCanvasTweenHandler.DisplacePos(100, 0);
		scrollCanvasTweenHandler.GoToOrigPos();

		ShowDescription();
	}

	/// <summary>
	/// Shows the description.
	/// </summary>
	void ShowDescription()
	{
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.SetToOrigPos();
		// Starts the panel 200 units off its resting position on y, then animates it back over
		// 0.25 s.
		descriptionObjTweenHandler.DisplacePos(0, 200);
		descriptionObjTweenHandler.GoToOrigPos();
	}

	/// <summary>
	/// Sets the loot detail.
	/// </summary>
	/// <param name="lootIcon">Loot icon.</param>
	/// <param name="classID">Class ID, or -1 for none.</param>
	/// <param name="name">Name.</param>
	/// <param name="description">Description.</param>
	/// <param name="qtyText">Quantity text.</param>
	/// <param name="lootTypeText">Loot type text.</param>
	/// <param name="powerType">Power type, or -1 for none.</param>
	/// <param name="strPowerText">Power text.</param>
	public void SetLootDetail(Sprite lootIcon, int classID, string name, string description, string qtyText, string lootTypeText, int powerType, string strPowerText)
	{
		this.lootIcon.sprite = lootIcon;
		if (classID == -1) {
			classIcon.gameObject.SetActive(false);
		}
		else {
			classIcon.gameObject.SetActive(true);
			classIcon.sprite = SurvivorData.GetClassIcon(classID);
			classFilterText.text = SurvivorData.GetClassName(classID).ToUpper() + "S ONLY";
			classFilterText.color = SurvivorData.GetClassColor(classID);
		}

		lootName.text = name.ToUpper();
		lootDescription.text = description;
		descriptionQtyText.text = qtyText;
		descriptionLootType.text = lootTypeText;
		powerText.text = strPowerText;
		// The power icon starts hidden each time, and only a matching power type below shows it
		// again. A value of -1 or any unmatched value leaves it off.
		powerIcon.gameObject.SetActive(false);

		switch (powerType)
		{
		case LootData.POWER_FOOD_FLAT:
		case LootData.POWER_FOOD_PERCENT:
			powerIcon.gameObject.SetActive(true);
			powerIcon.sprite = assets.iconFood;
			powerText.color = UpgradeSurvivorMenuItem.FOOD_COLOR_NORMAL;
			break;
		case LootData.POWER_MATERIALS_FLAT:
		case LootData.POWER_MATERIALS_PERCENT:
			powerIcon.gameObject.SetActive(true);
			powerIcon.sprite = assets.iconMaterial;
			powerText.color = UpgradeSurvivorMenuItem.MATERIALS_COLOR_NORMAL;
			break;
		case LootData.POWER_ATTACK_POWER_FLAT:
		case LootData.POWER_ATTACK_POWER_PERCENT:
			powerIcon.gameObject.SetActive(true);
			powerIcon.sprite = assets.iconAP;
			powerText.color = UpgradeSurvivorMenuItem.AP_COLOR_NORMAL;
			break;
		case LootData.POWER_SPY_POWER_FLAT:
		case LootData.POWER_SPY_POWER_PERCENT:
			powerIcon.gameObject.SetActive(true);
			powerIcon.sprite = assets.iconSpy;
			powerText.color = UpgradeSurvivorMenuItem.SP_COLOR_NORMAL;
			break;
		}

		ShowDescription();
	}

	/// <summary>
	/// Raises the back event.
	/// </summary>
	public void OnBack()
	{
		AssetManager.PlayClickSFX();

		HideUI();
		// Returns to the options menu that this panel was opened from.
		moreOptionsPanel.Show();
	}

	/// <summary>
	/// Hides the UI.
	/// </summary>
	public void HideUI()
	{
		// Stops the grid's running tween so that it does not resume mid-animation when the panel
		// is next shown.
		scrollCanvasTweenHandler.Stop();
		gameObject.SetActive(false);
	}
}
