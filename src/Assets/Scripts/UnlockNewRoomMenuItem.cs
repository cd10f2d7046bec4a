/*
 * Shows a pooled menu row that offers to unlock the room after the current one, whose ID is the
 * current room's ID plus one. Refresh sets the cost text, button sprite and notice badge from the
 * player's materials, or hides the row once that room is unlocked. HasNotice reads back the badge.
 * PurchaseUpgrade repeats the checks, then pays, unlocks, saves and moves the player to the new
 * room. GetInstance takes a row from the static pool into actives and HideUI returns it.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UnlockNewRoomMenuItem : MonoBehaviour {

	public const int POOL_SIZE = 1; // the size of the initial pool

	// static variables
	public static ArrayList	pool;		// your initial pool of objs
	public static ArrayList	actives;	// all active objs

	// outlets
	public Text description;
	public Text costText;
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public Image upgradeButton;
	public GameObject container;
	public GameObject noticeBadge;

	// member vars
	private int cost;
	private MainThread mainThread;

	public UnlockNewRoomMenuItem() {
	}

	/**
	 * Called when instance is initially spawned
	 * */
	void OnCreate() {
		DontDestroyOnLoad (gameObject);
	}

	/// <summary>
	/// Start runs only once the object is active, and pooled rows are created inactive, so Refresh
	/// and PurchaseUpgrade call Init themselves too.
	/// </summary>
	void Start() {
		Init ();
	}

	/// <summary>
	/// Caches MainThread on the first call only; later calls return at once.
	/// </summary>
	private void Init() {
		if (mainThread != null) {
			return;
		} 

		mainThread = MainThread.GetInstance();
	}

	public void Refresh() {
		Init();
	
		// disable if last room already unlocked (there's no more rooms)
		RoomData crd = mainThread.GetRoomData (mainThread.GetCurrentRoomID ());
		// Example: from room 2 the row offers room 3.
		int nextRoomID = crd.roomID + 1;

		// When the next room is already unlocked there is nothing to sell, so the row and its
		// badge are hidden and no cost is computed.
		if (mainThread.IsRoomUnlocked (nextRoomID)) {
			gameObject.SetActive(false);
			noticeBadge.SetActive(false);
			return;
		}

		double cost = RoomData.GetRoomCost(nextRoomID);
		double currentMaterials = mainThread.GetMaterials();
		bool bSufficientFunds = currentMaterials >= cost;

		costText.text = MainThread.formatShortCurrency(cost);
		upgradeButton.sprite = (bSufficientFunds) ? upgradeButtonOn : upgradeButtonOff;
		container.SetActive (true);
		// The badge is lit only when the room is affordable, and that is what HasNotice reports.
		noticeBadge.SetActive (bSufficientFunds);
		gameObject.SetActive (true);
	}

	public bool HasNotice() {
		// Reflects the last Refresh, not the current materials.
		return noticeBadge.activeSelf;
	}

	public void PurchaseUpgrade() {
		Init();

		RoomData crd = mainThread.GetRoomData (mainThread.GetCurrentRoomID ());
		int nextRoomID = crd.roomID + 1;
		double cost = RoomData.GetRoomCost(nextRoomID);
		double currentMaterials = mainThread.GetMaterials();
		
		// Checked again because materials may have changed since Refresh, and a repeated tap must
		// not pay for a room that is already unlocked.
		if (cost > currentMaterials || mainThread.IsRoomUnlocked(nextRoomID)) {
			return;
		}

		AssetManager assetManager = AssetManager.GetInstance ();

		// deduct cost of upgrade
		mainThread.AddMaterials(-cost);

		// unlock this room
		mainThread.UnlockRoom (nextRoomID);

		// save the current room data
		mainThread.SaveCurrentRoomData();

		// go to new room
		mainThread.GoToRoom (nextRoomID, new NotificationData(NotificationData.TYPE_REWARD, "NEW CAMP UNLOCKED!!", assetManager.iconMaterial, assetManager.newRoomPhoto, "YOU FOUND A NEW CAMP!", "Always remember, faraway camps cost a lot more to upgrade, but generate more resources."));
	}

	public static UnlockNewRoomMenuItem GetInstance() {
		// Precondition: InitPool has run, otherwise pool is null. An empty pool grows by one fresh
		// instance.
		if (pool.Count < 1) { 
			pool.Add (MakeInstance ());
		}
		
		UnlockNewRoomMenuItem instance = (UnlockNewRoomMenuItem)pool[0];
		pool.Remove(instance);
		actives.Add (instance);
		
		return instance;
	}
	
	public static UnlockNewRoomMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject go = Instantiate(assetManager.unlockNewRoomMenuItemPrefab.gameObject);
		UnlockNewRoomMenuItem instance = go.GetComponent<UnlockNewRoomMenuItem>();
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
			// Adds a whole POOL_SIZE batch whenever the pool holds fewer than POOL_SIZE rows.
			for (int i=0; i < POOL_SIZE; i++) { 
				pool.Add (MakeInstance ());
			}
		}
	}
	
	public void HideUI() {
		gameObject.SetActive (false);
		
		// move it to a home location
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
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
		while (actives.Count > 0) {
			UnlockNewRoomMenuItem instance = (UnlockNewRoomMenuItem)actives[0];
			actives.RemoveAt(0);
			
			if (instance == null || instance.gameObject == null) {
				continue;
			}
			
			// HideUI alone returns the row to the pool; this class has no tween or Reset to stop.
			instance.HideUI ();
		}
	}
	
	public static void DestroyPool() {
		if (pool == null) {
			return;
		}
		while (pool.Count > 0) {
			UnlockNewRoomMenuItem instance = (UnlockNewRoomMenuItem)pool[0];
			pool.RemoveAt(0);
			Destroy (instance.gameObject);
		}
	}
}
