/*
 * Builds the scrolling upgrades list for the current room. It places one pooled item per claimed
 * tile with a building, stacked by expansion ID, plus an expansion item and an unlock-room item in
 * the next slot down. Refresh updates every item, counts active constructions and shows the unlock
 * item or the expansion item depending on the room's expansion level. It also mirrors any item's
 * notice onto two badge objects. If the expansion level has changed since the last Init, Refresh
 * first rebuilds everything through Init.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class UpgradeBuildingMenuPanel : MenuPanel {
	/// <summary>
	/// The unlock item is created only while roomID + 1 is below this value.
	/// </summary>
	public const int MAX_CAMPS = 11;
	public const int MAX_CONSTRUCTIONS = 5;
	/// <summary>
	/// An item at expansion index i sits at y = START_Y - INTERVAL_Y * i; for example, index 2
	/// gives -112 - 260 = -372.
	/// </summary>
	public const int INTERVAL_Y = 130;
	public const int START_Y = -112;
	public const int SCROLL_PADDING = 175;

	public Canvas panelCanvas;	
	public Text totalBuildersText;
	public GameObject upgradesMenuNotice;
	public GameObject upgradesButtonNotice;
	public List<UpgradeBuildingMenuItem> upgradeBuildingItems;
	private UpgradeExpansionMenuItem expansionItem;
	private UnlockNewRoomMenuItem unlockNewRoomItem;

	private RoomData roomData;
	/// <summary>
	/// Holds the expansion level recorded by the last Init, which Refresh compares against to
	/// decide whether to rebuild.
	/// </summary>
	private int lastExpansionChecked;

	private MainThread mainThread;
	private int roomID;

	/// <summary>
	/// Holds the count from the most recent Refresh, which IsConstructionAvailable reads.
	/// </summary>
	private int totalConstructions = 0;

	/// <summary>
	/// When false, the expansion item stays hidden even while further expansion is possible.
	/// </summary>
	public bool bShowExpandItem = true;

	public void Init() {
		if(mainThread == null)
			mainThread = MainThread.GetInstance();

		int upgradeCostMultiplier = mainThread.GetUpgradePanelMultiplier ();

		int currentRoomID = mainThread.GetCurrentRoom().roomID;

		roomData = mainThread.GetRoomData(currentRoomID);
		roomData.CheckExpansions();
		roomData.Recalculate();
		lastExpansionChecked = roomData.expansionLevel;
		Dictionary<int, Tile> tiles = roomData.GetTiles();

		if(upgradeBuildingItems == null)
			upgradeBuildingItems = new List<UpgradeBuildingMenuItem>();
		else {
			// Returns the old items to their pool before clearing the list, so a rebuild does not
			// leave them parented to the canvas.
			for(int i = 0; i < upgradeBuildingItems.Count; i++)
				upgradeBuildingItems[i].HideUI();
			upgradeBuildingItems.Clear();
		}

		
		foreach(KeyValuePair<int,Tile> keyPair in tiles) {
			int tileID = keyPair.Key;
			Tile tile = keyPair.Value;
			
			// Skips unclaimed tiles and tiles whose building ID is 0.
			if (!tile.IsClaimed() || tile.GetBuildingID () == 0)
				continue;
			
			UpgradeBuildingMenuItem upgradeBuilding = UpgradeBuildingMenuItem.GetInstance();
			upgradeBuilding.SetTile (tile.GetExpansionID () + 1, tile);
			upgradeBuilding.transform.SetParent(panelCanvas.transform);
			upgradeBuilding.transform.localScale = Vector3.one;
			upgradeBuilding.transform.localPosition = new Vector3 (0, START_Y - (INTERVAL_Y * tile.GetExpansionID() ), 0);
			upgradeBuilding.gameObject.SetActive(true);
			upgradeBuildingItems.Add (upgradeBuilding);
		}

		int itemCount = upgradeBuildingItems.Count;
		
		// The expansion and unlock items are kept across Inits rather than pooled again. Both go
		// into the slot below the itemCount building rows and start hidden, and Refresh decides
		// which one appears.
		if(expansionItem == null) {
			expansionItem = UpgradeExpansionMenuItem.GetInstance();
		} 
		
		expansionItem.transform.SetParent(panelCanvas.transform);
		expansionItem.transform.localScale = Vector3.one;
		expansionItem.transform.localPosition = new Vector3 (0, START_Y - (INTERVAL_Y * (itemCount)), 0);					
		expansionItem.gameObject.SetActive(false);

		// For example, roomID 9 gives 10 < 11 and gets an unlock item, while roomID 10 does not.
		if (roomData.roomID + 1 < MAX_CAMPS) {
			if(unlockNewRoomItem == null) {
				unlockNewRoomItem = UnlockNewRoomMenuItem.GetInstance();
			} 
			
			unlockNewRoomItem.transform.SetParent(panelCanvas.transform);
			unlockNewRoomItem.transform.localScale = Vector3.one;
			unlockNewRoomItem.transform.localPosition = new Vector3 (0, START_Y - (INTERVAL_Y * (itemCount)), 0);					
			unlockNewRoomItem.gameObject.SetActive(false);
		}
		
		// The height covers itemCount building rows, one extra row and the padding; for example, 3
		// items give 130 * 4 + 175 = 695.
		panelCanvas.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2 (640, Mathf.Abs(INTERVAL_Y * (itemCount + 1)) + SCROLL_PADDING);

		Refresh();
	}

	public void Refresh() {

		// Init ends by calling Refresh, and in that nested call the levels match, so the recursion
		// stops after one level.
		if(roomData.expansionLevel != lastExpansionChecked) {
			Init();
		}

		totalConstructions = 0;

		bool hasNotice = false;
		for(int i = 0; i < upgradeBuildingItems.Count; i++) {
			upgradeBuildingItems[i].Refresh();
			if(upgradeBuildingItems[i].IsConstructing())
				totalConstructions ++;

			// The flag stays true once any item reports a notice.
			if(!hasNotice)
				hasNotice = upgradeBuildingItems[i].HasNotice ();
		}
		totalBuildersText.text = totalConstructions + "/5 Constructions";

		// At or past the maximum expansion, only the unlock item can show; below it, only the
		// expansion item can, and only if bShowExpandItem is set.
		if(roomData.expansionLevel >= roomData.GetMaxExpansions()) {

			if(unlockNewRoomItem != null) {
				unlockNewRoomItem.Refresh();
				if(!hasNotice)
					hasNotice = unlockNewRoomItem.HasNotice ();
			}

			if(expansionItem != null)
				expansionItem.gameObject.SetActive (false);

		} else {
			if(expansionItem != null) {
				if(!bShowExpandItem)
					expansionItem.gameObject.SetActive (false);
				else {
					expansionItem.gameObject.SetActive (true);
					expansionItem.Refresh ();
					
					if(!hasNotice)
						hasNotice = expansionItem.HasNotice ();
				}
			}

			if(unlockNewRoomItem != null)
				unlockNewRoomItem.gameObject.SetActive (false);
		}

		if(upgradesMenuNotice != null)
			upgradesMenuNotice.SetActive (hasNotice);

		if(upgradesButtonNotice != null)
			upgradesButtonNotice.SetActive (hasNotice);
	}

	/// <summary>
	/// Reflects the last Refresh only, so a construction started afterwards is not counted until
	/// Refresh runs again.
	/// </summary>
	public bool IsConstructionAvailable() {
		return (totalConstructions < MAX_CONSTRUCTIONS);
	}
}
