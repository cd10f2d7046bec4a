/*
 * Menu row that shows the total radio calls and opens the summon popup. It pools like the popup
 * does: InitPool creates the lists and one instance, GetInstance moves an instance to actives,
 * HideUI returns it, and Cleanup drains actives. HasNotice reports the badge state left by the
 * last Refresh.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class SummonSurvivorMenuItem : MonoBehaviour {
	public const int POOL_SIZE = 1;
	public static ArrayList pool;
	public static ArrayList actives;

	public Text radioCountText;
	public Image summonButton;
	public Sprite summonButtonOn;
	public Sprite summonButtonOff;
	public GameObject noticeBadge;

	private MainThread mainThread;

	private void OnCreate () {
		DontDestroyOnLoad (gameObject);
		Init ();
	}

	private void Init() {
		mainThread = MainThread.GetInstance ();
	}

	public static double GetRadioCallCount() {
		MainThread mainThread = MainThread.GetInstance ();
		double total = 0;
		// Adds up every item id from the basic to the super radio call, so those ids must be
		// consecutive.
		for(int itemID = ItemDB.ITEM_ID_BASIC_RADIO_CALL; itemID <= ItemDB.ITEM_ID_SUPER_RADIO_CALL; itemID++) {
			total += mainThread.GetItemQty (itemID);
		}
		return total;
	}

	public void Refresh() {
		double radios = GetRadioCallCount ();
		// Any radio at all lights both the button and the badge.
		summonButton.sprite = radios > 0 ? summonButtonOn : summonButtonOff;
		noticeBadge.SetActive (radios > 0);
		radioCountText.text = "x" + radios;
	}

	public bool HasNotice () {
		return noticeBadge.activeSelf;
	}

	public void OnSummon() {
		int currentRoomID = mainThread.GetCurrentRoomID ();
		// Opens the popup only when the camp has room; the popup repeats this check and the item
		// check before spending a radio.
		if(mainThread.GetPopulation (currentRoomID) < mainThread.GetMaxPopulation (currentRoomID)) {
			AssetManager.PlayClickSFX();
			mainThread.GetCurrentRoom().ShowSummonPopup();
		} else {
			AssetManager.PlayClickAltSFX();
		}
	}

	public static SummonSurvivorMenuItem GetInstance() {
		// An empty pool grows by one, so a caller always gets an instance.
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}

		SummonSurvivorMenuItem result = (SummonSurvivorMenuItem)pool[0];
		pool.Remove(result);
		actives.Add(result);
		return result;
	}

	public static SummonSurvivorMenuItem MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject instance = GameObject.Instantiate(assetManager.summonSurvivorMenuItemPrefab.gameObject);
		SummonSurvivorMenuItem item = instance.GetComponent<SummonSurvivorMenuItem>();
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
		// The Contains checks keep repeated HideUI calls from duplicating pool entries.
		if(actives.Contains(this))
			actives.Remove(this);

		if(!pool.Contains(this))
			pool.Add(this);
	}

	public static void Cleanup() {
		if(actives == null)
			return;
		while(actives.Count > 0) {
			SummonSurvivorMenuItem item = ((SummonSurvivorMenuItem)actives[0]);
			// Removing before HideUI keeps the loop finite; destroyed items are skipped.
			actives.RemoveAt (0);

			if(item == null || item.gameObject == null)
				continue;

			item.HideUI();
		}
	}
}
