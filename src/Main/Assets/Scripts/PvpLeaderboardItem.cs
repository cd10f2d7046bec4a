/*
 * Fills one pooled PVP leaderboard row from a colon-separated entry string and a table of rank
 * thresholds, and manages a static pool of these rows. InitPool must run before GetInstance,
 * because it creates both static lists. GetInstance moves a row from pool to actives, and HideUI
 * or Cleanup moves it back. Rows are parented under the AssetManager and survive scene loads.
 * DestroyPool destroys only rows currently in the pool, not active ones.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

public class PvpLeaderboardItem : MonoBehaviour
{
	public const int POOL_SIZE = 6;
	
	public static ArrayList pool;
	public static ArrayList actives;

	public Image portrait;
	public Image frame;
	public Image levelBg;
	public Text levelText;
	public Text usernameText;
	public Text pointsText;
	public Image pointsFillBar;
	public Image pointsIcon;
	public Text tierText;

	public int userID;

	/// <summary>
	/// Not a Unity message; MakeInstance calls it right after instantiating the prefab.
	/// </summary>
	void OnCreate()
	{
		DontDestroyOnLoad(gameObject);
		
		Init();
	}
	
	private void Init()
	{
	
	}
	
	private void Reset()
	{
	
	}

	public void SetData(string data, JSONClass progressRanks)
	{
		string[] arr = data.Split(Char.Parse(":"));

		// A five-field entry has the fixed prefix prepended and is split again, so the hero and
		// power fields can be parsed.
		if(arr.Length == 5)
		{
			data = "1000:1000:1:1:2:1:3:1:4:1" + data;
			arr = data.Split(Char.Parse(":"));
		}

		double attackPower = Double.Parse(arr[0]);
		double spyPower = Double.Parse(arr[1]);

		int heroID = int.Parse(arr[2]);
		int level = int.Parse(arr[3]);

		int heroID2 = int.Parse(arr[4]);
		int level2 = int.Parse(arr[5]);

		int heroID3 = int.Parse(arr[6]);
		int level3 = int.Parse(arr[7]);

		int heroID4 = int.Parse(arr[8]);
		int level4 = int.Parse(arr[9]);

		string username = arr[10];

		if(username.Equals(string.Empty))
		{
			username = "Incognito";
		}

		int battlePoints = int.Parse(arr[11]);
		int rank = int.Parse(arr[12]) + 1;
		userID = int.Parse(arr[13]);

		// Out-of-range hero IDs and levels from the server are clamped so the hero lookups below
		// get a valid ID.
		if(heroID < 1)
		{
			heroID = 1;
		}

		if(level < 1)
		{
			level = 1;
		}
		else if(level > HeroData.MAX_LEVEL)
		{
			level = HeroData.MAX_LEVEL;
		}

		HeroDB heroDB = HeroDB.GetInstance();
		HeroData heroData = heroDB.GetHeroData(heroID);

		portrait.sprite = HeroDB.GetHeroPortrait(heroID);
		frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		levelBg.sprite = HeroDB.GetHeroLevelBg(heroData.rarity);
		levelText.text = "" + level;

		usernameText.text = "#" + rank + ". " + username.ToUpper();

		pointsText.text = "" + MainThread.formatLongCurrency(battlePoints) + " POINTS";

		//find the first rank above the current points
		int idx = 1;
		int prevRank = 0;
		int currentRank = int.Parse(progressRanks["r0"]);
		int highestRank = 0;

		for(int a = 0; a < progressRanks.Count; a++){
			int r = int.Parse(progressRanks["r" + a].Value);
			highestRank = r;

			if(battlePoints < r)
			{
				if(a > 0)
				{
					prevRank = int.Parse(progressRanks["r" + (a-1)].Value);
				}

				currentRank = r;
				idx = a + 1;
				break;
			}
		}

		//past the highest rank
		if(battlePoints >= highestRank)
		{
			prevRank = highestRank;
			currentRank = highestRank + 1000;
			idx = progressRanks.Count;
		}

		pointsFillBar.fillAmount = Math.Max(0.35f, (1f * (battlePoints-prevRank)) / (currentRank-prevRank));
		tierText.text = TeamData.GetPvpTierTitle(idx);
	}

	public static PvpLeaderboardItem GetInstance()
	{
		// An empty pool grows by one row on demand, so callers never get null once InitPool has
		// run.
		if(pool.Count < 1)
		{
			pool.Add(MakeInstance());
		}
		
		PvpLeaderboardItem pvpLeaderboardItem = (PvpLeaderboardItem)pool[0];
		pool.Remove(pvpLeaderboardItem);
		actives.Add(pvpLeaderboardItem);
		
		return pvpLeaderboardItem;
	}
	
	public static PvpLeaderboardItem MakeInstance()
	{      
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject instance = GameObject.Instantiate(assetManager.pvpLeaderboardItemPrefab.gameObject);
		PvpLeaderboardItem pvpLeaderboardItem = instance.GetComponent<PvpLeaderboardItem>();
		pvpLeaderboardItem.OnCreate();
		pvpLeaderboardItem.gameObject.SetActive(false);
		pvpLeaderboardItem.gameObject.transform.parent = assetManager.transform;
		return pvpLeaderboardItem;
	}

	public static void InitPool()
	{
		if(pool == null)
		{
			pool = new ArrayList();
			actives = new ArrayList();
		}		
		
		// A partly filled pool gets POOL_SIZE more rows, not just the shortfall, so 3 pooled rows
		// become 9.
		if(pool.Count < POOL_SIZE)
		{
			for(int ctr = 0; ctr < POOL_SIZE; ctr++)
			{
				pool.Add(MakeInstance());
			}
		}
	}

	public void HideUI()
	{
		gameObject.SetActive(false);
		gameObject.transform.parent = AssetManager.GetInstance().gameObject.transform;
		
		if(actives.Contains(this))
		{
			actives.Remove(this);
		}
		
		if(!pool.Contains(this))
		{
			pool.Add(this);
		}
	}
	
	/// <summary>
	/// Null or destroyed rows are dropped from actives without being returned to the pool.
	/// </summary>
	public static void Cleanup()
	{
		if(actives == null)
		{
			return;
		}

		while(actives.Count > 0)
		{
			PvpLeaderboardItem pvpLeaderboardItem = (PvpLeaderboardItem)actives[0];
			actives.RemoveAt(0);
			
			if(pvpLeaderboardItem == null || pvpLeaderboardItem.gameObject == null)
			{
				continue;
			}
			
			pvpLeaderboardItem.Reset();
			pvpLeaderboardItem.HideUI();
		}
	}
	
	public static void DestroyPool()
	{		
		if(pool == null)
		{
			return;
		}
		
		while(pool.Count > 0)
		{
			PvpLeaderboardItem pvpLeaderboardItem = (PvpLeaderboardItem)pool[0];
			pool.RemoveAt(0);
			Destroy(pvpLeaderboardItem.gameObject);
		}
	}
}
