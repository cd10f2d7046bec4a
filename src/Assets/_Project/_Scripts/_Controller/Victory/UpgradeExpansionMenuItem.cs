/*
 * Menu entry for buying the next expansion of the current room. Refresh checks that the player's
 * materials cover the room's expansion cost and that no building is unfinished. It then sets the
 * button sprite, notice badge, cost text and description to match. PurchaseUpgrade repeats the
 * same check before deducting the materials, upgrading and saving. Pooling works through InitPool,
 * GetInstance, HideUI, Cleanup and DestroyPool, with InitPool required before GetInstance.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UpgradeExpansionMenuItem : MonoBehaviour {
	public const int POOL_SIZE = 1;
	public static ArrayList pool;
	public static ArrayList actives;

	public Text costText;
	public Text descText;
	public Image upgradeButton;
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public GameObject noticeBadge;

	private int cost;

	private MainThread mainThread;

	/// <summary>
	/// Only MakeInstance calls this. It sets mainThread, which Refresh and PurchaseUpgrade both
	/// depend on.
	/// </summary>
	private void OnCreate () {
		DontDestroyOnLoad (gameObject);
		Init ();
	}

	private void Init() {
		mainThread = MainThread.GetInstance ();
	}

	private void Reset() {

	}

	public void Refresh() {
		int currentRoomID = mainThread.GetCurrentRoomID ();
		RoomData roomData = mainThread.GetRoomData (currentRoomID);
		double cost = roomData.GetUpgradeExpansionCost ();
		double currentMaterials = mainThread.GetMaterials ();

		// An unfinished building blocks the purchase even when the materials cover the cost.
		bool enoughResources = currentMaterials >= cost && !roomData.HasUnfinishedBuilding();
		upgradeButton.sprite = enoughResources ? upgradeButtonOn : upgradeButtonOff;

		noticeBadge.SetActive (enoughResources);

		// While any building is unfinished, the cost shows N/A and the description explains why
		// expansion is blocked.
		if(roomData.HasUnfinishedBuilding()) {
			costText.text = "N/A";
			descText.text = "You have <color=#FF0000>RUINED BUILDINGS</color> that need to be replaced. <color=#00FF00>REPLACE</color> those buildings first in order to expand your borders.";
		} else {
			costText.text = MainThread.formatShortCurrency (cost);
			descText.text = "Increase the size of your camp. Larger camps include more buildings, and can expand into a new camp.";
		}	
	}

	/// <summary>
	/// Reads the badge set by the last Refresh, so the result is only as current as that call.
	/// </summary>
	public bool HasNotice () {
		return noticeBadge.activeSelf;
	}

	public void PurchaseUpgrade() {
		int currentRoomID = mainThread.GetCurrentRoomID ();
		RoomData roomData = mainThread.GetRoomData (currentRoomID);
		double cost = roomData.GetUpgradeExpansionCost ();
		double currentMaterials = mainThread.GetMaterials ();
		// Checks again at click time, so the purchase does not depend on when Refresh last ran.
		bool enoughResources = currentMaterials >= cost && !roomData.HasUnfinishedBuilding();
		
		if(enoughResources) {
			AssetManager.PlayAchievementSFX();
			
			// Materials are deducted before the upgrade and the save, so the saved state includes
			// both; the current room is refreshed afterwards.
			mainThread.AddMaterials (-cost);
			mainThread.UpgradeExpansion (currentRoomID);
			mainThread.SaveData ();
			
			if(mainThread.GetCurrentRoom() != null)
				mainThread.GetCurrentRoom().Refresh();
		} else {
			AssetManager.PlayClickAltSFX();
		}
	}

	/// <summary>
	/// Needs InitPool to have run. It takes the first pooled item, creating one if the pool is
	/// empty, and moves it to actives.
	/// </summary>
	public static UpgradeExpansionMenuItem GetInstance() {
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		UpgradeExpansionMenuItem result = (UpgradeExpansionMenuItem)pool[0];
		pool.Remove(result);
		actives.Add(result);
		return result;
	}
	
	public static UpgradeExpansionMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject instance = GameObject.Instantiate(assetManager.upgradeExpansionMenuItemPrefab.gameObject);
		UpgradeExpansionMenuItem item = instance.GetComponent<UpgradeExpansionMenuItem>();
		item.OnCreate ();
		item.gameObject.SetActive(false);
		item.gameObject.transform.SetParent (assetManager.transform);
		
		return item;
	}	
	
	public static void InitPool() {
		if(pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		// Adds a whole POOL_SIZE batch whenever the pool is below that size.
		if(pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	public void HideUI() {
		gameObject.SetActive(false);
		gameObject.transform.SetParent (AssetManager.GetInstance().gameObject.transform);
		// The Contains checks make repeated HideUI calls harmless.
		if(actives.Contains(this))
			actives.Remove(this);
		
		if(!pool.Contains(this))
			pool.Add(this);
	}
	
	public static void Cleanup() {
		if(actives == null)
			return;
		while(actives.Count > 0) {
			UpgradeExpansionMenuItem item = ((UpgradeExpansionMenuItem)actives[0]);
			// Each entry is removed before it is reset and hidden, so the loop always shrinks
			// actives; destroyed items are skipped.
			actives.RemoveAt (0);
			
			if(item == null || item.gameObject == null)
				continue;
			
			item.Reset();
			item.HideUI();
		}	
	}
	
	/// <summary>
	/// Destroys only pooled items; active ones need Cleanup first.
	/// </summary>
	public static void DestroyPool() {
		
		if(pool == null) 
			return;
		
		while(pool.Count > 0) {
			UpgradeExpansionMenuItem item = ((UpgradeExpansionMenuItem)pool[0]);
			pool.RemoveAt (0);
			Destroy(item.gameObject);
		}
	}
}
