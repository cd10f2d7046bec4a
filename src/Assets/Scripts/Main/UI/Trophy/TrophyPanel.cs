/*
 * Shows the player's inventions as pooled items in a scrolling canvas and lets the player buy a
 * randomly rolled new one, upgrade one, or recycle one through a server purchase. ShowUI calls
 * Init, which rebuilds the list from mainThread's trophies; the buttons open pooled confirm popups
 * whose confirm callback changes the data and then refreshes the panel. upgradeTrophyID is shared
 * between the prompt methods and the callbacks they register, so a prompt must come before its
 * callback. bSubmitting allows only one recycle request at a time.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class TrophyPanel : MonoBehaviour {
	/// <summary>
	/// These are layout values in local units: the y of the first row, the step between rows
	/// (negative, so rows go downward) and the horizontal offset of a column.
	/// </summary>
	public const int START_Y = -275;
	public const int INTERVAL_Y = -180;
	public const int INTERVAL_X = 325;

	public Text totalChemicalsText;
	public Text totalGemsText;
	public Text totalTrophiesText;
	public Text descriptionText;
	public Text newTrophyCostText;

	public GameObject buyTrophyButton;
	public GameObject descriptionObj;
	public GameObject scrollCanvas;
	public GameObject newTrophyNoticeBadge;

	public ScrollRect container;
	public MoreOptionsPanel moreOptionsPanel;

	/// <summary>
	/// Toggled by OnToggleRecycle and set back to false by Init, by ShowUI and after a successful
	/// recycle.
	/// </summary>
	public bool bRecycleMode = false;

	private TweenHandler scrollCanvasTweenHandler;
	private TweenHandler descriptionObjTweenHandler;

	List<TrophyMenuItem> trophyItems = new List<TrophyMenuItem>();

	/// <summary>
	/// This is the number of columns. At 1, every item sits at x 0 in a single stack.
	/// </summary>
	private int interval = 1;

	/// <summary>
	/// Written by OnUpgradeTrophy or OnRecycleTrophy and read later by UpgradeTrophy or by the
	/// recycle success handler.
	/// </summary>
	private int upgradeTrophyID;
	private double upgradeTrophyCost;
	private TrophyMenuItem upgradeTrophyItem;

	private MainThread mainThread;

	/// <summary>
	/// Blocks a second recycle request while one is pending; both HTTP callbacks clear it.
	/// </summary>
	bool bSubmitting = false;

	public void FixedUpdate() {
		// Init always creates both handlers together, so checking one of them covers both.
		if(scrollCanvasTweenHandler != null) {
			scrollCanvasTweenHandler.FixedUpdate();
			descriptionObjTweenHandler.FixedUpdate();
		}
	}

	public void Init() {
		TrophyMenuItem.InitPool();

		if(scrollCanvasTweenHandler == null) {
			scrollCanvasTweenHandler = new TweenHandler(scrollCanvas);
			descriptionObjTweenHandler = new TweenHandler(descriptionObj);
		}

		// The y of the current first item is kept, so the rebuilt rows start from the same place.
		float initialPosY = START_Y;

		if(trophyItems.Count > 0) {
			initialPosY = trophyItems[0].transform.localPosition.y;
		}

		// empty up the container
		for(int j = 0; j < trophyItems.Count; j++) {
			trophyItems[j].HideUI();
		}
		trophyItems.Clear();

		bRecycleMode = false;

		// The badge shows when the player's chemicals cover the cost of the next invention.
		newTrophyNoticeBadge.SetActive(MainThread.GetInstance().GetChemicals() >= GetNextTrophyCost());


		mainThread = MainThread.GetInstance();
		Dictionary<int, int> _trophies = mainThread.GetTrophies();
		int index = 0;

		foreach(KeyValuePair<int, int> _keyVal in _trophies) {
			int _trophyID = _keyVal.Key;

			// just for safety
			if(TrophyDB.GetInstance().GetTrophyData(_trophyID) == null) {
				continue;
			}

			float posX = 0;

			if(interval > 1) {
				// With two columns, index 0 gives (0*2-1)*325 = -325 and index 1 gives (1*2-1)*325
				// = 325.
				posX = (((index % interval) * 2) - 1) * INTERVAL_X;
			}

			// With one column, index 2 gives -275 + 2*-180 = -635. With two, integer division puts
			// index 3 in row 1, at -455.
			float posY = initialPosY + (index * INTERVAL_Y);

			if(interval > 1) {
				posY = initialPosY + ((index / interval) * INTERVAL_Y);
			}

			TrophyMenuItem _trophyItem = TrophyMenuItem.GetInstance();
			_trophyItem.trophyPanel = this;

			// add and position the button
			_trophyItem.gameObject.transform.SetParent(scrollCanvas.transform);
			_trophyItem.SetTrophyID(_trophyID);
			_trophyItem.gameObject.transform.localScale = Vector3.one;
			_trophyItem.gameObject.transform.localPosition = new Vector2(posX, posY);
			_trophyItem.gameObject.SetActive(true);

			trophyItems.Add(_trophyItem);
			index++;
		}

		// always have atleast 1 item for the complete ui
		if(index < 1) {
			float posX = 0;
			float posY = initialPosY + (index * INTERVAL_Y);

			TrophyMenuItem _trophyItem = TrophyMenuItem.GetInstance();
			_trophyItem.trophyPanel = this;

			// add and position the button
			_trophyItem.gameObject.transform.SetParent(scrollCanvas.transform);
			_trophyItem.SetTrophyID(1);
			_trophyItem.gameObject.transform.localScale = Vector3.one;
			_trophyItem.gameObject.transform.localPosition = new Vector2(posX, posY);
			_trophyItem.gameObject.SetActive(false);

			trophyItems.Add(_trophyItem);
			index++;
		}

		// The canvas is always at least four rows tall. For example, one item gives 525 +
		// |-180*4/1| = 1245.
		index = Mathf.Max(4, index);

		scrollCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2(0, 525 + Mathf.Abs(INTERVAL_Y * index / interval));
	}

	/// <summary>
	/// The cost depends only on how many trophies are owned.
	/// </summary>
	public static double GetNextTrophyCost() {
		MainThread _mainThread = MainThread.GetInstance();
		return TrophyDB.GetInstance().GetNextTrophyCost(_mainThread.GetTrophies().Count);
	}

	public void ShowUI() {
		Init();
		bRecycleMode = false;

		// Init, called just above, sets mainThread, which these reads need.
		totalChemicalsText.text = "" + MainThread.formatLongCurrency(mainThread.GetChemicals());
		totalGemsText.text = "" + MainThread.formatLongCurrency(mainThread.GetGems());
		newTrophyCostText.text = "" + MainThread.formatTinyCurrency(GetNextTrophyCost());
		totalTrophiesText.text = mainThread.GetTrophies().Count + "/" + TrophyDB.MAX_TROPHIES + " OBTAINED";
		buyTrophyButton.SetActive(mainThread.GetTrophies().Count < TrophyDB.MAX_TROPHIES);

		container.normalizedPosition = new Vector2(0, 1);
		gameObject.SetActive(true);


		// After a 0.15 second delay, the canvas fades in over 0.25 seconds and slides from 100
		// units across on x back to its original position over 0.5 seconds.
		scrollCanvasTweenHandler.SetDelay(0.15f);
		scrollCanvasTweenHandler.ResetOrigPos();
		scrollCanvasTweenHandler.SetToOrigPos();
		scrollCanvasTweenHandler.transition = 1;
		scrollCanvasTweenHandler.moveDuration = 0.5f;
		scrollCanvasTweenHandler.SetAlpha(0f);
		scrollCanvasTweenHandler.SetTargetAlpha(1f, 0.25f);
		scrollCanvasTweenHandler.DisplacePos(100, 0);
		scrollCanvasTweenHandler.GoToOrigPos();

		ShowDescription();
	}

	public void ShowDescription() {
		descriptionObjTweenHandler.transition = 1;
		descriptionObjTweenHandler.moveDuration = 0.25f;
		descriptionObjTweenHandler.SetToOrigPos();
		// The description slides back from a 200 unit offset on y over 0.25 seconds, which
		// restarts its animation each time the text changes.
		descriptionObjTweenHandler.DisplacePos(0, 200);
		descriptionObjTweenHandler.GoToOrigPos();

	}

	public void OnBack() {
		AssetManager.PlayClickSFX();

		HideUI();
		moreOptionsPanel.Show();	
	}

	public void HideUI() {
		scrollCanvasTweenHandler.Stop();

		gameObject.SetActive(false);
	}

	public void OnAddNewTrophy() {
		AssetManager _assetManager = AssetManager.GetInstance();

		double _requiredChemicals = TrophyDB.GetInstance().GetNextTrophyCost(mainThread.GetTrophies().Count);
		// If the player is short of chemicals, an error popup is shown and no confirm popup opens.
		if(mainThread.GetChemicals() < _requiredChemicals) {
			AssetManager.PlayClickAltSFX();

			BasicPopupScript basicPopupScript;
			basicPopupScript = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, // notification type
															"NEED MORE CHEMICAL X", // title
															_assetManager.iconChemical, // titleIcon
															_assetManager.failQuestPhoto, // portrait
															"NEED " + MainThread.formatShortCurrency(_requiredChemicals) + " CHEMICAL X", // subtitle
															"Start a new colony in order to gain more Chemical X."); // description

			basicPopupScript.transform.SetParent(gameObject.transform);
			basicPopupScript.gameObject.SetActive(true);
			basicPopupScript.Show(null, null);

			return;
		}

		AssetManager.PlayClickSFX();

		BasicConfirmPopupScript basicConfirmPopupScript = BasicConfirmPopupScript.GetInstance();
		basicConfirmPopupScript.popupIcon.sprite = _assetManager.iconChemical;
		basicConfirmPopupScript.popupTitle.text = "USE CHEMICAL X";
		basicConfirmPopupScript.popupPortrait.sprite = _assetManager.freeChemicalPhoto;
		basicConfirmPopupScript.popupSubtitle.text = "BUILD A NEW INVENTION!";
		basicConfirmPopupScript.confirmButtonText.text = "OKAY";
		basicConfirmPopupScript.declineButtonText.text = "BACK";
		basicConfirmPopupScript.popupDesc.text = "Use <color=#00FF00>" + MainThread.formatShortCurrency(_requiredChemicals) + " CHEMICAL X</color> to create a new invention?";

		basicConfirmPopupScript.transform.SetParent(gameObject.transform);
		// The cancel button is hidden after GetInstance turned it on, leaving only the OKAY and
		// BACK buttons.
		basicConfirmPopupScript.cancelButton.SetActive(false);
		basicConfirmPopupScript.gameObject.SetActive(true);
		basicConfirmPopupScript.Show(new BasicConfirmPopupScript.BasicConfirmPopupCallback(AddNewTrophy), null, null);
	}

	/// <summary>
	/// The id, cost and item are stored for the UpgradeTrophy callback and for GetTrophyMenuItem.
	/// UpgradeTrophy spends this stored cost without checking the balance again.
	/// </summary>
	public void OnUpgradeTrophy(int trophyID, int level, string trophyName, double cost, TrophyMenuItem trophyItem) {
		upgradeTrophyID = trophyID;
		upgradeTrophyCost = cost;
		upgradeTrophyItem = trophyItem;
		AssetManager.PlayClickSFX();

		AssetManager _assetManager = AssetManager.GetInstance();

		BasicConfirmPopupScript basicConfirmPopupScript = BasicConfirmPopupScript.GetInstance();
		basicConfirmPopupScript.popupIcon.sprite = _assetManager.iconChemical;
		basicConfirmPopupScript.popupTitle.text = "UPGRADE INVENTION?";
		basicConfirmPopupScript.popupPortrait.sprite = _assetManager.freeChemicalPhoto;
		basicConfirmPopupScript.popupSubtitle.text = "" + trophyName.ToUpper() + " LV." + level;
		basicConfirmPopupScript.confirmButtonText.text = "OKAY";
		basicConfirmPopupScript.declineButtonText.text = "BACK";
		basicConfirmPopupScript.popupDesc.text = "Spend <color=#00FF00>" + MainThread.formatShortCurrency(cost) + " CHEMICAL X</color> to upgrade this invention?";

		basicConfirmPopupScript.transform.SetParent(gameObject.transform);
		basicConfirmPopupScript.cancelButton.SetActive(false);
		basicConfirmPopupScript.gameObject.SetActive(true);
		basicConfirmPopupScript.Show(new BasicConfirmPopupScript.BasicConfirmPopupCallback(UpgradeTrophy), null, null);
	}

	public void OnToggleRecycle() {
		AssetManager.PlayClickSFX();

		bRecycleMode = !bRecycleMode;

		if(bRecycleMode) {
			descriptionText.text = "If you don't like a particular invention, you can <color=#FF0000>RECYCLE</color> it to refund your <color=#F8E544>CHEMICAL X</color> and spend it on another invention.";
		} else {
			descriptionText.text = "Use <color=#F8E544>CHEMICAL X</color> that you get from <color=#6652FF>STARTING NEW COLONIES</color> to craft powerful inventions that provide lots of bonuses!";
		}

		// Items are refreshed in place, not rebuilt, so they can show the new mode.
		for(int i = 0; i < trophyItems.Count; i++) {
			trophyItems[i].Refresh();
		}

		ShowDescription();
	}

	public void AddNewTrophy() {
		TrophyDB _trophyDB = TrophyDB.GetInstance();

		// The cost is checked again because the balance may have changed while the popup was open.
		double _requiredChemicals = _trophyDB.GetNextTrophyCost(mainThread.GetTrophies().Count);
		if(mainThread.GetChemicals() < _requiredChemicals) {
			return;
		}


		AssetManager.PlayAchievementSFX();

		int _trophyID = _trophyDB.RollForTrophy();

		mainThread.AddChemicals(-_requiredChemicals);
		// The same mainThread call is used both to add a new trophy here and to raise the level of
		// an owned one in UpgradeTrophy.
		mainThread.UpgradeTrophy(_trophyID);
		mainThread.RecalculateRooms();

		mainThread.Recalculate(false);

		TrophyData _trophyData = _trophyDB.GetTrophyData(_trophyID);

		AssetManager _assetManager = AssetManager.GetInstance();
		BasicPopupScript basicPopupScript = BasicPopupScript.GetInstance();
		basicPopupScript.popupIcon.sprite = _assetManager.iconChemical;
		basicPopupScript.popupTitle.text = "GOT NEW INVENTION";
		basicPopupScript.popupPortrait.sprite = _assetManager.startQuestPhoto;
		basicPopupScript.popupSubtitle.text = _trophyData.name.ToUpper();
		basicPopupScript.popupDesc.text = "With this invention, your survivors are one step closer to ridding the world of zombies!";

		basicPopupScript.transform.SetParent(gameObject.transform);
		basicPopupScript.gameObject.SetActive(true);
		basicPopupScript.Show(null, null);


		// ShowUI calls Init itself, so the list is rebuilt here, including the new trophy.
		Init();
		ShowUI();
	}

	public void UpgradeTrophy() {
		AssetManager.PlayAchievementSFX();

		mainThread.AddChemicals(-upgradeTrophyCost);
		mainThread.UpgradeTrophy(upgradeTrophyID);
		mainThread.RecalculateRooms();

		mainThread.Recalculate(false);

		for(int i = 0; i < trophyItems.Count; i++) {
			trophyItems[i].Refresh();
		}

		totalChemicalsText.text = "" + MainThread.formatLongCurrency(mainThread.GetChemicals());
	}

	public void OnRecycleTrophy(int trophyID, int level, string trophyName) {
		AssetManager _assetManager = AssetManager.GetInstance();
		// The recycle price is 25 gems and is checked here only to decide whether to prompt. The
		// gem total after recycling comes from the server.
		if(mainThread.GetGems() < 25d) {
			AssetManager.PlayClickSFX();

			BasicPopupScript basicPopupScript;
			basicPopupScript = MainThread.MakeNotificationPopup(NotificationData.TYPE_ERROR, // notification type
															"NOT ENOUGH GEMS", // title
															_assetManager.iconGem, // titleIcon
															_assetManager.freeGemsPhoto, // portrait
															"NEEDS " + MainThread.formatShortCurrency(25d) + " GEMS", // subtitle
															"You need more gems to recycle this invention."); // description

			basicPopupScript.transform.SetParent(gameObject.transform);
			basicPopupScript.gameObject.SetActive(true);
			basicPopupScript.Show(null, null);

			return;
		}

		// The id is stored for the success handler, which removes the trophy once the server
		// confirms.
		upgradeTrophyID = trophyID;

		AssetManager.PlayClickAltSFX();
		BasicConfirmPopupScript basicConfirmPopupScript = BasicConfirmPopupScript.GetInstance();
		basicConfirmPopupScript.popupIcon.sprite = _assetManager.iconChemical;
		basicConfirmPopupScript.popupTitle.text = "RECYCLE INVENTION?";
		basicConfirmPopupScript.popupPortrait.sprite = _assetManager.freeChemicalPhoto;
		basicConfirmPopupScript.popupSubtitle.text = "" + trophyName.ToUpper() + " LV." + level;
		basicConfirmPopupScript.confirmButtonText.text = "OKAY";
		basicConfirmPopupScript.declineButtonText.text = "BACK";
		// The refund shown depends on the trophy's level and on how many trophies are owned.
		basicConfirmPopupScript.popupDesc.text = "Spend <color=magenta>" + 25 + " gems</color> to get <color=#00FF00>" + MainThread.formatShortCurrency(TrophyData.GetRecycleRefund(level, mainThread.GetTrophies().Count)) + " CHEMICAL X</color> back?";

		basicConfirmPopupScript.transform.SetParent(gameObject.transform);
		basicConfirmPopupScript.cancelButton.SetActive(false);
		basicConfirmPopupScript.gameObject.SetActive(true);
		basicConfirmPopupScript.Show(new BasicConfirmPopupScript.BasicConfirmPopupCallback(RecycleTrophy), null, null);
	}

	public void RecycleTrophy() {
		if(bSubmitting) {
			return;
		}
		bSubmitting = true;
		mainThread.ShowNowLoading();

		GameDataScript _gameDataScript = GameDataScript.GetInstance();

		Dictionary<string, string> _postData = new Dictionary<string,string>();
		_postData.Add("id", _gameDataScript.GetPData("_id"));
		_postData.Add("t", _gameDataScript.GetPData("_token"));
		// The request carries the player's stored id and token, along with the item code
		// "recycle". Either OnPurchaseRecycleSuccess or OnPurchaseRecycleError handles the reply.
		_postData.Add("si", "recycle");

		_gameDataScript.POST("https://game-server.example/cotd/shop.php", _postData, new GameDataScript.HttpCallbackDelegate(OnPurchaseRecycleSuccess), new GameDataScript.HttpCallbackDelegate(OnPurchaseRecycleError));
	}

	private void OnPurchaseRecycleSuccess(WWW www) {
		bSubmitting = false;
		mainThread.HideNowLoading();

		string _result = www.text.Trim();
		// An empty body is treated as a failed connection.
		if(_result == string.Empty) {
			OnPurchaseRecycleError(null);
			return;
		}

		SimpleJSON.JSONClass _itemData = SimpleJSON.JSONNode.Parse(_result).AsObject;


		// A non-empty "error" field shows that message and leaves the panel for the more-options
		// menu.
		if(!_itemData["error"].Value.Equals(string.Empty)) {
			mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", _itemData["error"].Value);
			OnBack();
			return;
		}


		// The "g" field holds the new gem total, which replaces the local balance. The 25 gems are
		// never subtracted here.
		int _gems = int.Parse(_itemData["g"].Value);

		AssetManager.PlayClickAltSFX();
		mainThread.RecycleTrophy(upgradeTrophyID);
		mainThread.SetGems(_gems);

		mainThread.RecalculateRooms();
		mainThread.Recalculate();

		// The panel leaves recycle mode, and the list is rebuilt without the recycled trophy.
		bRecycleMode = false;

		Init();
		ShowUI();
	}

	private void OnPurchaseRecycleError(WWW www) {
		bSubmitting = false;
		mainThread.HideNowLoading();

		string _result = www != null ? www.text.Trim() : string.Empty;

		// A null request (sent on by the success handler) or an empty body shows a
		// server-unavailable message and leaves the panel. Otherwise the server's error text is
		// shown and the panel stays open.
		if(www == null || _result == string.Empty) {
			mainThread.ShowError("CONNECTION ERROR", "SERVER IS UNAVAILABLE", "Unable to connect to the server. Please check your internet connection, or try again later.");
			OnBack();
			return;
		}

		SimpleJSON.JSONClass _itemData = SimpleJSON.JSONNode.Parse(_result).AsObject;
		mainThread.ShowError("CONNECTION ERROR", "THERE WAS AN ERROR", _itemData["error"].Value);
	}

	/// <summary>
	/// Returns the item last passed to OnUpgradeTrophy, or null if no upgrade prompt has opened
	/// yet.
	/// </summary>
	public TrophyMenuItem GetTrophyMenuItem() {
		return upgradeTrophyItem;
	}
}
