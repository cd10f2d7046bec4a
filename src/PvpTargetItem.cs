/*
 * A pooled row for one PvP opponent. SetData splits a colon-separated record, fills the portrait,
 * name and points, and places the opponent in a points tier. Instances live in static pool and
 * actives lists that InitPool must create first, since GetInstance reads pool directly.
 * GetInstance moves an instance from pool to actives, HideUI moves it back under the AssetManager,
 * and Cleanup returns every active one. The recon button passes the stored record to the owning
 * target list.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class PvpTargetItem : MonoBehaviour
{
	/// <summary>
	/// Opponents with fewer wins than this keep the recon button visible.
	/// </summary>
	public const float WINS_PER_VICTORY = 3f;
	public const int POOL_SIZE = 6;
	/// <summary>
	/// Spare instances parked inactive under the AssetManager; actives holds the ones handed out.
	/// </summary>
	public static ArrayList pool;
	public static ArrayList actives;

	public PvpTargetListScript targetList;

	public Image portrait;
	public Image frame;
	public Image levelBg;
	public Text levelText;
	public Text usernameText;
	public Text pointsText;
	public Image pointsFillBar;
	public Text tierText;
	public GameObject reconButton;
	public Image pointsIcon;

	private int userID;
	private string data;

	/// <summary>
	/// Called directly by MakeInstance; DontDestroyOnLoad keeps pooled rows across scene loads.
	/// </summary>
	void OnCreate()
	{
		DontDestroyOnLoad(gameObject);
		Init();
	}

	void Init()
	{
	}

	void Reset()
	{
	}

	/// <summary>
	/// Expects at least 14 colon-separated fields: attack power, spy power, four hero id and level
	/// pairs, username, points, wins and user id. A shorter record or a non-numeric field throws.
	/// Only the first hero pair is shown, with the id raised to at least 1 and the level clamped to
	/// 1..HeroData.MAX_LEVEL.
	/// </summary>
	public void SetData(string data, SimpleJSON.JSONClass progressRanks)
	{
		this.data = data;
		string[] dataSplit = data.Split(new char[]{ ':' });
		double attackPower = double.Parse(dataSplit[0]);
		double spyPower = double.Parse(dataSplit[1]);
		int heroID = int.Parse(dataSplit[2]);
		int level = int.Parse(dataSplit[3]);
		int heroID2 = int.Parse(dataSplit[4]);
		int level2 = int.Parse(dataSplit[5]);
		int heroID3 = int.Parse(dataSplit[6]);
		int level3 = int.Parse(dataSplit[7]);
		int heroID4 = int.Parse(dataSplit[8]);
		int level4 = int.Parse(dataSplit[9]);
		string username = dataSplit[10];
		int points = int.Parse(dataSplit[11]);
		float wins = int.Parse(dataSplit[12]); // only used for recon button display
		userID = int.Parse(dataSplit[13]);
		if (heroID < 1)
			heroID = 1;
		if (level < 1)
			level = 1;
		else if (level > HeroData.MAX_LEVEL)
			level = HeroData.MAX_LEVEL;
		HeroDB heroDb = HeroDB.GetInstance();
		HeroData heroData = heroDb.GetHeroData(heroID);
		portrait.sprite = HeroDB.GetHeroPortrait(heroID);
		frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		levelBg.sprite = HeroDB.GetHeroLevelBg(heroData.rarity);
		levelText.text = "" + level;
		usernameText.text = username.ToUpper();
		pointsText.text = "" + MainThread.formatLongCurrency(points) + " POINTS";

		// Tier search: the first threshold r0, r1 and so on, read in order, that exceeds the
		// points gives the rank and the bar's range. With r0=100, r1=300 and 150 points, the rank
		// is 2 and the range is 100..300.
		int currentRank = progressRanks.Count + 1;
		int minPoints = 0;
		int maxPoints = points;
		for (int i = 0; i < progressRanks.Count; i++)
		{
			int progressPointsReq = int.Parse(progressRanks["r" + i].Value);
			if (points < progressPointsReq)
			{
				if (i > 0)
					minPoints = int.Parse(progressRanks["r" + (i - 1)].Value);
				maxPoints = progressPointsReq;
				currentRank = i + 1;
				break;
			}
		}

		// The fill never drops below 0.35: in the example, (150-100)/(300-100) = 0.25 is raised to
		// 0.35. Above every threshold the range is 0..points, which gives a full bar.
		pointsFillBar.fillAmount = Mathf.Max(0.35f, 1f * (points - minPoints) / (maxPoints - minPoints));
		tierText.text = TeamData.GetPvpTierTitle(currentRank);
		reconButton.SetActive(wins < WINS_PER_VICTORY);
	}

	/// <summary>
	/// Creates a new instance when the pool is empty, so it never returns null. The row comes back
	/// inactive and parented to the AssetManager until the caller places it.
	/// </summary>
	public static PvpTargetItem GetInstance()
	{
		if (pool.Count < 1)
			pool.Add(MakeInstance());

		PvpTargetItem instance = (PvpTargetItem)pool[0];
		pool.Remove(instance);
		actives.Add(instance);
		return instance;
	}

	public static PvpTargetItem MakeInstance()
	{
		AssetManager assetManager = AssetManager.GetInstance();
		GameObject obj = Instantiate(assetManager.pvpTargetItemPrefab.gameObject);
		PvpTargetItem instance = obj.GetComponent<PvpTargetItem>();
		instance.OnCreate();
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(assetManager.transform);
		return instance;
	}

	/// <summary>
	/// Creates both lists on the first call. When fewer than POOL_SIZE rows are pooled it adds a
	/// full batch of six, so four pooled rows become ten.
	/// </summary>
	public static void InitPool()
	{
		if (pool == null)
		{
			pool = new ArrayList();
			actives = new ArrayList();
		}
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
		gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		// The Contains checks make repeated HideUI calls harmless for the lists.
		if (actives.Contains(this))
			actives.Remove(this);
		if (!pool.Contains(this))
			pool.Add(this);
	}

	/// <summary>
	/// Removes each entry before hiding it, so the Remove inside HideUI finds nothing. Destroyed
	/// entries are dropped rather than pooled.
	/// </summary>
	public static void Cleanup()
	{
		if (actives == null)
			return;
		while (actives.Count > 0)
		{
			PvpTargetItem o = (PvpTargetItem)actives[0];
			actives.RemoveAt(0);
			if (o == null || o.gameObject == null)
			{
				continue;
			}
			o.Reset();
			o.HideUI();
		}
	}

	/// <summary>
	/// Destroys only pooled instances and leaves active ones untouched; call Cleanup first to
	/// include them.
	/// </summary>
	public static void DestroyPool()
	{
		if (pool == null)
			return;
		while (pool.Count > 0)
		{
			PvpTargetItem o = (PvpTargetItem)pool[0];
			pool.RemoveAt(0);
			GameObject.Destroy(o.gameObject);
		}
	}

	public void OnRecon()
	{
		targetList.Recon(data);
	}
}
