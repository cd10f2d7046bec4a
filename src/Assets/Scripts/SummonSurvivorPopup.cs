/*
 * Popup that spends one radio call to recruit a survivor into the current camp. Instances are
 * pooled in the static pool and actives lists. InitPool must run before GetInstance, which moves
 * an instance from pool to actives. Show refreshes the counts and scales the popup in. OnClose
 * scales it out, and its tween callback HideUI returns it to the pool. Cleanup hides every
 * instance still active; instances survive scene loads through DontDestroyOnLoad.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class SummonSurvivorPopup : MonoBehaviour {

	public const int POOL_SIZE = 1;

	public static ArrayList pool;
	public static ArrayList actives;

	// outlets
	public Text basicRadioText;
	public Text blueRadioText;
	public Text goldenRadioText;
	public Text superRadioText;
	public Text populationText;

	private MainThread mainThread;
	private TweenHandler tweenHandler;

	/// <summary>
	/// MakeInstance calls this directly, so the object has its references before it is first shown.
	/// </summary>
	void OnCreate() {
		DontDestroyOnLoad (gameObject);
		Init();
	}

	/// <summary>
	/// The null checks let Show call this repeatedly without replacing a tween handler that may be
	/// mid-animation.
	/// </summary>
	protected void Init() {
		if (mainThread == null) {
			mainThread = MainThread.GetInstance ();
		}
		if (tweenHandler == null) {
			tweenHandler = new TweenHandler (this.gameObject);
		}
	}

	/// <summary>
	/// Tweens advance on the physics step, so the scale animation moves only while FixedUpdate
	/// runs.
	/// </summary>
	private void FixedUpdate() {
		if (tweenHandler != null) {
			tweenHandler.FixedUpdate ();
		}
	}

	public void Refresh() {
		int roomID = mainThread.GetCurrentRoomID();
		basicRadioText.text = "x" + mainThread.GetItemQty (ItemDB.ITEM_ID_BASIC_RADIO_CALL);
		blueRadioText.text = "x" + mainThread.GetItemQty (ItemDB.ITEM_ID_BLUE_RADIO_CALL);
		goldenRadioText.text = "x" + mainThread.GetItemQty (ItemDB.ITEM_ID_GOLDEN_RADIO_CALL);
		superRadioText.text = "x" + mainThread.GetItemQty (ItemDB.ITEM_ID_SUPER_RADIO_CALL);
		populationText.text = mainThread.GetPopulation (roomID) + "/" + mainThread.GetMaxPopulation (roomID);
	}

	// itemID: a radio call, 101 basic (COMMON or better) to 104 super (HEROIC or better)
	public void OnSummon(int itemID) {
		int roomID = mainThread.GetCurrentRoomID();

		// Capacity is checked before the item, so a full camp plays the alternate click and spends
		// nothing.
		if (mainThread.GetPopulation (roomID) >= mainThread.GetMaxPopulation (roomID)) {
			AssetManager.PlayClickAltSFX();
			return;
		}

		if (mainThread.GetItemQty (itemID) < 1) {
			mainThread.ShowError ("NO RADIO CALL", "YOU HAVE NO " + ItemDB.GetInstance ().GetItemData (itemID).name.ToUpper (), "Find more radio calls to recruit new survivors.");
			return;
		}

		// The radio is taken before the survivor is built; SaveData below persists both changes
		// together.
		mainThread.AddItem (itemID, -1);

		// Starting rarity is the radio's offset from the basic call, so the four consecutive radio
		// ids give 0 to 3. Each pass upgrades one step while Randomize(1, 10) returns 1, stopping
		// at 3. Example: a blue call starts at 1 and reaches 3 only after two hits in a row.
		int rarity = itemID - ItemDB.ITEM_ID_BASIC_RADIO_CALL;
		while (rarity < 3 && MathLibrary.Randomize (1, 10) == 1) {
			rarity++;
		}

		// The class id comes from Randomize(1, 4), and the survivor takes the camp's next survivor
		// id.
		SurvivorData survivorData = SurvivorDB.GetInstance ().MakeSurvivor (mainThread.GetNextSurvivorID (roomID), MathLibrary.Randomize (1, 4), rarity);
		mainThread.AddSurvivor (survivorData);
		mainThread.SaveData ();

		if (mainThread.IsNewSurvivorNotificationsEnabled ()) {
			NotificationData data = new NotificationData (NotificationData.TYPE_NEW_UNIT_UNLOCKED, "NEW SURVIVOR!", survivorData.GetClassIcon (), null, survivorData.GetName (), "");
			data.survivorData = survivorData;
			mainThread.AddNotification (data);
		}

		AssetManager.PlaySummonSFX();

		if (mainThread.GetCurrentRoom () != null) {
			mainThread.GetCurrentRoom ().Refresh ();
		}

		// OnClose plays the click and starts the shrink tween, so every successful summon also
		// closes the popup.
		OnClose();
	}

	public void Show() {
		Init();
		Refresh();

		RectTransform rt = this.gameObject.GetComponent<RectTransform> ();
		// Zero offsets stretch the rect to fill its anchors.
		rt.offsetMax = new Vector2 (0.0f, 0.0f);
		rt.offsetMin = new Vector2 (0.0f, 0.0f);

		tweenHandler.transition = 4;
		tweenHandler.SetScale (0.0f, 0.0f, 0.0f);
		tweenHandler.SetTargetScale (1.0f, 1.0f, 1.0f, 0.25f);

		this.gameObject.SetActive (true);
	}

	public void OnClose() {
		AssetManager.PlayClickSFX();
		tweenHandler.transition = 2;
		tweenHandler.SetTargetScale (0.0f, 0.0f, 0.0f, 0.25f);
		// HideUI runs only when the shrink finishes, so the instance stays in actives while it
		// closes.
		tweenHandler.onCompleteCallback = new TweenHandler.OnTweenHandlerComplete(HideUI);
	}

	public static SummonSurvivorPopup GetInstance() {
		// An empty pool grows by one, so a caller always gets an instance; instances are never
		// destroyed, only recycled.
		if (pool.Count < 1) {
			pool.Add (MakeInstance ());
		}

		SummonSurvivorPopup instance = (SummonSurvivorPopup)pool[0];
		pool.Remove(instance);
		actives.Add (instance);

		return instance;
	}

	public static SummonSurvivorPopup MakeInstance() {
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject go = Instantiate(assetManager.summonSurvivorPopupPrefab.gameObject);
		SummonSurvivorPopup instance = go.GetComponent<SummonSurvivorPopup>();
		instance.OnCreate();
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(assetManager.transform);

		return instance;
	}

	public static void InitPool () {
		if (pool == null) {
			pool = new ArrayList ();
			actives = new ArrayList ();
		}

		if (pool.Count < POOL_SIZE) {
			for (int i=0; i < POOL_SIZE; i++) {
				pool.Add (MakeInstance ());
			}
		}
	}

	public void HideUI() {
		gameObject.SetActive (false);
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		if (actives.Contains (this)) {
			actives.Remove (this);
		}

		// The Contains checks keep a repeated HideUI from adding the same instance to the pool
		// twice.
		if (!pool.Contains (this)) {
			pool.Add (this);
		}
	}

	public static void Cleanup () {
		if (actives == null) {
			return;
		}
		while (actives.Count > 0) {
			SummonSurvivorPopup instance = (SummonSurvivorPopup)actives[0];
			// Removing before HideUI keeps the loop finite, and Unity's overloaded null check
			// skips destroyed instances.
			actives.RemoveAt(0);

			if (instance == null || instance.gameObject == null) {
				continue;
			}

			instance.HideUI ();
		}
	}
}
