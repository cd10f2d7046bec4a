/*
 * Builds and recycles the rows of the unclaimed-reward list. The panel takes a row from a shared
 * static pool with GetInstance, fills it from one server record with SetData, and returns it to
 * the pool with HideUI. InitPool must run before GetInstance, because it creates both static
 * lists. A row's claim button calls ApplyReward, which queues hero rewards on the panel, and then
 * asks the panel to send the claim request.
 */
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UnclaimedRewardItem : MonoBehaviour
{
	public const int REWARD_FP = 1;
	public const int REWARD_ELITE_TOKENS = 2;
	public const int REWARD_SUPER_TOKENS = 3;
	public const int REWARD_GEMS = 4;
	public const int REWARD_HERO_ID = 5;

	public const int POOL_SIZE = 1;

	/// <summary>
	/// Idle rows waiting for reuse; both this list and actives stay null until InitPool runs.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;

	public UnclaimedRewardPanel unclaimedRewardPanel;
	public Text itemName;
	public Text itemDesc;
	public Text qtyText;
	public Image portraitFrame;
	public Image portrait;
	public Text dateReceivedText;

	private int unclaimedRewardID;		// index id for this unclaimed reward in the cloud
	private int rewardID;			// index id of the item rewarded
	private int qty;			// the quantity to reward
	/// <summary>
	/// Only meaningful when rewardID is REWARD_HERO_ID.
	/// </summary>
	private int counter;			// if the reward is a hero reward, counter stores the hero id to be awarded

	private void OnCreate()
	{
		DontDestroyOnLoad(gameObject);
	}

	public void SetData(double systemTime, string data)
	{
		// The record needs six ';'-separated fields: claim id, reward kind, quantity, hero id,
		// description and receive time. A missing field or a non-numeric value throws, and a
		// description containing ';' shifts the later fields. For example, "12;5;3;40;..." is
		// claim 12 for hero 40 with quantity 3.
		string[] dataSplit = data.Split(';');
		unclaimedRewardID = int.Parse(dataSplit[0]);
		rewardID = int.Parse(dataSplit[1]);
		qty = int.Parse(dataSplit[2]);
		counter = int.Parse(dataSplit[3]);
		string desc = dataSplit[4];
		double dateReceived = double.Parse(dataSplit[5]);

		double now = MathLibrary.GetNowInSeconds();
		// The receive time is shifted by the gap between the server time and the device clock, so
		// the elapsed time shown does not depend on the device clock setting.
		double localdateReceived = MathLibrary.AdjustToLocalTime(now, systemTime, dateReceived);
		double elapsedSeconds = now - localdateReceived;



		itemDesc.text = desc;


		dateReceivedText.text = "Received " + MainThread.formatBigTime(elapsedSeconds) + " ago";

		AssetManager assetManager = AssetManager.GetInstance();

		// Only kinds 1 to 5 set the name, frame, portrait and quantity.
		switch (rewardID)
		{
		case REWARD_FP:
			itemName.text = "FRIEND POINTS";
			portraitFrame.sprite = assetManager.heroFrameCommon;
			portrait.sprite = assetManager.resourceFpTokensPhoto;
			qtyText.text = "x" + qty;
			break;
		case REWARD_ELITE_TOKENS:
			itemName.text = "ELITE TOKENS";
			portraitFrame.sprite = assetManager.heroFrameCommon;
			portrait.sprite = assetManager.resourceEliteTokensPhoto;
			qtyText.text = "x" + qty;
			break;
		case REWARD_SUPER_TOKENS:
			itemName.text = "SUPER TOKENS";
			portraitFrame.sprite = assetManager.heroFrameCommon;
			portrait.sprite = assetManager.resourceSuperTokensPhoto;
			qtyText.text = "x" + qty;
			break;
		case REWARD_GEMS:
			itemName.text = "BLUE GEMS";
			portraitFrame.sprite = assetManager.heroFrameCommon;
			portrait.sprite = assetManager.resourceGemsPhoto;
			qtyText.text = "x" + qty;
			break;
		case REWARD_HERO_ID:
			HeroData heroData = HeroDB.GetInstance().GetHeroData(counter);
			itemName.text = heroData.name.ToUpper();
			portraitFrame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
			portrait.sprite = HeroDB.GetHeroPortrait(counter);
			qtyText.text = "x" + qty;
			break;
		}
	}

	public void OnClaim()
	{
		ApplyReward();
		unclaimedRewardPanel.Claim(unclaimedRewardID);
	}

	public void ApplyReward()
	{
		// Only hero rewards are queued here; currency balances come back in the server response
		// after the list is re-fetched.
		if (rewardID == REWARD_HERO_ID)
		{
			unclaimedRewardPanel.lastHeroIDObtained.Add(counter);
			unclaimedRewardPanel.lastHeroIDQtyObtained.Add(qty);
		}
	}

	public static UnclaimedRewardItem GetInstance()
	{
		// Creates a row when the pool is empty, so the pool never runs dry; it throws if InitPool
		// has not run.
		if (pool.Count < 1)
		{
			pool.Add(MakeInstance());
		}

		UnclaimedRewardItem item = (UnclaimedRewardItem)pool[0];
		pool.Remove(item);

		actives.Add(item);

		return item;
	}

	private static UnclaimedRewardItem MakeInstance()
	{
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject obj = GameObject.Instantiate(assetManager.unclaimedRewardItemPrefab.gameObject);
		UnclaimedRewardItem e = obj.GetComponent<UnclaimedRewardItem>();
		e.OnCreate();
		e.gameObject.SetActive(false);
		e.gameObject.transform.SetParent(assetManager.transform);

		return e;
	}

	public static void InitPool()
	{
		if (pool == null)
		{
			pool = new ArrayList();
			actives = new ArrayList();
		}
		// Adds a full POOL_SIZE batch only when the pool holds fewer rows than that.
		if (pool.Count < POOL_SIZE)
		{
			for (int i = 0; i < POOL_SIZE; i++)
			{
				pool.Add(MakeInstance());
			}
		}
	}

	public void HideUI()
	{
		gameObject.SetActive(false);
		// Parks the row under the AssetManager, off the scroll canvas. The Contains checks keep a
		// row that is hidden twice from entering the pool twice.
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		if (actives.Contains(this))
			actives.Remove(this);
		
		if (!pool.Contains(this))
			pool.Add(this);
	}

	public static void Cleanup()
	{
		if (actives == null)
		{
			return;
		}

		while (actives.Count > 0)
		{
			UnclaimedRewardItem entity = (UnclaimedRewardItem)actives[0];
			// The row is removed before HideUI runs, so HideUI's own removal finds nothing. Rows
			// already destroyed compare equal to null under Unity and are skipped.
			actives.RemoveAt(0);
			if (entity == null || entity.gameObject == null)
			{
				continue;
			}
			entity.HideUI();
		}
	}

	public static void DestroyPool()
	{
		if (pool == null)
		{
			return;
		}
		// Destroys only idle rows; rows still in actives are left alone.
		while (pool.Count > 0)
		{
			UnclaimedRewardItem entity = (UnclaimedRewardItem)pool[0];
			pool.RemoveAt(0);
			Destroy(entity.gameObject);
		}
	}
}
