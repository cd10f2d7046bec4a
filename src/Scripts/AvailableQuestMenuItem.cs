/*
 * Shows one quest offered for selection and keeps a static pool of these items, run the same way
 * as the active-quest slots. SetData takes a rolled quest and caps its attack power at the monster
 * level times the quest's level index. It then computes the player's success chance against that
 * capped power, adds technology bonuses and fills every label. OnTap forwards the capped power,
 * the bonus-included chance, the energy cost and the level to ExploreScript. InitPool must run
 * before GetInstance; HideUI and Cleanup return items to the pool, and DestroyPool destroys the
 * pooled ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;

public class AvailableQuestMenuItem : MonoBehaviour {

	public const int POOL_SIZE = 5;
	public static ArrayList pool;
	public static ArrayList actives;
	
	public Text nameText;
	public Text rarityText;

	public Image buttonBg;
	public Image classIcon;

	public Text timeText;
	public Text attackPowerText;
	
	public Text successChanceText;
	public Text energyCostText;
	
	public Image monsterPic;

	public ExploreScript exploreScript;

	private QuestData questData;
	private double attackPower;
	private int successChance;
	
	private void OnCreate()
	{
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// Static shortcut to the quest database's roll for the given estimated attack power; it needs
	/// no pooled item.
	/// </summary>
	public static QuestData RollForMonster(double estimatedAttackPower)
	{
		MainThread mainThread = MainThread.GetInstance();
		return mainThread.GetQuestDB().RollForMonster(estimatedAttackPower);
	}

	public void SetData(QuestData questData, double attackPow, double playerAttackPower)
	{
		this.questData = questData;

		this.attackPower = attackPow;

		AssetManager assetManager = AssetManager.GetInstance();

		// The level comes from the uncapped power, so the name shows the level from before the cap
		// below is applied.
		double monsterLevel = questData.GetMonsterLevel(attackPower);
		// Caps the stored and displayed power at level times levelIndex; e.g. level 12 with
		// levelIndex 100 cuts 1250 down to 1200, while 1100 is left as is.
		if(monsterLevel * questData.levelIndex < attackPower)
		{
			attackPower = monsterLevel * questData.levelIndex;
		}

		nameText.text = questData.name + " Lv." + monsterLevel;

		// Unlisted rarities leave the sprite, label and color from the item's previous use.
		switch(questData.rarity)
		{
			case 0: 
				buttonBg.sprite = assetManager.questBgCommon;
				rarityText.text = "COMMON MISSION";
				rarityText.color = LootData.RARITY_COLOR_COMMON;
				break;
			
			case 1: 
				buttonBg.sprite = assetManager.questBgUncommon;
				rarityText.text = "UNCOMMON MISSION";
				rarityText.color = LootData.RARITY_COLOR_UNCOMMON;
				break;
			
			case 2: 
				buttonBg.sprite = assetManager.questBgMidboss;
				rarityText.text = "MIDBOSS MISSION";
				rarityText.color = LootData.RARITY_COLOR_RARE;
				break;
			
			case 3: 
				buttonBg.sprite = assetManager.questBgBoss;
				rarityText.text = "BOSS MISSION";
				rarityText.color = LootData.RARITY_COLOR_SPECIAL;
				break;
			
			case 10: 
				buttonBg.sprite = assetManager.questBgEvent;
				rarityText.text = "EVENT MISSION";
				rarityText.color = LootData.RARITY_COLOR_BONUS;
				break;
		}

		classIcon.sprite = SurvivorData.GetClassIcon(questData.classType);

		timeText.text = "" + MainThread.formatTime(questData.duration);
		attackPowerText.text 	= "" + MainThread.formatLongCurrency(attackPower);

		// The chance is computed against the capped power, not the value passed in.
		successChance = QuestData.GetSuccessChance(playerAttackPower, attackPower);

		if(MainThread.GetInstance().IsTutorialMode())
		{
			// Tutorial mode forces the base chance to 100 before technology bonuses are added.
			successChance = 100;
		}

		// Each bonus is truncated to int when added, so a bonus of 2.7 counts as 2.
		int successBonusFromTech = 0;
		//	Get Success Bonuses
		switch(questData.classType)
		{
			case Utilities.CLASS_HARVESTER:	successBonusFromTech += (int) TechData.GetAdditiveBonus(1012); break; 
			case Utilities.CLASS_BUILDER:	successBonusFromTech += (int) TechData.GetAdditiveBonus(2012); break; 
			case Utilities.CLASS_GUARDIAN:	successBonusFromTech += (int) TechData.GetAdditiveBonus(3012); break; 
			case Utilities.CLASS_SCAVENGER:	successBonusFromTech += (int) TechData.GetAdditiveBonus(4012); break; 
		}
		successBonusFromTech += (int) TechData.GetAdditiveBonus(3011); //	SUCCESS BONUS
		
		// The label shows base and bonus separately, and the stored total is formed afterwards:
		// base 70 with bonus 10 shows "70% (+10%) Success" and stores 80.
		if(successBonusFromTech > 0)
		{
			successChanceText.text = successChance + "% (+" + successBonusFromTech + "%) Success";
		}
		else
		{
			successChanceText.text = successChance + "% Success";
		}
		// No upper limit is applied here, so tutorial mode with a bonus stores more than 100, e.g.
		// 110.
		successChance += successBonusFromTech;

		energyCostText.text 	= "" + questData.energyCost;

		monsterPic.sprite 		= QuestDB.GetMonsterPhoto(questData.questID);
		monsterPic.SetNativeSize();
	}

	public void OnTap()
	{
		// Sends the values stored by SetData, so SetData must have run on this item first or
		// questData is null.
		exploreScript.OnShowBoostSuccessPopup(questData.questID, attackPower, successChance, questData.energyCost, questData.name, questData.GetMonsterLevel(attackPower));
	}

	public static AvailableQuestMenuItem GetInstance()
	{
		// An empty pool grows by one new instance, so callers are never refused once InitPool has
		// created the lists.
		if(pool.Count < 1)
		{
			pool.Add(MakeInstance());
		}
		
		AvailableQuestMenuItem availableQuestMenuItem 	= (AvailableQuestMenuItem) pool[0];
		pool.Remove(availableQuestMenuItem);
		
		actives.Add(availableQuestMenuItem);
		return availableQuestMenuItem;
	}
	
	public static AvailableQuestMenuItem MakeInstance()
	{
		AssetManager assetManager 			= AssetManager.GetInstance();
		GameObject instanceGameObject 		= GameObject.Instantiate(assetManager.availableQuestMenuItemPrefab.gameObject);

		AvailableQuestMenuItem questMenuScript 	= instanceGameObject.GetComponent<AvailableQuestMenuItem>();
		// Kept across scene loads, created inactive and parked under the AssetManager until a
		// caller shows it.
		questMenuScript							.OnCreate();
		questMenuScript 	.gameObject				.SetActive(false);

		questMenuScript		.gameObject				.transform.SetParent(assetManager.transform);
		
		return questMenuScript;
	}
	
	public static void InitPool()
	{
		if(pool == null)
		{
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		// Tops up with a full batch of POOL_SIZE rather than the shortfall, so 3 pooled items
		// become 8.
		if(pool.Count < POOL_SIZE)
		{
			for(int i=0; i<POOL_SIZE; i++)
			{
				pool.Add(MakeInstance());
			}
		}
	}
	
	public void HideUI()
	{
		this	.gameObject.SetActive(false);

		this	.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
		// The Contains checks keep repeated HideUI calls from listing an item twice.
		if(actives.Contains(this))
		{
			actives.Remove(this);
		}
		if(!pool.Contains(this))
		{
			pool.Add(this);
		}
	}
	
	public static void Cleanup()
	{
		if(actives == null)
		{
			return;
		}
	
		while(actives.Count > 0)
		{
			AvailableQuestMenuItem menuItem = (AvailableQuestMenuItem) actives[0];
			actives.RemoveAt(0);
			
			// Destroyed items compare equal to null in Unity and are skipped rather than pooled.
			if(menuItem == null 
			|| menuItem.gameObject == null)
			{
				continue;
			}
			
			menuItem.HideUI();
		}
	}
	
	public static void DestroyPool()
	{
		if(pool == null)
		{
			return;
		}
		
		// Only pooled items are destroyed; Cleanup has to run first for active items to be
		// included.
		while(pool.Count > 0)
		{
			AvailableQuestMenuItem menuItem = (AvailableQuestMenuItem) pool[0];
			pool.RemoveAt(0);
			
			GameObject.Destroy(menuItem.gameObject);
		}
	}
}
