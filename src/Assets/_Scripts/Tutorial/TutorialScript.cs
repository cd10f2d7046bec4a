/*
 * Guides a new player through a fixed series of tutorial stages. At start it hides most of the
 * room's buttons and panels, then reveals them with pointer arrows, narrator text and resource
 * rewards as each goal is met. Update calls Check every 0.05 seconds. Check tests the goal for the
 * local stage curState, raises the saved tutorial state in MainThread when that goal is met, and
 * then advances curState one step at a time while it trails the saved state. Rewards are granted
 * only when the saved state was below the new stage at the start of that check, so replaying
 * stages never pays twice. Once a mission has been started or finished, the tutorial is marked
 * complete, and 20 seconds later the objective strip fades and the whole object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialScript : MonoBehaviour {
	/// <summary>
	/// Stage numbers are ordered: Check compares them with &lt; and steps curState by 1, so stages
	/// must keep consecutive values and STATE_COMPLETE must stay last.
	/// </summary>
	public const int STATE_INIT 							= 0;
	public const int STATE_COLLECT_FOOD 					= 1;
	public const int STATE_OPEN_SURVIVOR_PANEL 				= 2;
	public const int STATE_UPGRADE_LEADER_TO_LEVEL_5 		= 3;
	public const int STATE_UPGRADE_POPULATION 				= 4;
	public const int STATE_RECRUIT_SURVIVOR 				= 5;
	public const int STATE_UPGRADE_LEADER_TO_LEVEL_20 		= 6;
	public const int STATE_RECRUIT_SURVIVOR_2				= 7;
	public const int STATE_UPGRADE_HQ 						= 8;
	public const int STATE_BUY_STORAGE_YARD 				= 9;
	public const int STATE_GO_TO_TEAMS						= 10;
	public const int STATE_GO_TO_MISSIONS 					= 11;
	public const int STATE_COMPLETE 						= 12;

	public GameObject tutorialPointer_tapOnScreen;
	public GameObject tutorialPointer_tapOnUpgradePanel;
	public GameObject tutorialPointer_tapOnUpgradeButton;
	public GameObject tutorialPointer_tapOnUpgradePopulation;
	public GameObject tutorialPointer_tapOnCloseSurvivorPanel;
	public GameObject tutorialPointer_tapOnBuildingsButton;
	public GameObject tutorialPointer_tapOnUpgradeHQ;
	public GameObject tutorialPointer_tapOnTeamButton;
	public GameObject tutorialPointer_tapOnQuestsButton;
	public GameObject narratorTalk;
	public GameObject foodIcon1;
	public GameObject foodIcon2;
	public GameObject materialsIcon1;
	public Text narratorText;
	public GameObject objectiveStrip;
	public Text miniNarratorText;
	public GameObject zoomInButton;
	public GameObject zoomOutButton;
	public GameObject botBar;
	public GameObject questButton;
	public GameObject tokensButton;
	public GameObject optionsButton;
	public GameObject buildingsButton;
	public GameObject shopButton;
	public GameObject statsFader;
	public GameObject statsBar;


	public ScrollRect bgCanvas;
	public ScrollRect survivorPanelScrollRect;
	public ScrollRect buildingsPanelScrollRect;
	public UpgradeSurvivorMenuPanel upgradeSurvivorsPanel;
	public UpgradeBuildingMenuPanel upgradeBuildingsPanel;

	private MainThread mainThread;
	private TweenHandler botBarTweenHandler;
	private TweenHandler narratorTalkTweenHandler;
	private TweenHandler objectiveStripTweenHandler;

	private bool bClickedOnTokensButton;



	/// <summary>
	/// The stage whose goal Check tests; it starts at 0 and only ever rises by one per step as it
	/// catches up to MainThread's saved tutorial state.
	/// </summary>
	private int curState;
	/// <summary>
	/// Time since the last Check; it resets once it reaches 0.05 seconds.
	/// </summary>
	private float elapsed = 0f;
	

	// Use this for initialization
	void Start () {
		foodIcon1.SetActive(true);
		foodIcon2.SetActive(false);
		materialsIcon1.SetActive(false);
		narratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	We could really use your help! <color=red>TAP ON THE CITY</color> to scavenge for food. We need to gather <color=red>30 	FOOD!</color>";
		tutorialPointer_tapOnScreen.SetActive(true);
		tutorialPointer_tapOnUpgradePanel.SetActive(false);
		tutorialPointer_tapOnUpgradeButton.SetActive(false);

		objectiveStrip.SetActive(false);



		zoomInButton.SetActive(false);
		zoomOutButton.SetActive(false);
		botBar.SetActive(false);
		questButton.SetActive(false);
		tokensButton.SetActive(false);
		optionsButton.SetActive(false);
		buildingsButton.SetActive(false);
		shopButton.SetActive(false);
		
		statsFader.SetActive(false);
		statsBar.SetActive(false);

		// Room scrolling stays off until the stage where a second survivor is recruited.
		bgCanvas.enabled = false;
		// The survivor panel's population item and the buildings panel's expand item stay hidden
		// until the stages that teach them.
		upgradeSurvivorsPanel.bShowPopulationItem = false;
		upgradeBuildingsPanel.bShowExpandItem = false;
		
		mainThread = MainThread.GetInstance();
		botBarTweenHandler = new TweenHandler(botBar);
		

		narratorTalkTweenHandler = new TweenHandler(narratorTalk);
		objectiveStripTweenHandler = new TweenHandler(objectiveStrip);
		objectiveStripTweenHandler.ResetOrigPos();
		narratorTalkTweenHandler.SetDelay(1f);
		UpdateNarratorTalk();

	}

	private void UpdateNarratorTalk()
	{
		// Replays the narrator box's entrance: it is offset by (100, 0) and made transparent, then
		// fades in over 0.25 while tweening back over 0.65 with transition style 3.
		this.narratorTalkTweenHandler.DisplacePos(100f, 0f);
		this.narratorTalkTweenHandler.SetAlpha(0f);
		this.narratorTalkTweenHandler.SetTargetAlpha(1f, 0.25f);
		this.narratorTalkTweenHandler.GoToOrigPos();

		this.narratorTalkTweenHandler.transition = 3;
		this.narratorTalkTweenHandler.moveDuration = 0.65f;
	}
	
	// Update is called once per frame
	void Update () {
		elapsed += Time.deltaTime;
		if(elapsed >= 0.05f)
		{
			elapsed = 0;
			Check();
		}
	}

	void FixedUpdate()
	{
		if(botBarTweenHandler != null)
			botBarTweenHandler.FixedUpdate();
		if(objectiveStripTweenHandler != null)
			objectiveStripTweenHandler.FixedUpdate();
		if(narratorTalkTweenHandler != null)
			narratorTalkTweenHandler.FixedUpdate();
	}

	void Check()
	{
		// This is the saved state before this pass. Reward blocks compare against it, so a reward
		// is paid only on the pass that first raises the saved state past that stage. The
		// recursive Check after an advance reads the already raised state, so the next stage's
		// reward waits until that stage's own goal is met.
		int prevState = mainThread.GetTutorialState();
		//set tutorial state
		switch(curState)
		{
		// Raises a fresh save from 0 to the first stage; the catch-up step at the end then moves
		// curState to STATE_COLLECT_FOOD in the same pass.
		case STATE_INIT:
		{
			if(mainThread.GetTutorialState() < STATE_COLLECT_FOOD)
			{
				mainThread.SetTutorialState(STATE_COLLECT_FOOD);
			}
			break;
		}
		case STATE_COLLECT_FOOD:
		{
			// Goal: 30 food. When it is met, the bottom bar slides in from 100 below its original
			// position and the survivor panel's scrolling is locked.
			if(mainThread.GetFood() >= 30.0 || curState >= STATE_OPEN_SURVIVOR_PANEL)
			{
				if(mainThread.GetTutorialState() < STATE_OPEN_SURVIVOR_PANEL)
				{
					mainThread.SetTutorialState(STATE_OPEN_SURVIVOR_PANEL);
				}

				AssetManager.PlayBuySFX();
				foodIcon1.SetActive(false);
				foodIcon2.SetActive(true);
				narratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Good job! Now, let's upgrade the survivors in camp so we can gather more 	<color=red>FOOD</color> faster!";
				UpdateNarratorTalk();
				botBarTweenHandler.DisplacePos(0f, -100f);
				botBarTweenHandler.GoToOrigPos();
				botBarTweenHandler.moveDuration = .65f;
				botBarTweenHandler.transition = 3;
				botBar.SetActive(true);
				survivorPanelScrollRect.enabled = false;
				tutorialPointer_tapOnScreen.SetActive(false);
				tutorialPointer_tapOnUpgradePanel.SetActive(true);
				tutorialPointer_tapOnUpgradeButton.SetActive(true);
			}
			break;
		}
		case STATE_OPEN_SURVIVOR_PANEL:
		{
			// Any upgrade of survivor "0:0" above level 1 completes this stage; the full narrator
			// box is hidden and the smaller objective strip takes over.
			if(mainThread.GetSurvivorLevel("0:0") > 1)
			{
				if(mainThread.GetTutorialState() < STATE_UPGRADE_LEADER_TO_LEVEL_5)
				{
					mainThread.SetTutorialState(STATE_UPGRADE_LEADER_TO_LEVEL_5);
				}

				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Keep upgrading your <color=#009999>CAMP LEADER</color> to increase your taps. Get up to <color=red>LEVEL 5</color>.";
				UpdateMiniNarratorTalk();
				botBar.SetActive(true);
				objectiveStrip.SetActive(true);
				narratorTalk.SetActive(false);
			}
			break;
		}
		case STATE_UPGRADE_LEADER_TO_LEVEL_5:
		{
			if(mainThread.GetSurvivorLevel("0:0") >= 5)
			{
				if(mainThread.GetTutorialState() < STATE_UPGRADE_POPULATION)
				{
					mainThread.SetTutorialState(STATE_UPGRADE_POPULATION);
				}
				statsBar.SetActive(true);
				statsFader.SetActive(true);
				tutorialPointer_tapOnUpgradePanel.SetActive(false);
				tutorialPointer_tapOnUpgradeButton.SetActive(false);
				tutorialPointer_tapOnUpgradePopulation.SetActive(true);
				upgradeSurvivorsPanel.bShowPopulationItem = true;
				upgradeSurvivorsPanel.Refresh();

				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Let's make room for more people. <color=red>INCREASE</color> your <color=#FF6666>POPULATION LIMIT.</color>";
				UpdateMiniNarratorTalk();

				// The 2,500 food is paid only on the pass that raised the saved state past
				// STATE_UPGRADE_LEADER_TO_LEVEL_5; on a reload with a later saved state, this
				// block is skipped.
				if(prevState < STATE_UPGRADE_POPULATION)
				{
					mainThread.AddFood(2500);
					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconFood,
							AssetManager.GetInstance().foodPhoto,
							"YOU GOT 2,500 FOOD!!",
							"We'll need to scavenge more food if we want to grow our camp!"
						)
					);
				}
			}
			break;
		}
		case STATE_UPGRADE_POPULATION:
		{
			// Room 0 reaching population level 2 completes this stage, and the population item is
			// hidden again.
			if(mainThread.GetRoomData(0).populationLevel >= 2)
			{
				if(mainThread.GetTutorialState() < STATE_RECRUIT_SURVIVOR)
				{
					mainThread.SetTutorialState(STATE_RECRUIT_SURVIVOR);
				}

				upgradeSurvivorsPanel.bShowPopulationItem = false;
				upgradeSurvivorsPanel.Refresh();

				if(prevState < STATE_RECRUIT_SURVIVOR)
				{
					mainThread.AddItem(101, 5);
					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconBooster,
							AssetManager.GetInstance().basicRadioPhoto,
							"YOU GOT 5 BASIC RADIOS!!",
							"Use these to recruit new survivors in camp!"
						)
					);
				}

				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Good work! Use a <color=#009999>RADIO CALL</color> to <color=red>RECRUIT</color> a new survivor.";
				UpdateMiniNarratorTalk();
			}
			break;
		}
		case STATE_RECRUIT_SURVIVOR:
		{
			// A second survivor completes this stage and unlocks scrolling in both the survivor
			// panel and the room.
			if(mainThread.GetTotalSurvivors() >= 2)
			{
				if(mainThread.GetTutorialState() < STATE_UPGRADE_LEADER_TO_LEVEL_20)
				{
					mainThread.SetTutorialState(STATE_UPGRADE_LEADER_TO_LEVEL_20);
				}
				survivorPanelScrollRect.enabled = true;
				bgCanvas.enabled = true;
				tutorialPointer_tapOnUpgradePopulation.SetActive(false);
				
				
				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Survivors gain <color=#990099>PERKS</color> as they level up. Get your <color=#009999>CAMP LEADER</color> to <color=red>Lv.20</color>.";
				UpdateMiniNarratorTalk();
				
				if(prevState < STATE_UPGRADE_LEADER_TO_LEVEL_20)
				{
					mainThread.AddFood(2500);
					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconFood,
							AssetManager.GetInstance().foodPhoto,
							"YOU GOT 2,500 FOOD!!",
							"We'll need to scavenge more food if we want to grow our camp!"
						)
					);
				}
			}
			break;
		}
		case STATE_UPGRADE_LEADER_TO_LEVEL_20:
		{
			if(mainThread.GetSurvivorLevel("0:0") >= 20)
			{
				if(mainThread.GetTutorialState() < STATE_RECRUIT_SURVIVOR_2)
				{
					mainThread.SetTutorialState(STATE_RECRUIT_SURVIVOR_2);
				}

				// The population item is shown again for the stage that asks for four survivors in
				// total.
				upgradeSurvivorsPanel.bShowPopulationItem = true;
				upgradeSurvivorsPanel.Refresh();



				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Different classes produce <color=#009999>RESOURCES</color> differently. Get <color=red>4 SURVIVORS</color> in total.";
				UpdateMiniNarratorTalk();
				if(prevState < STATE_RECRUIT_SURVIVOR_2)
				{
					mainThread.AddFood(5000);
					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconFood,
							AssetManager.GetInstance().foodPhoto,
							"YOU GOT 5,000 FOOD!!",
							"Our camp is getting bigger, and we need all the food we can get!"
						)
					);
				}

			}
			break;
		}
		case STATE_RECRUIT_SURVIVOR_2:
		{
			if(mainThread.GetTotalSurvivors() >= 4)
			{
				if(mainThread.GetTutorialState() < STATE_UPGRADE_HQ)
				{
					mainThread.SetTutorialState(STATE_UPGRADE_HQ);
				}

				tutorialPointer_tapOnUpgradePopulation.SetActive(false);
				tutorialPointer_tapOnCloseSurvivorPanel.SetActive(true);
				tutorialPointer_tapOnBuildingsButton.SetActive(true);
				tutorialPointer_tapOnUpgradeHQ.SetActive(true);

				buildingsButton.SetActive(true);
				buildingsPanelScrollRect.enabled = false;

				materialsIcon1.SetActive(true);

				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Some survivors produce 	<color=#009999>MATERIALS</color>. Use it to upgrade your <color=red>BUILDINGS</color>.";
				UpdateMiniNarratorTalk();

				// The 7,500 materials are granted only on the advancing pass and only when the
				// player holds fewer than 5,000, so a player who already has that much gets no
				// reward.
				if(prevState < STATE_UPGRADE_HQ && mainThread.GetMaterials() < 5000)
				{
					mainThread.AddMaterials(7500);

					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconMaterial,
							AssetManager.GetInstance().materialsPhoto,
							"YOU GOT 7,500 MATERIALS!!",
							"Survivors generate materials over time. Use it to contstruct new buildings!"
						)
					);
				}

			}
			break;
		}
		case STATE_UPGRADE_HQ:
		{
			// Raising the first entry of the buildings panel above level 1 completes this stage.
			if(upgradeBuildingsPanel.upgradeBuildingItems[0].GetBuildingLevel() > 1)
			{
				if(mainThread.GetTutorialState() < STATE_BUY_STORAGE_YARD)
				{
					mainThread.SetTutorialState(STATE_BUY_STORAGE_YARD);
				}

				materialsIcon1.SetActive(false);
				tutorialPointer_tapOnCloseSurvivorPanel.SetActive(false);
				tutorialPointer_tapOnBuildingsButton.SetActive(false);
				tutorialPointer_tapOnUpgradeHQ.SetActive(false);
				buildingsPanelScrollRect.enabled = true;
				upgradeBuildingsPanel.bShowExpandItem = true;
				upgradeBuildingsPanel.Refresh();
				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Expand the city. Build <color=red>STORAGE YARDS</color> to store more <color=#FF8400>FOOD</color> and <color=#00A0FF>MATERIALS</color>.";
				UpdateMiniNarratorTalk();


				if(prevState < STATE_BUY_STORAGE_YARD)
				{
					mainThread.AddMaterials(10000);

					mainThread.AddNotification(
						new NotificationData(
							NotificationData.TYPE_REWARD,
							"HERE'S A REWARD!",
							AssetManager.GetInstance().iconMaterial,
							AssetManager.GetInstance().materialsPhoto,
							"YOU GOT 10,000 MATERIALS!!",
							"Good job! Keep on upgrading your buildings!"
						)
					);
				}
			}
			break;
		}
		case STATE_BUY_STORAGE_YARD:
		{
			// While the expand item is showing, it is hidden again once room 0 reaches expansion
			// level 2; it is shown again when this stage completes.
			if(upgradeBuildingsPanel.bShowExpandItem && mainThread.GetRoomData(0).expansionLevel >= 2)
			{
				upgradeBuildingsPanel.bShowExpandItem = false;
				upgradeBuildingsPanel.Refresh();
			}
			// Total storage above 20,000 completes this stage; hero 1 gets 1 xp if it has none,
			// and the team button pointer appears.
			if(mainThread.GetTotalStorage() > 20000)
			{
				if(mainThread.GetTutorialState() < STATE_GO_TO_TEAMS)
				{
					mainThread.SetTutorialState(STATE_GO_TO_TEAMS);
				}

				if(mainThread.GetHeroXp(1) < 1)
				{
					mainThread.AddHeroXp(1, 1);
				}

				upgradeBuildingsPanel.bShowExpandItem = true;
				upgradeBuildingsPanel.Refresh();
				tutorialPointer_tapOnTeamButton.SetActive(true);
				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Camp's looking good. Time to assign a <color=#FF00FF>HERO</color> to help you on missions!";
				UpdateMiniNarratorTalk();




			}
			break;
		}
		case STATE_GO_TO_TEAMS:
		{
			// Any hero ID above 0 in the team's first slot completes this stage.
			if(mainThread.GetTeamData().heroID1 > 0)
			{
				if(mainThread.GetTutorialState() < STATE_GO_TO_MISSIONS)
				{
					mainThread.SetTutorialState(STATE_GO_TO_MISSIONS);
				}

				materialsIcon1.SetActive(false);
				questButton.SetActive(true);
				tutorialPointer_tapOnCloseSurvivorPanel.SetActive(false);
				tutorialPointer_tapOnBuildingsButton.SetActive(false);
				tutorialPointer_tapOnUpgradeHQ.SetActive(false);
				tutorialPointer_tapOnTeamButton.SetActive(false);
				tutorialPointer_tapOnQuestsButton.SetActive(true);

				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Now that we've assembled a team of survivors, let's go on a <color=red>MISSION!</color>";
				UpdateMiniNarratorTalk();
			}
			break;

		}
		case STATE_GO_TO_MISSIONS:
		{
			// Either a finished quest or an active quest in slot 0 ends the tutorial; the
			// remaining buttons are restored and MainThread is told the tutorial is complete.
			if(mainThread.GetQuestsCompleted() > 0 ||  mainThread.GetActiveQuest(0) != null)
			{
				if(mainThread.GetTutorialState() < STATE_COMPLETE)
				{
					mainThread.SetTutorialState(STATE_COMPLETE);
				}
				materialsIcon1.SetActive(false);
				tokensButton.SetActive(true);
				optionsButton.SetActive(true);
				shopButton.SetActive(true);
				zoomInButton.SetActive(true);
				zoomOutButton.SetActive(true);
				tutorialPointer_tapOnQuestsButton.SetActive(false);
				miniNarratorText.text = "<color=#177533>CALYSTA THE SURVIVOR</color>\n	Now you know the basics! Keep on <color=red>upgrading survivors</color> and have fun!";
				UpdateMiniNarratorTalk();
				MainThread.GetInstance().MarkTutorialComplete();

				// The strip stays visible for 20 seconds before fading.
				Invoke("HideObjectiveStrip", 20f);
			}
			
			break;
		}

		}

		// While curState trails the saved state, it advances one stage and Check runs again, so
		// each stage's branch is evaluated in order. Example: a save at state 5 loads, and one
		// call runs passes for curState 0 through 5. Stages whose goals still hold redo their UI
		// setup, and rewards for stages already saved are skipped.
		if(curState < mainThread.GetTutorialState())
		{
			curState += 1;
			Check();
		}


	}

	private void HideObjectiveStrip()
	{
		// Fades the strip to transparent over 0.5; the completion callback then disables it.
		objectiveStripTweenHandler.SetTargetAlpha(0f, 0.5f);
		objectiveStripTweenHandler.onCompleteCallback = this.DisableObjectiveStrip;
	}

	private void DisableObjectiveStrip()
	{

		objectiveStrip.SetActive(false);
		// Deactivating the tutorial object stops its Update, so no further checks run.
		this.gameObject.SetActive(false);
	}

	private void UpdateMiniNarratorTalk()
	{
		// Replays the objective strip's entrance each time its text changes: the strip is offset
		// by (0, -50), tweened back over 0.5 with transition style 3, and faded in from
		// transparent over 0.25.
		objectiveStripTweenHandler.transition = 3;
		objectiveStripTweenHandler.moveDuration = 0.5f;
		objectiveStripTweenHandler.DisplacePos(0f, -50f);
		objectiveStripTweenHandler.GoToOrigPos();
		objectiveStripTweenHandler.SetAlpha(0f);
		objectiveStripTweenHandler.SetTargetAlpha(1f, .25f);
	}
}
