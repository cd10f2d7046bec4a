/*
 * Shows one quest slot in the explore menu, either empty or filled with a running or finished
 * quest, and recycles its instances through a static pool. SetQuestNumberID binds the slot to an
 * ExploreScript and a slot index. Refresh then reads the active quest for that index from
 * MainThread, computes the remaining time and passes the quest data to SetData, which fills the
 * labels. Update recounts the time once a second and calls Refresh when it reaches zero, which
 * swaps the view to the claim state. InitPool must run before GetInstance; GetInstance moves an
 * item from pool to actives, and HideUI or Cleanup moves it back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SimpleJSON;


public class ActiveQuestMenuItem : MonoBehaviour {

	public const int POOL_SIZE = 5;
	/// <summary>
	/// Inactive, ready-to-use items; both lists stay null until InitPool runs.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Items handed out by GetInstance and not yet returned through HideUI or Cleanup.
	/// </summary>
	public static ArrayList actives;

	public int questNumberID;

	public GameObject emptyInfoObj;

	public Text questNumberText;

	public GameObject activeInfoObj;
	
	public Text nameText;
	public Text progressText;

	public Image buttonBg;
	public Image classIcon;

	public Text timeText;
	public Text attackPowerText;
	
	public Text successChanceText;
	
	public Image monsterPic;
	
	public GameObject claimButton;

	public ExploreScript exploreScript;

	/// <summary>
	/// Absolute end time in the same seconds as MathLibrary.GetNowInSeconds; timeLeft is derived
	/// from it and clamped at zero.
	/// </summary>
	private double timeEnd;
	private float timeLeft;

	/// <summary>
	/// Accumulates frame time so the countdown text is rewritten about once a second rather than
	/// every frame.
	/// </summary>
	private float updateCounter;

	private QuestData questData;
	private double attackPower;
	private int successChance;

	private void OnCreate()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetQuestNumberID(ExploreScript exploreScript, int questNumberID)
	{
		this.exploreScript = exploreScript;
		this.questNumberID = questNumberID;

		// Slot indexes are zero-based; index 0 is shown as "#1".
		questNumberText.text = "#" + (questNumberID + 1);
		
		Refresh();
	}

	private void SetData(QuestData questData, double attackPow, int successChance)
	{
		this.questData = questData;

		this.attackPower = attackPow;
		this.successChance = successChance;

		AssetManager assetManager = AssetManager.GetInstance();

		double level = questData.GetMonsterLevel(attackPower);

		nameText.text = questData.name + " Lv." + level;
		timeText.text = "" + MainThread.formatTime(timeLeft);

		buttonBg.color = Color.white;

		// timeLeft must already be set, which Refresh does just before calling SetData; a positive
		// value means the quest is still running, so the claim button stays hidden.
		if(timeLeft > 0)
		{
			progressText.text = "Mission In Progress...";

			claimButton.SetActive(false);
			// Rarities other than 0-3 and 10 keep whatever sprite the pooled item showed last.
			switch(questData.rarity)
			{
				case 0: 
					buttonBg.sprite = assetManager.questBgCommon;
					break;
				
				case 1: 
					buttonBg.sprite = assetManager.questBgUncommon;
					break;
				
				case 2: 
					buttonBg.sprite = assetManager.questBgMidboss;
					break;
				
				case 3: 
					buttonBg.sprite = assetManager.questBgBoss;
					break;
				
				case 10: 
					buttonBg.sprite = assetManager.questBgEvent;
					break;
			}
		}
		else
		{
			progressText.text = "Mission Complete!";

			buttonBg.sprite = assetManager.questBgOver;

			claimButton.SetActive(true);
		}

		classIcon.sprite = SurvivorData.GetClassIcon(questData.classType);

		attackPowerText.text 	= "" + MainThread.formatLongCurrency(attackPower);
		successChanceText.text 	= successChance + "% Success";
		monsterPic.sprite 		= QuestDB.GetMonsterPhoto(questData.questID);
		monsterPic.SetNativeSize();
	}

	public void Update()
	{
		try
		{
			updateCounter += Time.deltaTime;
			if(updateCounter > 1f)
			{
				updateCounter = 0;
				
				// Once timeLeft has hit zero this branch is skipped, so the countdown stops until
				// Refresh is called again with a new quest.
				if(timeLeft > 0)
				{
					timeLeft = GetTimeLeft(timeEnd);
					
					if(timeLeft > 0)
					{
						timeText.text = "" + MainThread.formatTime(timeLeft);
					}
					else
					{
						// Reaching zero re-reads the quest through Refresh, which switches the
						// slot to the Mission Complete view with the claim button.
						Refresh();
					}
				}
			}
		}
		catch(Exception e)
		{
		}
	}

	/// <summary>
	/// Example: timeEnd 1000 and now 940 give 60; now 1010 gives -10, which is clamped to 0.
	/// </summary>
	public static float GetTimeLeft(double timeEnd)
	{
		float timeLeft = (float) (timeEnd - MathLibrary.GetNowInSeconds());
		if(timeLeft < 0)
		{
			timeLeft = 0;
		}

		return timeLeft;
	}

	public void Refresh()
	{
		ActiveQuestData activeQuestData = MainThread.GetInstance().GetActiveQuest(questNumberID);

		// No quest in this slot: the slot is darkened and only the empty view is shown; SetData
		// later resets the color to white.
		if(activeQuestData == null)
		{
			buttonBg.color = Color.black;

			activeInfoObj		.gameObject.SetActive(false);
			emptyInfoObj									.SetActive(true);
			return;
		}
		
		activeInfoObj			.gameObject.SetActive(true);
		emptyInfoObj									.SetActive(false);
		
		timeEnd = activeQuestData.timeEnd;
		timeLeft = GetTimeLeft(timeEnd);

		QuestData currQuestData = MainThread.GetInstance().GetQuestDB().GetQuestData(activeQuestData.questID);

		SetData(currQuestData, activeQuestData.attackPower, activeQuestData.successChance);
	}

	public void OnExplore()
	{
		AssetManager.PlayClickSFX();
		exploreScript.ShowAvailableQuests(questNumberID);
	}

	public void OnClaim()
	{
		exploreScript.ClaimQuest(questNumberID);
	}

	public static ActiveQuestMenuItem GetInstance()
	{
		// An empty pool grows by one new instance, so callers are never refused once InitPool has
		// created the lists.
		if(pool.Count < 1)
		{
			pool.Add(MakeInstance());
		}
		
		ActiveQuestMenuItem activeQuestMenuItem 	= (ActiveQuestMenuItem) pool[0];
		pool.Remove(activeQuestMenuItem);
		
		actives.Add(activeQuestMenuItem);
		return activeQuestMenuItem;
	}
	
	public static ActiveQuestMenuItem MakeInstance()
	{
		AssetManager assetManager 			= AssetManager.GetInstance();
		GameObject instanceGameObject 		= GameObject.Instantiate(assetManager.activeQuestMenuItemPrefab.gameObject);

		ActiveQuestMenuItem questMenuScript 	= instanceGameObject.GetComponent<ActiveQuestMenuItem>();
		// New items are kept across scene loads, start inactive and sit under the AssetManager
		// until a caller reparents and shows them.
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
		
		// The pool is topped up by a whole batch of POOL_SIZE, not only the shortfall, so 3 pooled
		// items become 8.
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
		
		// The Contains checks make a repeated HideUI harmless: the item is never listed twice in
		// the pool.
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
			ActiveQuestMenuItem menuItem = (ActiveQuestMenuItem) actives[0];
			actives.RemoveAt(0);
			
			// Destroyed items compare equal to null in Unity and are dropped instead of being
			// returned to the pool.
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
		
		// Only pooled items are destroyed; items still in actives survive unless Cleanup has
		// returned them first.
		while(pool.Count > 0)
		{
			ActiveQuestMenuItem menuItem = (ActiveQuestMenuItem) pool[0];
			pool.RemoveAt(0);
			
			GameObject.Destroy(menuItem.gameObject);
		}
	}

	public QuestData GetQuestData()
	{
		return questData;
	}

	public int GetSuccessChance()
	{
		return successChance;
	}
}
