// Stands in for the game's Unity scenes (.unity files): for each scene the code loads, its root objects, the game
// components they carry, the tagged objects the code finds, and the few values the editor set. The engine's
// placeholders fill every other inspector field.
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Player
{
	public static class SceneTable
	{
		public static void Register()
		{
			var t = SceneManager.sceneTable;
			t["LoadingScene"] = Loading;
			t["LoadAutosaveScene"] = () => Add<LoadAutosaveScript>("LoadAutosaveScene");
			t["RoomScene"] = Room;
			t["QuestScene"] = Quests;
			t["TechScene"] = Tech;
			t["TokenScene"] = Tokens;
			t["HeroesScene"] = Heroes;
			t["PvpListScene"] = PvpList;
			t["PvpDuelScene"] = () => Add<DuelSceneScript>("PvpDuelScene");
			t["GatherEventScene"] = GatherEvent;
			t["MiniEventScene"] = MiniEvent;
			t["QuestMapEventScene"] = QuestMapEvent;
			t["ShopScene"] = Shop;
			t["MoreOptionsScene"] = MoreOptions;
		}

		static GameObject Obj(string name, GameObject parent = null, bool active = true)
		{
			GameObject g = new GameObject(name);
			if (parent != null) g.transform.SetParent(parent.transform);
			else g.AddComponent<Canvas>();
			g.SetActive(active);
			return g;
		}

		static T Add<T>(string name, GameObject parent = null, bool active = true) where T : Component
		{
			return Obj(name, parent, active).AddComponent<T>();
		}

		// Fields whose object starts hidden in the scene.
		static void Hide(Component c, params string[] fields)
		{
			foreach (string f in fields)
			{
				FieldInfo fi = c.GetType().GetField(f);
				GameObject g = Obj(f, c.gameObject, false);
				fi.SetValue(c, fi.FieldType == typeof(GameObject) ? g : g.AddComponent(fi.FieldType));
			}
		}

		static void Loading()
		{
			Add<GameDataScript>("GameData");
			Add<BGMManager>("BGMManager");
			Add<AssetManager>("AssetManager");
			Hide(Add<MainThread>("MainThread"), "loadingScreen");
			Add<LoadingSceneScript>("LoadingScene");
		}

		static void Room()
		{
			GameObject g = Add<RoomScript>("RoomScene").gameObject;
			Add<UpgradeSurvivorMenuPanel>("upgradeSurvivorPanel", g, false);
			Add<UpgradeBuildingMenuPanel>("upgradeBuildingPanel", g, false);
			TutorialScript tut = Add<TutorialScript>("tutorial", g, false);
			// the narrator's texts lie inside the talk bubble and the objective strip
			tut.narratorText = Add<Text>("narratorText", tut.narratorTalk = Obj("narratorTalk", tut.gameObject));
			tut.miniNarratorText = Add<Text>("miniNarratorText", tut.objectiveStrip = Obj("objectiveStrip", tut.gameObject));
			Add<SaleNoticeButtonScript>("saleEventButton", g);
			Add<PvpEventNoticeButtonScript>("pvpEventButton", g);
			Add<RandomEventNoticeButtonScript>("randomEventButton", g);
			Add<MiniEventNoticeButtonScript>("miniEventButton", g);
			Add<BoosterButtonScript>("boosterButton", g);
			Add<QuestsOverButtonScript>("questsOverButton", g);
		}

		// Each mission list lies inside its scroll view.
		static void Quests()
		{
			ExploreScript s = Add<ExploreScript>("QuestScene");
			s.currentListScrollRect = Add<ScrollRect>("currentListScrollRect", s.gameObject);
			s.currentListCanvas = Obj("currentListCanvas", s.currentListScrollRect.gameObject);
			s.availableQuestsScrollRect = Add<ScrollRect>("availableQuestsScrollRect", s.gameObject);
			s.availableQuestsCanvas = Obj("availableQuestsCanvas", s.availableQuestsScrollRect.gameObject);
			Hide(s, "questSuccessPopup", "miniNarratorTalk", "handPointer1", "handPointer2");
			// the mission slot prefab: a running mission's details lie inside activeInfoObj
			ActiveQuestMenuItem p = AssetManager.GetInstance().activeQuestMenuItemPrefab;
			foreach (Component c in new Component[] { p.nameText, p.progressText, p.timeText, p.attackPowerText, p.successChanceText, p.claimButton.transform })
				c.transform.SetParent(p.activeInfoObj.transform);
		}

		// The tech details' texts lie inside showDetailsObj, hidden with it.
		static void Tech()
		{
			TechMenuPanelScript s = Add<TechMenuPanelScript>("TechScene");
			GameObject g = s.gameObject;
			s.showDetailsObj = Obj("showDetailsObj", g);
			foreach (string f in new[] { "detailsTechNameText", "detailsLevelText", "detailsScopeText", "detailsPowerText", "detailsCostText", "detailsDescription" })
				s.GetType().GetField(f).SetValue(s, Add<Text>(f, s.showDetailsObj));
			for (int i = 1; i <= 14; i++)
			{
				TechMenuItemScript item = Add<TechMenuItemScript>("techItem" + i, g);
				item.techIndex = i;
				item.gameObject.tag = "TechMenuItem";
			}
		}

		static void Tokens()
		{
			TokenSceneScript s = Add<TokenSceneScript>("TokenScene");
			s.packList = Obj("packList", s.gameObject);
			Add<PackDetailsScript>("packDetails", s.gameObject, false);
			int n = 0;
			HeroPackButton Pack(string name, int id)
			{
				HeroPackButton b = Add<HeroPackButton>(name, s.packList);
				b.heroPackID = id;
				b.delay = n++;
				return b;
			}
			s.pack0 = Pack("pack0", 0);
			s.limitedPack = Pack("limitedPack", 11);
			s.pack1 = Pack("pack1", 1);
			s.pack2 = Pack("pack2", 2);
			s.pack3 = Pack("pack3", 3);
			s.pack4 = Pack("pack4", 4);
			s.pack9 = Pack("pack9", 9);
			s.pack10 = Pack("pack10", 10);
			s.limitedPackExpiresText = Add<Text>("limitedPackExpiresText", s.limitedPack.gameObject);
		}

		static void Heroes()
		{
			HeroSceneScript s = Add<HeroSceneScript>("HeroesScene");
			Add<HeroAssignPopup>("heroAssignPopup", s.gameObject, false);
			s.hero1 = Add<HeroTeamMemberItem>("hero1", s.gameObject);
			s.hero2 = Add<HeroTeamMemberItem>("hero2", s.gameObject);
			s.hero3 = Add<HeroTeamMemberItem>("hero3", s.gameObject);
			s.hero4 = Add<HeroTeamMemberItem>("hero4", s.gameObject);
		}

		// A reference left empty (None) in the editor: a destroyed object is == null, and no placeholder replaces it.
		static T None<T>() where T : Component
		{
			T c = Add<T>("None");
			Object.Destroy(c.gameObject);
			return c;
		}

		// The nickname popup serves the one title panel of its scene and shares its input field.
		static InputField Nickname(GameObject g, bool pvp)
		{
			NewUsernamePopupScript p = Add<NewUsernamePopupScript>("newUsernamePopup", g, false);
			if (pvp) p.gatherTitle = None<GatherEventTitleScript>();
			else p.pvpTitle = None<PvpTitleScript>();
			return p.usernameInput = Add<InputField>("usernameInput", p.gameObject);
		}

		// An event's rewards and ranks lists: each list's canvas lies inside its scroll view, hidden with it.
		static void Lists(Component c)
		{
			foreach (string l in new[] { "progressionRewardList", "rankRewardList", "leaderboardsList" })
			{
				ScrollRect s = Add<ScrollRect>(l + "Panel", c.gameObject);
				c.GetType().GetField(l + "Panel").SetValue(c, s);
				c.GetType().GetField(l + "Canvas").SetValue(c, Obj(l + "Canvas", s.gameObject));
			}
		}

		static void PvpList()
		{
			GameObject g = Add<PvpListSceneScript>("PvpListScene").gameObject;
			PvpTitleScript title = Add<PvpTitleScript>("titlePanel", g, false);
			Add<PvpTargetListScript>("currentListPanel", g, false);
			Lists(Add<PvpRewardsListScript>("rewardsListPanels", g, false));
			title.usernameInput = Nickname(g, true);
		}

		static void GatherEvent()
		{
			GameObject g = Add<GatherEventSceneScript>("GatherEventScene").gameObject;
			GatherEventTitleScript title = Add<GatherEventTitleScript>("titlePanel", g, false);
			Add<GatherEventExchangePanelScript>("exchangePanel", g, false);
			Lists(Add<GatherEventRewardsListScript>("rewardsListPanels", g, false));
			title.usernameInput = Nickname(g, false);
		}

		static void MiniEvent()
		{
			MiniEventSceneScript s = Add<MiniEventSceneScript>("MiniEventScene");
			s.pointMarker1 = Add<MiniEventPointMarkerScript>("pointMarker1", s.gameObject);
			s.pointMarker2 = Add<MiniEventPointMarkerScript>("pointMarker2", s.gameObject);
			s.pointMarker3 = Add<MiniEventPointMarkerScript>("pointMarker3", s.gameObject);
			Hide(s, "eventGetHeroesExchangePanel", "eventMissionsExchangePanel", "eventToolsExchangePanel",
				"eventBuildersExchangePanel", "eventRadioCallsExchangePanel", "progressBarAnimator");
		}

		static void QuestMapEvent()
		{
			QuestMapEventSceneScript s = Add<QuestMapEventSceneScript>("QuestMapEventScene");
			Lists(Add<QuestMapEventRewardsListScript>("rewardsListPanels", s.gameObject, false));
			s.mainPanel = Obj("mainPanel", s.gameObject);
			for (int i = 1; i <= QuestMapEventSceneScript.MAX_NODES + 1; i++)
			{
				GameObject node = Obj("node" + i, s.mainPanel);
				node.tag = "QuestMapNode";
				node.transform.localPosition = new Vector3(i % 2 == 0 ? 100 : -100, 30 * i, 0);
			}
			Hide(s, "instructionsPanel");
		}

		static void Shop()
		{
			BuyGemsPanel s = Add<BuyGemsPanel>("ShopScene");
			BuyGemsMenuItem Item(string name, int id)
			{
				BuyGemsMenuItem b = Add<BuyGemsMenuItem>(name, s.gameObject);
				b.itemID = id;
				return b;
			}
			s.buyItem1 = Item("buyItem1", IapData.ITEM_GEMS_70);
			s.buyItem2 = Item("buyItem2", IapData.ITEM_GEMS_200);
			s.buyItem3 = Item("buyItem3", IapData.ITEM_GEMS_440);
			s.buyItem4 = Item("buyItem4", IapData.ITEM_GEMS_1000);
			s.buyItem5 = Item("buyItem5", IapData.ITEM_GEMS_2700);
			s.buyItem6 = Item("buyItem6", IapData.ITEM_GEMS_6000);
			s.specialDealButton = Add<BuyGemsMenuItem>("specialDealButton", s.gameObject);
			s.randomDealButton = Add<RandomDealGemsMenuItem>("randomDealButton", s.gameObject);
			s.buyItemsList = Obj("buyItemsList", s.gameObject);
			for (int i = 1; i <= 7; i++) Add<ShopMenuItem>("shopItem" + i, s.buyItemsList).shopItemID = i;
		}

		static void MoreOptions()
		{
			GameObject g = Obj("MoreOptionsScene");
			Add<MoreOptionsPanel>("moreOptionsPanel", g);
			Add<LootPanel>("lootPanel", g, false);
			Add<TrophyPanel>("trophyPanel", g, false);
			Add<SoftResetPanel>("softResetPanel", g, false);
			Add<SettingsPanel>("settingsPanel", g, false);
			Add<UnclaimedRewardPanel>("unclaimedRewardPanel", g, false);
			Add<InviteFriendsPanel>("inviteFriendsPanel", g, false);
			Add<FriendListPanel>("friendsListPanel", g, false);
		}
	}
}
