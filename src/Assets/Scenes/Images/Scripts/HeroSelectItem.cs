/*
 * Shows a pooled grid tile for one hero with its portrait, level, XP progress and attack-power
 * bonus. Tapping it opens the assign popup. The pool works like the other hero tiles: InitPool
 * first, GetInstance to take a tile, HideUI or Cleanup to return it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class HeroSelectItem : MonoBehaviour
{
	public const int POOL_SIZE = 16;

	public static ArrayList pool;
	public static ArrayList actives;

	public int heroID;

	public Image portrait;
	public Image frame;
	public GameObject apIcon;
	public Text apText;
	public Text xpText;
	public Image xpFillBar;
	public Image levelBg;
	public Text levelText;

	public GameObject lockIcon;

	public HeroAssignPopup heroAssignPopup;

	void OnCreate()
	{
		DontDestroyOnLoad(this.gameObject);
	}
	
	public void SetHeroID(int heroID)
	{
		this.heroID = heroID;

		MainThread mainThread = MainThread.GetInstance();
		HeroData heroData = HeroDB.GetInstance().GetHeroData(heroID);
		portrait.sprite = HeroDB.GetHeroPortrait(heroID);
		frame.sprite = HeroDB.GetHeroFrame(heroData.rarity);

		levelBg.sprite = HeroDB.GetHeroLevelBg(heroData.rarity);

		double hero_xp = mainThread.GetHeroXp(heroID);
		double level = HeroData.GetHeroLevel(hero_xp);
		
		double start_xp = 0;
		double end_xp = 1;
		// Below level 1 the progress range is 0 to 1 and the level shows as 1.
		if (level > 0) {
			start_xp = HeroData.GetXPNeeded(level);
			end_xp = HeroData.GetXPNeeded(level + 1);
		}
		if (level < 1) {
			level = 1;
		}
		
		levelText.text = "" + level;
		
		double xp = System.Math.Max(0, end_xp - hero_xp);
		// The fraction of the way from the current level's XP to the next, capped at 1: start 100,
		// end 300 and xp 200 give 0.5.
		float fillValue = (float)System.Math.Min(1, (hero_xp - start_xp) / (end_xp - start_xp));

		// At max level the total XP is shown instead of a progress ratio.
		if (level >= HeroData.MAX_LEVEL) {
			xpText.text = "" + hero_xp + " Found";
		} else {
			xpText.text = "" + (hero_xp - start_xp) + "/" + (end_xp - start_xp);
		}
		
		xpFillBar.fillAmount = fillValue;

		// Heroes with no XP show the bonus for 1 XP; the fraction is shown as a percentage, so
		// 0.15 is formatted from 15.
		if (hero_xp > 0) {
			apText.text = "+" + MainThread.formatLongCurrency(heroData.GetAttackPower(hero_xp) * 100) + "%";
		} else {
			apText.text = "+" + MainThread.formatLongCurrency(heroData.GetAttackPower(1) * 100) + "%";
		}
	}

	public void OnTap()
	{
		ShowHeroData();
		AssetManager.PlayClickAltSFX();
	}

	void ShowHeroData()
	{
		heroAssignPopup.SetHeroID(heroID);
		heroAssignPopup.Show(null);
		heroAssignPopup.gameObject.SetActive(true);
	}
	
	public void HideUI()
	{
		this.gameObject.SetActive(false);
		this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);
		
		if (actives.Contains(this)) {
			actives.Remove(this);
		}
		
		if (pool.Contains(this) == false) {
			pool.Add(this);
		}
	}
	
	/// <summary>
	/// Same behaviour as HeroDetailsItem.GetInstance: an empty pool makes a new instance, so a tile
	/// is always returned after InitPool.
	/// </summary>
	public static HeroSelectItem GetInstance()
	{
		if (pool.Count < 1) {
			pool.Add(MakeInstance());
		}
		
		HeroSelectItem instance = (HeroSelectItem)pool[0];
		pool.Remove(instance);
		actives.Add(instance);
		return instance;
	}
	
	public static HeroSelectItem MakeInstance()
	{
		AssetManager asset = AssetManager.GetInstance();
		GameObject instanceObj = GameObject.Instantiate(asset.heroSelectItemPrefab.gameObject);
		HeroSelectItem instance = instanceObj.GetComponent<HeroSelectItem>();
		instance.OnCreate();
		
		instance.gameObject.SetActive(false);
		instance.gameObject.transform.SetParent(asset.gameObject.transform);
		return instance;
	}
	
	public static void InitPool()
	{
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}
		
		if (pool.Count < POOL_SIZE) {
			for(int i = 0; i < POOL_SIZE; i ++) {
				pool.Add(MakeInstance());
			}
		}
	}
	
	public static void Cleanup()
	{
		if (actives == null) {
			return;
		}
		
		while (actives.Count > 0) {
			HeroSelectItem temp = (HeroSelectItem)actives[0];
			actives.RemoveAt(0);
			
			if (temp == null || temp.gameObject == null) {
				continue;
			}
			
			temp.HideUI();
		}
	}

}
