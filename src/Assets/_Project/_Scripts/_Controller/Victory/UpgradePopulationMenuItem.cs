/*
 * Menu row that raises the current camp's population limit in exchange for food. Refresh compares
 * the room's upgrade cost with stored food to set the button sprite and the badge that HasNotice
 * reports. PurchaseUpgrade repeats that check, then deducts food, raises the limit, saves and
 * refreshes the room. Pooling uses the same pool, actives and HideUI scheme as the other menu
 * items.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UpgradePopulationMenuItem : MonoBehaviour {
	public const int POOL_SIZE = 1;
	public static ArrayList pool;
	public static ArrayList actives;

	public Text costText;
	public Text descText;
	public Image upgradeButton;
	public Sprite upgradeButtonOn;
	public Sprite upgradeButtonOff;
	public GameObject noticeBadge;

	private MainThread mainThread;

	private void OnCreate () {
		DontDestroyOnLoad (gameObject);
		Init ();
	}

	private void Init() {
		mainThread = MainThread.GetInstance ();
	}

	public void Refresh() {
		int currentRoomID = mainThread.GetCurrentRoomID ();
		RoomData roomData = mainThread.GetRoomData (currentRoomID);
		double cost = roomData.GetUpgradePopulationCost ();

		// Food exactly equal to the cost counts as affordable.
		bool enoughResources = mainThread.GetFood () >= cost;
		upgradeButton.sprite = enoughResources ? upgradeButtonOn : upgradeButtonOff;

		noticeBadge.SetActive (enoughResources);

		costText.text = MainThread.formatShortCurrency (cost);
		// Shows the current limit plus one, which is the limit after a single upgrade.
		descText.text = "Raise your camp's POPULATION LIMIT to " + (mainThread.GetMaxPopulation (currentRoomID) + 1) + " to make room for more survivors.";
	}

	public bool HasNotice () {
		return noticeBadge.activeSelf;
	}

	public void PurchaseUpgrade() {
		int currentRoomID = mainThread.GetCurrentRoomID ();
		RoomData roomData = mainThread.GetRoomData (currentRoomID);
		double cost = roomData.GetUpgradePopulationCost ();

		// Rechecked at click time because food may have changed since the last Refresh.
		if(mainThread.GetFood () >= cost) {
			AssetManager.PlayAchievementSFX();

			// Food is deducted before the upgrade, and SaveData persists both changes together.
			mainThread.AddFood (-cost);
			mainThread.UpgradePopulation (currentRoomID);
			mainThread.SaveData ();

			// Refreshing the room updates this row with the next, higher cost.
			if(mainThread.GetCurrentRoom() != null)
				mainThread.GetCurrentRoom().Refresh();
		} else {
			AssetManager.PlayClickAltSFX();
		}
	}

	public static UpgradePopulationMenuItem GetInstance() {
		// An empty pool grows by one instead of failing.
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}

		UpgradePopulationMenuItem result = (UpgradePopulationMenuItem)pool[0];
		pool.Remove(result);
		actives.Add(result);
		return result;
	}

	public static UpgradePopulationMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject instance = GameObject.Instantiate(assetManager.upgradePopulationMenuItemPrefab.gameObject);
		UpgradePopulationMenuItem item = instance.GetComponent<UpgradePopulationMenuItem>();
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

		if(pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i++) {
				pool.Add(MakeInstance());
			}
		}
	}

	public void HideUI() {
		gameObject.SetActive(false);
		gameObject.transform.SetParent (AssetManager.GetInstance().gameObject.transform);
		if(actives.Contains(this))
			actives.Remove(this);

		if(!pool.Contains(this))
			pool.Add(this);
	}

	public static void Cleanup() {
		if(actives == null)
			return;
		while(actives.Count > 0) {
			UpgradePopulationMenuItem item = ((UpgradePopulationMenuItem)actives[0]);
			// Removing before HideUI keeps the loop finite; destroyed items are skipped.
			actives.RemoveAt (0);

			if(item == null || item.gameObject == null)
				continue;

			item.HideUI();
		}
	}
}
