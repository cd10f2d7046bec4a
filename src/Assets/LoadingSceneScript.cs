using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;

/// <summary>
/// Loading scene script.
/// </summary>
public class LoadingSceneScript : MonoBehaviour
{
	public const int PLATFORM_EDITOR = 1;
	public const int PLATFORM_ANDROID = 2;
	public const int PLATFORM_IOS = 3;

	// UNITY PROPERTIES
	public Text versionText;
	public Text tipText;

	// PRIVATE PROPERTIES
	private string socialID;
	private string socialUserName;
	private TweenHandler tipTweenHandler;
	private bool bAborted = false;

	//************************************
	// UNITY METHODS
	//************************************
	/// <summary>
	/// Start this instance.
	/// </summary>
	void Start()
	{
		tipTweenHandler = new TweenHandler(tipText.gameObject);

		RandomizeTip();

		versionText.text = "Ver. 1.0.25";

		#if UNITY_ANDROID
			GooglePlayGames.PlayGamesPlatform.Activate();
		#endif

		Invoke("Initialize", 3.0f); // we have to wait for other game objects to ready first
	}

	/// <summary>
	/// Fixed the update.
	/// </summary>
	void FixedUpdate()
	{
		if (tipTweenHandler != null) {
			tipTweenHandler.FixedUpdate();
		}
	}

	/// <summary>
	/// Randomizes the tip.
	/// </summary>
	void RandomizeTip()
	{
		if (tipTweenHandler == null) return;

		tipTweenHandler.SetAlpha(0);
		tipTweenHandler.SetTargetAlpha(1, 1);
		tipText.text = GetRandomTip();

		Invoke("RandomizeTip", 10.0f);
	}

	//************************************
	// PUBLIC METHODS
	//************************************
	/// <summary>
	/// Initialize this instance.
	/// </summary>
	void Initialize()
	{
		// wait for more information
		if (GameDataScript.GetInstance() == null) {
			Invoke("Initialize", 3.0f);
			return;
		}

		LoadSocialUser();
		Invoke("AbortLoad", 20.0f);
	}

	/// <summary>
	/// Loads the user.
	/// </summary>
	void LoadSocialUser()
	{
		Social.localUser.Authenticate(ProcessAuthentication);
	}

	/// <summary>
	/// Processes the authentication.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	void ProcessAuthentication(bool success)
	{
		if (bAborted) return;

		if (success) {
			socialID = Social.localUser.id;
			socialUserName = Social.localUser.userName;
		}
		CheckCloud();
	}

	/// <summary>
	/// Loads the room.
	/// </summary>
	void LoadRoom()
	{
		CancelInvoke();

		// send data to main NOW!
		MainThread mainThread = MainThread.GetInstance();
		mainThread.Initialize();
		mainThread.SetSocialInfo(socialID, socialUserName);
		mainThread.GoToRoom();
	}

	/// <summary>
	/// Checks the cloud.
	/// </summary>
	void CheckCloud()
	{
		GameDataScript gameData = GameDataScript.GetInstance();
		string deviceID = SystemInfo.deviceUniqueIdentifier;
		string platform = "2";

		Dictionary <string, string> dictPOST = new Dictionary<string, string>();
		dictPOST.Add("uid", deviceID);
		dictPOST.Add("p", platform);

		if (socialID != null) {
			dictPOST.Add("sid", socialID);
			dictPOST.Add("sun", socialUserName);
		}

		gameData.POST("https://braleren.com/cotd/check.php", dictPOST, OnCheckSuccess, OnCheckFail);
	}

	/// <summary>
	/// Raises the check success event.
	/// </summary>
	/// <param name="www">Www.</param>
	void OnCheckSuccess(WWW www)
	{
		if (bAborted) return;

		CancelInvoke();

		string responseText = www.text.Trim();

		if (responseText == string.Empty) {
			LoadRoom();
			return;
		}
		string[] arrResponse = responseText.Split(';');
		int number;
		if (arrResponse.Length < 5 || !int.TryParse(arrResponse[3], out number) || !int.TryParse(arrResponse[4], out number)) {
			LoadRoom();
			return;
		}

		string id			= arrResponse[0];
		string _token		= arrResponse[1];
		string coupled		= arrResponse[2];
		bool useCloud 		= (int.Parse(arrResponse[3]) > 0);
		int releaseID		= int.Parse(arrResponse[4]);

		GameDataScript gameData = GameDataScript.GetInstance();
		gameData.SetPData("_id", id);
		gameData.SetPData("_token", _token);
		gameData.Save();

		if (releaseID > 6) {
			// ask for an update
			AssetManager assets = AssetManager.GetInstance();
			BasicPopupScript.InitPool();
			BasicPopupScript basicPopup = BasicPopupScript.GetInstance();

			basicPopup.popupIcon.sprite = assets.iconSuccess;
			basicPopup.popupPortrait.sprite = assets.startQuestPhoto;
			basicPopup.popupTitle.text = "NEW VERSION REQUIRED!";
			basicPopup.popupSubtitle.text = "NEW FEATURES AND UPDATES";
			basicPopup.popupDesc.text = "We've been working hard to bring you new features and updates. So please download the new version!";
			basicPopup.dontShowButton.SetActive(false);

			basicPopup.transform.SetParent(gameObject.transform);
			basicPopup.gameObject.SetActive(true);
			basicPopup.Show(OnDownloadNewVersion, null);
		}
		else if (gameData.GetPData("_loadAutosave") != null) {
			LoadAutoSave();
		}
		else if (useCloud && gameData.GetPData("lf") == null) {
			DateTime saveDate = System.DateTime.Now;
			if (GameDataScript.GetInstance().GetPData("_lastUpdatedAutosave") != null) {
				saveDate = MathLibrary.ConvertSecondsToDateTime(double.Parse(GameDataScript.GetInstance().GetPData("_lastUpdatedAutosave")));
			}
			string saveDateString = saveDate.ToString("MMMM dd, yyyy H:mm");

			AssetManager assets = AssetManager.GetInstance();
			BasicConfirmPopupScript.InitPool();
			BasicConfirmPopupScript basicPopup = BasicConfirmPopupScript.GetInstance();

			basicPopup.popupIcon.sprite = assets.iconSuccess;
			basicPopup.popupPortrait.sprite = assets.startQuestPhoto;
			basicPopup.popupTitle.text = "EXISTING SAVE FOUND!";
			basicPopup.popupSubtitle.text = "FILE " + saveDateString + " PST";
			basicPopup.confirmButtonText.text = "RESTORE";
			basicPopup.declineButtonText.text = "NEW GAME";
			basicPopup.popupDesc.text = "Would you like to restore this save file, or start with a fresh new game?";
			basicPopup.cancelButton.SetActive(false);

			basicPopup.transform.SetParent(gameObject.transform);
			basicPopup.gameObject.SetActive(true);
			basicPopup.Show(LoadAutoSave, LoadRoom, null);
		}
		else {
			LoadRoom();
		}
	}

	/// <summary>
	/// Loads autosave from cloud
	/// </summary>
	void LoadAutoSave()
	{
		CancelInvoke();

		GameDataScript gameData = GameDataScript.GetInstance();
		gameData.SetPData("_loadAutosave", null);

		MainThread mainThread = MainThread.GetInstance();
		mainThread.SetSocialInfo(socialID, socialUserName);
		mainThread.LoadAutosave(LoadRoom);
	}

	/// <summary>
	/// Raises the check fail event.
	/// </summary>
	/// <param name="www">Www.</param>
	void OnCheckFail(WWW www)
	{
		if (bAborted) return;

		LoadRoom();
	}

	/// <summary>
	/// Gets the random tip.
	/// </summary>
	/// <returns>The random tip.</returns>
	string GetRandomTip()
	{
		switch (MathLibrary.Randomize(0, 33))
		{
		case 0:
			return "RARE survivors cost more FOOD to upgrade than COMMON survivors, but they produce a lot more RESOURCES.";
		case 1:
			return "Upgrade your STORAGE YARDS to stockpile more resources when you're offline.";
		case 2:
			return "You can get FREE GAS when you redeem your FRIEND POINTS!";
		case 3:
			return "You can receive a RADIO CALL after you complete a MISSION.";
		case 4:
			return "Bonuses from TOOLS & TRINKETS stack, and can affect multiple survivors.";
		case 5:
			return "Spend TECH PLANS to improve your\nTECH UPGRADES.";
		case 6:
			return "A lot of SPY POWER is needed to cripple your rival's ATTACK POWER by up to 90%!";
		case 7:
			return "Start a new colony to unlock additional BUILDING OPTIONS.";
		case 8:
			return "Some TECH UPGRADES can increase your maximum GAS capacity.";
		case 9:
			return "STORAGE affects how much FOOD and MATERIALS you can store.";
		case 10:
			return "Upgrade CAMP HEADQUARTERS to increase the max level cap of all your survivors.";
		case 11:
			return "Participate in PVP BATTLES to earn FREE TOKENS used for recruiting HEROES.";
		case 12:
			return "HARVESTERS have low ATTACK POWER, but they generate a lot more FOOD per minute.";
		case 13:
			return "BUILDERS have low ATTACK POWER, but they generate a lot more MATERIALS per minute.";
		case 14:
			return "SCAVENGERS are the only kind of survivors that generate SPY POWER.";
		case 15:
			return "GUARDIANS have the highest ATTACK POWER, but they generate less FOOD and MATERIALS.";
		case 16:
			return "When your first camp has 20 BUILDINGS, you can expand to a second camp.";
		case 17:
			return "Survivors can gain PERKS at certain levels, increasing the FOOD and MATERIALS they produce.";
		case 18:
			return "Don't forget to collect your free FRIEND POINTS!";
		case 19:
			return "Collect TECH PLANS from successful MISSIONS.";
		case 20:
			return "The best way to gather plenty of MATERIALS is to level up your BUILDERS.";
		case 21:
			return "You can get additional FOOD and MATERIALS from completing MISSIONS.";
		case 22:
			return "The Builder Mission \"SCAVENGE MATERIALS\" rewards you with extra MATERIALS.";
		case 23:
			return "The Harvester Mission \"SCAVENGE FOR FODD\" rewards you with extra FOOD.";
		case 24:
			return "The Scavenger Mission \"RESCUE SURVIVORS\" often rewards you with a RADIO CALL.";
		case 25:
			return "The Guardian Mission \"THIN THE HERD\" often rewards you with a RADIO CALL.";
		case 26:
			return "COFFEE BOOSTER increases your FOOD and MATERIAL production even when you're offline.";
		case 27:
			return "FARM ORCHARD increases the FOOD produced by your survivors, including TAPS.";
		case 28:
			return "Survivors and buildings in FARAWAY CAMPS cost more to upgrade, but they generate more RESOURCES.";
		case 29:
			return "You can tap on a survivor's portrait to see that survivor's PERK BONUSES.";
		case 30:
			return "TOOLS & TRINKETS stack, and affects all survivors in a specific class.";
		case 31:
			return "If you don't like a particular survivor, you can EXILE it by tapping its portrait.";
		case 32:
			return "BOSS MONSTERS drop rarer TOOLS, and sometimes even SUPER RADIO CALLS.";
		case 33:
			return "Take note of the ICON beside a mission's name. It tells you what kind of TECH PLAN it will drop.";
		}
		return null;
	}

	/// <summary>
	/// Aborts the load.
	/// </summary>
	void AbortLoad()
	{
		GameDataScript gameData = GameDataScript.GetInstance();
		if (gameData.GetPData("_id") != null && gameData.GetPData("_id") != string.Empty) {
			bAborted = true;
			LoadRoom();
		}
	}

	/// <summary>
	/// Called when user has to download new version
	/// </summary>
	void OnDownloadNewVersion()
	{
		Application.OpenURL("market://details?id=com.ixdebex.cotd");
	}
}
