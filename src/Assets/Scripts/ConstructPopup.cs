/*
 * Shows a pooled popup that lists each building ID in BuildingDB.constructList as a
 * ConstructMenuItem, and starts a replacement construction on one tile. InitPool must run before
 * GetInstance, which moves an instance from the static pool to actives; HideUI moves it back. A
 * caller binds a tile with SetData and then calls Show, which scales the popup in through the
 * TweenHandler that FixedUpdate advances. OnClose scales it out and hands it to HideUI when that
 * tween ends. PurchaseUpgrade only pays and starts the tile's timer;
 * UpgradeBuildingMenuItem.PurchaseUpgrade swaps the building in once the timer has passed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class ConstructPopup : MonoBehaviour {

	public const int POOL_SIZE = 1; // the size of the initial pool
	/// <summary>
	/// Item i sits at local y = START_Y - INTERVAL_Y * i, so the first three rows land at -70, -220
	/// and -370.
	/// </summary>
	public const int START_Y = -70;
	public const int INTERVAL_Y = 150;
	public const int SCROLL_PADDING = 160;

	// static variables

	public static ArrayList	pool;		// your initial pool of objs
	public static ArrayList	actives;	// all active objs

	// outlets
	public GameObject panelCanvas;
	public ScrollRect scrollRect;

	// member variables
	private Tile tile;
	private MainThread mainThread;
	private List<ConstructMenuItem> constructMenuItems;
	private TweenHandler tweenHandler;
	private UpgradeBuildingMenuPanel buildingsMenuPanel;

	public ConstructPopup() {
	}

	/**
	 * Called to create the object (but not for instances created from a pool)
	 * */
	void OnCreate() {
		DontDestroyOnLoad (gameObject);

		// temporary init
		Init();
	}

	// External Methods
	public void SetData(UpgradeBuildingMenuPanel buildingsMenuPanel, Tile tile) {

		if (mainThread == null) {
			mainThread = MainThread.GetInstance ();
		}

		this.tile = tile;
		this.buildingsMenuPanel = buildingsMenuPanel;

		// cleanup
		if (constructMenuItems == null) {
			constructMenuItems = new List<ConstructMenuItem>();
		} 
		else {
			// Rows from an earlier SetData are hidden and dropped, so reopening the popup does not
			// stack a second set of rows.
			for (int i=0; i < constructMenuItems.Count; i++) {
				constructMenuItems[i].HideUI();
			}
			constructMenuItems.Clear ();
		}

		// load construction list
		int[] list = BuildingDB.constructList;

		// create list
		for (int i = 0; i < list.Length; i++) {
			ConstructMenuItem uisi = ConstructMenuItem.GetInstance();
			uisi.SetBuildingID(list[i]);
			uisi.constructPopup = this;
			uisi.transform.SetParent(panelCanvas.transform);
			// Set after reparenting so that the new parent's scale does not shrink or grow the
			// row.
			uisi.transform.localScale = Vector3.one;
			uisi.transform.localPosition = new Vector3(0.0f, START_Y - INTERVAL_Y * i, 0.0f);
			uisi.gameObject.SetActive(true);
			constructMenuItems.Add(uisi);
		}

		// The content is 500 wide and tall enough for every row plus padding: three items give 150
		// * 3 + 160 = 610.
		panelCanvas.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(500, Mathf.Abs(INTERVAL_Y * constructMenuItems.Count) + SCROLL_PADDING);

		// refresh
		Refresh();
	}

	private void Reset() {
		if (tweenHandler != null) {
			tweenHandler.Stop();
		}
	}

	public void Refresh() {
		for (int i=0; i < constructMenuItems.Count; i++) {
			constructMenuItems[i].Refresh();
		}
	}

	public void PurchaseUpgrade(int buildingID) {

		int roomID = mainThread.GetCurrentRoomID();
		BuildingData buildingData = BuildingDB.GetInstance().GetBuildingData (buildingID);
		double cost = buildingData.GetCost (1, roomID, 1);
		double currentMaterials = mainThread.GetMaterials();
		bool bSufficientFunds = currentMaterials >= cost;

		// don't have sufficient soft resets
		if (mainThread.GetTotalSoftResets () < buildingData.softResetsReq) {
			bSufficientFunds = false;
		}

		if (bSufficientFunds) {
			
			// start construction
			tile.SetBuildingEndTime (MathLibrary.GetNowInSeconds() + buildingData.GetBuildTime(1, roomID, true));
			tile.SetBuildingIDReplace (buildingID);

			// deduct materials
			mainThread.AddMaterials (-cost);

			// refresh UI
			mainThread.GetCurrentRoom().Refresh ();
			buildingsMenuPanel.Init ();

			// play sfx
			AssetManager.PlayBuySFX();

			// hide this popup
			OnClose();
		} 
		else {
			AssetManager.PlayClickAltSFX();
		}
	}

	// Internal methods
	protected void Init() {
		if (mainThread == null) {
			mainThread = MainThread.GetInstance ();
		}

		// remaining init
		if (tweenHandler == null) {
			tweenHandler = new TweenHandler (this.gameObject);
		}

	}

	/// <summary>
	/// Drives both tweens; without this, Show and OnClose would never animate, and HideUI would
	/// never be reached.
	/// </summary>
	private void FixedUpdate() {
		if (tweenHandler != null) {
			tweenHandler.FixedUpdate ();
		}
	}

	public void Show() {
		Init();

		// Zeroed offsets make the popup's edges match its anchors, so it fills the area they span.
		RectTransform rt = this.gameObject.GetComponent<RectTransform> ();
		rt.offsetMax = new Vector2 (0.0f, 0.0f);
		rt.offsetMin = new Vector2 (0.0f, 0.0f);

		tweenHandler.transition = 4;
		tweenHandler.SetScale (0.0f, 0.0f, 0.0f);
		tweenHandler.SetTargetScale (1.0f, 1.0f, 1.0f, 0.25f);
		
		this.gameObject.SetActive (true);

		// Runs 0.1 seconds after activation so that the list opens scrolled to its top (normalized
		// y = 1).
		Invoke ("ResetScroll", 0.1f);
	}

	private void ResetScroll() {
		scrollRect.normalizedPosition = new Vector2 (0.0f, 1.0f);
	}

	/// <summary>
	/// HideUI runs only as the tween's completion callback, so the popup stays active and in
	/// actives until the 0.25-second shrink ends.
	/// </summary>
	public void OnClose() {
		AssetManager.PlayClickSFX();
		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale (0.0f, 0.0f, 0.0f, 0.25f);
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	public static ConstructPopup GetInstance() {
		// Precondition: InitPool has run, otherwise pool is null. An empty pool grows by one fresh
		// instance.
		if (pool.Count < 1) { 
			pool.Add (MakeInstance ());
		}
		
		ConstructPopup instance = (ConstructPopup)pool[0];
		pool.Remove(instance);
		actives.Add (instance);
		
		return instance;
	}

	public static ConstructPopup MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject go = Instantiate(assetManager.constructPopupPrefab.gameObject);
		ConstructPopup instance = go.GetComponent<ConstructPopup>();
		instance.OnCreate();
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(assetManager.transform);
		
		return instance;
	}


	public static void InitPool () {
		// create the pool if it doesn't exist
		if (pool == null) {
			pool = new ArrayList ();
			actives = new ArrayList ();
		}

		// populate pool if empty
		if (pool.Count < POOL_SIZE) {
			for (int i=0; i < POOL_SIZE; i++) { 
				pool.Add (MakeInstance ());
			}
		}
	}

	public void HideUI() {
		gameObject.SetActive (false);

		// move it to a home location
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		// These Contains checks make repeated calls harmless: the instance ends up in pool once
		// and in actives not at all.
		if (actives.Contains (this)) {
			actives.Remove (this);
		}

		if (!pool.Contains (this)) {
			pool.Add (this);
		}
	}

	public static void Cleanup () {
		if (actives == null) {
			return;
		}
		// Each entry is removed before HideUI runs, so the loop ends; destroyed objects compare
		// equal to null in Unity and are skipped.
		while (actives.Count > 0) {
			ConstructPopup instance = (ConstructPopup)actives[0];
			actives.RemoveAt(0);
			
			if (instance == null || instance.gameObject == null) {
				continue;
			}
			
			instance.Reset ();
			instance.HideUI ();
		}
	}

	public static void DestroyPool() {
		if (pool == null) {
			return;
		}
		// Only pooled instances are destroyed, so active ones must first be returned by Cleanup or
		// HideUI.
		while (pool.Count > 0) {
			ConstructPopup instance = (ConstructPopup)pool[0];
			pool.RemoveAt(0);
			Destroy (instance.gameObject);
		}
	}
}
