/*
 * Runs the hero screen: Start lays out a four-column grid of owned heroes, Refresh redraws the
 * four team slots and the energy and token counters once a second, and the SetTo methods place the
 * selected hero into a team slot. An assignment swaps heroes that are already on the team and
 * recalculates team and game totals. A team leader is required: OnBack stays blocked until slot 1
 * is filled, and filling another slot with no leader also makes that hero leader. Outside tutorial
 * mode, server hero XP is fetched once per session and merges upward into local XP.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using System;
using SimpleJSON;

public class HeroSceneScript : MonoBehaviour
{
	
	/// <summary>
	/// Grid layout: column index times INTERVAL_X from START_X, row index times INTERVAL_Y from
	/// START_Y.
	/// </summary>
	public const int START_X = -231;
	public const int INTERVAL_X = 154;
	public const int START_Y = -480;
	public const int INTERVAL_Y = -228;

	public HeroAssignPopup heroAssignPopup;

	public GameObject scrollList;
	public GameObject container;

	public GameObject heroListCanvas;

	public GameObject assignOptions;
	public GameObject assignOptionsContainer;
	public Text assignHeroNameText;
	public HeroTeamMemberItem hero1;
	public HeroTeamMemberItem hero2;
	public HeroTeamMemberItem hero3;
	public HeroTeamMemberItem hero4;
	public Text totalAttackPowerText;
	public Text totalSpyPowerText;
	public Text nextEnergyCounterText;
	public Text energyText;
	public Text tokensText;
	public Text tokensCounterText;

	public GameObject miniNarratorTalk;
	public GameObject handPointer1;
	public GameObject handPointer2;
	public GameObject handPointer3;
	public GameObject handPointer4;

	public Image assignButton2;
	public Image assignButton3;
	public Image assignButton4;
	public Sprite assignButtonOn;
	public Sprite assignButtonOff;

	/// <summary>
	/// Hero chosen in ShowAssignOptions; read by every SetTo method and by SwapPrevPosition.
	/// </summary>
	int assignHeroID;

	/// <summary>
	/// Only heroes with at least 1 XP; its count gates which slots can be filled.
	/// </summary>
	List<HeroSelectItem> heroSelectItems = new List<HeroSelectItem>();

	TweenHandler scrollListTweenHandler;
	TweenHandler assignOptionsTweenHandler;
	TweenHandler assignOptionsContainerTweenHandler;

	MainThread mainThread;

	/// <summary>
	/// Static, so a successful sync holds for the rest of the session across scene reloads.
	/// </summary>
	public static bool IS_HEROES_SYNCED = false;

	float refreshCounter = 0;

	bool bShowingNotificationPopup;

	/// <summary>
	/// InitPool must come before the HeroSelectItem.GetInstance calls below.
	/// </summary>
	void Start()
	{
		HeroSelectItem.InitPool();

		mainThread = MainThread.GetInstance();
		Refresh();

		List<int> heroIDs = HeroDB.GetInstance().GetAllHeroIDs();
		for (int i = 0; i < heroIDs.Count; i ++) {
			int heroID = heroIDs[i];
			double hxp = mainThread.GetHeroXp(heroID);
			if (hxp < 1) {
				continue;
			}

			HeroSelectItem heroSelectItem = HeroSelectItem.GetInstance();
			heroSelectItem.SetHeroID(heroID);

			heroSelectItem.heroAssignPopup = heroAssignPopup;

			heroSelectItem.transform.SetParent(heroListCanvas.transform);
			heroSelectItem.transform.localScale = Vector3.one;
			// For the sixth listed hero (count 5): x = -231 + 1*154 = -77, y = -480 + 1*-228 =
			// -708.
			heroSelectItem.transform.localPosition = new Vector3(START_X + heroSelectItems.Count % 4 * INTERVAL_X,
			                                                     START_Y + (heroSelectItems.Count / 4) * INTERVAL_Y,
			                                                     1);
			heroSelectItem.gameObject.SetActive(true);
			heroSelectItems.Add(heroSelectItem);
		}

		// Height grows with a fractional row count: 10 heroes give 800 + |-228*10/4| = 1370.
		container.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(640, 800 + Mathf.Abs(INTERVAL_Y * heroSelectItems.Count / 4f));

		scrollListTweenHandler = new TweenHandler(scrollList);
		assignOptionsTweenHandler = new TweenHandler(assignOptions);
		assignOptionsContainerTweenHandler = new TweenHandler(assignOptionsContainer);

		assignOptions.SetActive(false);

		scrollListTweenHandler.transition = 1;
		scrollListTweenHandler.moveDuration = 0.25f;
		scrollListTweenHandler.SetToOrigPos();
		scrollListTweenHandler.DisplacePos(0, -400);
		scrollListTweenHandler.GoToOrigPos();

		if (!mainThread.IsTutorialMode() && !IS_HEROES_SYNCED) {
			SyncHeroXP();
		}
	}

	void FixedUpdate()
	{
		if (scrollListTweenHandler != null) {
			scrollListTweenHandler.FixedUpdate();
		}
		if (assignOptionsTweenHandler != null) {
			assignOptionsTweenHandler.FixedUpdate();
		}
		if (assignOptionsContainerTweenHandler != null) {
			assignOptionsContainerTweenHandler.FixedUpdate();
		}
	}

	/// <summary>
	/// Debounce: assignments and the assign-options back button are ignored until it runs out; it
	/// starts at 0.5 seconds and each assignment resets it to 1 second.
	/// </summary>
	public float backCounter = 0.5f;

	public void Update()
	{
		try {
			refreshCounter += Time.deltaTime;
			if (refreshCounter > 1) {
				refreshCounter = 0;
				Refresh();
			}

			if (backCounter > 0) {
				backCounter -= Time.deltaTime;
			}
		}
		catch(Exception) {
		}
	}

	public void Refresh()
	{
		TeamData teamData = mainThread.GetTeamData();
		hero1.SetHeroID(teamData.heroID1);
		hero2.SetHeroID(teamData.heroID2);
		hero3.SetHeroID(teamData.heroID3);
		hero4.SetHeroID(teamData.heroID4);

		totalAttackPowerText.text = "" + MainThread.formatLongCurrency(mainThread.GetTotalAttackPower());
		totalSpyPowerText.text = "" + MainThread.formatLongCurrency(mainThread.GetTotalSpyPower());

		energyText.text = mainThread.GetEnergy() + "/" + mainThread.GetMaxEnergy();
		if (mainThread.GetEnergy() >= mainThread.GetMaxEnergy()) {
			nextEnergyCounterText.text = "MAXED OUT";
		} else {
			nextEnergyCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextEnergyIn());
		}

		// Recomputes tokens before reading them so the count and countdown are current.
		mainThread.ComputeBattleTokens();
		tokensText.text = mainThread.GetBattleTokens() + "/" + MainThread.MAX_BATTLE_TOKENS;
		if (mainThread.GetBattleTokens() >= MainThread.MAX_BATTLE_TOKENS) {
			tokensCounterText.text = "MAXED OUT";
		} else {
			tokensCounterText.text = "NEXT IN " + MainThread.formatTinyTime(mainThread.GetNextBattleTokenIn());
		}

		// Slot n lights only when at least n heroes are owned, matching the guards in the SetTo
		// methods.
		assignButton2.sprite = (heroSelectItems.Count > 1) ? assignButton2.sprite = assignButtonOn : assignButton2.sprite = assignButtonOff;
		assignButton3.sprite = (heroSelectItems.Count > 2) ? assignButton3.sprite = assignButtonOn : assignButton3.sprite = assignButtonOff;
		assignButton4.sprite = (heroSelectItems.Count > 3) ? assignButton4.sprite = assignButtonOn : assignButton4.sprite = assignButtonOff;

		// The tutorial prompts stay visible until a team leader is set.
		miniNarratorTalk.SetActive((teamData.heroID1 < 1));
		handPointer1.SetActive((teamData.heroID1 < 1));
		handPointer2.SetActive((teamData.heroID1 < 1));
		handPointer3.SetActive((teamData.heroID1 < 1));
	}

	public void ShowAssignOptions(int heroID, string heroName)
	{
		assignHeroID = heroID;
		assignHeroNameText.text = heroName;

		assignOptionsContainerTweenHandler.transition = 3;
		assignOptionsContainerTweenHandler.moveDuration = 0.25f;
		assignOptionsContainerTweenHandler.DisplacePos(0, -200);
		assignOptionsContainerTweenHandler.GoToOrigPos();
		assignOptionsTweenHandler.SetAlpha(0);
		assignOptionsTweenHandler.SetTargetAlpha(1, 0.2f);

		assignOptions.SetActive(true);
	}

	public void OnBackAssignOptions()
	{
		if (backCounter > 0) {
			return;
		}

		// The options cannot be dismissed while the team has no leader.
		if (mainThread.GetTeamData().heroID1 < 1) {
			return;
		}

		AssetManager.PlayClickAltSFX();
		HideAssignOptions();
	}

	/// <summary>
	/// Fades out first; the callback deactivates the panel once the fade completes.
	/// </summary>
	public void HideAssignOptions()
	{
		assignOptionsTweenHandler.SetTargetAlpha(0, 0.2f);
		assignOptionsTweenHandler.onCompleteCallback = DisableAssignOptions;
	}

	void DisableAssignOptions()
	{
		assignOptions.SetActive(false);
	}

	/// <summary>
	/// Must run before the target slot is written, since it looks up where the assigned hero sits
	/// now. Example: hero 7 in slot 3 assigned to slot 1 held by hero 4 puts hero 4 in slot 3. A
	/// hero not on the team moves nobody, and the displaced hero leaves the team.
	/// </summary>
	void SwapPrevPosition(int prevHeroID)
	{
		TeamData teamData = MainThread.GetInstance().GetTeamData();

		int pos = teamData.GetTeamPosition(assignHeroID);
		if (pos < 1) {
			return;
		}

		switch(pos) {
		case 1:
			teamData.heroID1 = prevHeroID;
			break;
		case 2:
			teamData.heroID2 = prevHeroID;
			break;
		case 3:
			teamData.heroID3 = prevHeroID;
			break;
		case 4:
			teamData.heroID4 = prevHeroID;
			break;
		}
	}

	public void SetToTeamLeader()
	{
		if (backCounter > 0) {
			return;
		}

		TeamData teamData = MainThread.GetInstance().GetTeamData();
		SwapPrevPosition(teamData.heroID1);

		teamData.heroID1 = assignHeroID;
		teamData.Recalculate();
		// Team totals are recalculated before the game totals, and both before Refresh redraws
		// them.
		mainThread.Recalculate(true);

		Refresh();
		HideAssignOptions();
		heroAssignPopup.OnClose();

		if (mainThread.IsTutorialMode() && mainThread.GetTutorialState() == 10) {
			handPointer4.SetActive(true);

			mainThread.AddNotification(new NotificationData(NotificationData.TYPE_HELP, "HERO COLLECTION", AssetManager.GetInstance().iconAP, AssetManager.GetInstance().startQuestPhoto, 
			                                                "LOOK FOR MORE HEROES", "Heroes add more Attack Power. Participate in tournaments for a chance to gain legendary heroes!"));
		}
		backCounter = 1f;
	}

	public void SetToLtCaptain()
	{
		// In the tutorial only the leader slot can be filled first.
		if (mainThread.GetTeamData().heroID1 < 1 && mainThread.IsTutorialMode()) {
			return;
		}

		if (backCounter > 0) {
			return;
		}

		if (heroSelectItems.Count < 2) {
			return;
		}

		TeamData teamData = MainThread.GetInstance().GetTeamData();
		SwapPrevPosition(teamData.heroID2);

		teamData.heroID2 = assignHeroID;
		teamData.Recalculate();
		mainThread.Recalculate(true);

		Refresh();
		HideAssignOptions();
		heroAssignPopup.OnClose();

		// With no leader, SetToTeamLeader moves the hero from this slot to slot 1, and the empty
		// leader value fills this slot. backCounter is still unset here, so that call is not
		// blocked.
		if (mainThread.GetTeamData().heroID1 < 1) {
			SetToTeamLeader();
		}
		backCounter = 1f;
	}

	public void SetToPointMan()
	{
		if (mainThread.GetTeamData().heroID1 < 1 && mainThread.IsTutorialMode()) {
			return;
		}

		if (backCounter > 0) {
			return;
		}

		if (heroSelectItems.Count < 3) {
			return;
		}

		TeamData teamData = MainThread.GetInstance().GetTeamData();
		SwapPrevPosition(teamData.heroID3);

		teamData.heroID3 = assignHeroID;
		teamData.Recalculate();
		mainThread.Recalculate(true);

		Refresh();
		HideAssignOptions();
		heroAssignPopup.OnClose();

		if (mainThread.GetTeamData().heroID1 < 1) {
			SetToTeamLeader();
		}
		backCounter = 1f;
	}

	public void SetToRearGuard()
	{
		if (mainThread.GetTeamData().heroID1 < 1 && mainThread.IsTutorialMode()) {
			return;
		}

		if (backCounter > 0) {
			return;
		}

		if (heroSelectItems.Count < 4) {
			return;
		}

		TeamData teamData = MainThread.GetInstance().GetTeamData();
		SwapPrevPosition(teamData.heroID4);

		teamData.heroID4 = assignHeroID;
		teamData.Recalculate();
		mainThread.Recalculate(true);

		Refresh();
		HideAssignOptions();
		heroAssignPopup.OnClose();

		if (mainThread.GetTeamData().heroID1 < 1) {
			SetToTeamLeader();
		}
		backCounter = 1f;
	}

	public void OnBack()
	{
		if (mainThread.GetTeamData().heroID1 < 1) {
			return;
		}

		AssetManager.PlayClickSFX();
		MainThread.GetInstance().GoToRoom();
	}

	/// <summary>
	/// Sends the stored player id and token; there is no failure callback, so a failed request
	/// leaves IS_HEROES_SYNCED false and the next Start tries again.
	/// </summary>
	public void SyncHeroXP()
	{
		GameDataScript g = GameDataScript.GetInstance();
		Dictionary<string, string> vals = new Dictionary<string, string>();
		vals.Add("id", g.GetPData("_id"));
		vals.Add("t", g.GetPData("_token"));

		g.POST("https://game-server.example/cotd/hero_xp.php", vals, OnSyncHeroXPSuccess, null);
	}

	void OnSyncHeroXPSuccess(WWW www)
	{
		// An empty body or a non-empty "error" field returns without marking the sync done.
		string results = www.text.Trim();
		if (results == string.Empty) {
			return;
		}
		
		JSONClass json = JSONNode.Parse(results).AsObject;
		if (!json["error"].Value.Equals(string.Empty)) {
			return;
		}

		// "r" holds a nested JSON string whose keys run "r0" to "r(n-1)", each "heroID#xp", for
		// example "12#340".
		JSONClass heroXps = JSONNode.Parse(json["r"].Value).AsObject;
		for (int i = 0; i < heroXps.Count; i ++) {
			string result = heroXps["r" + i].Value;
			string[] split = result.Split('#');

			int servHeroID = int.Parse(split[0]);
			int servHeroXP = int.Parse(split[1]);

			// Takes the server value only when it is higher, so local XP is never lowered.
			if (mainThread.GetHeroXp(servHeroID) < servHeroXP) {
				mainThread.SetHeroXp(servHeroID, servHeroXP);
			}
		}

		IS_HEROES_SYNCED = true;
	}

}
