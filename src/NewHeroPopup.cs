/*
 * Shows a full-screen reward popup for either a hero (name, rarity styling, level and an XP
 * progress bar) or a resource reward. Instances are recycled through the static pool and actives
 * lists, which InitPool must create before GetInstance runs. A caller takes an instance with
 * GetInstance, fills it with SetHeroID, then calls Show with a callback. OnNext (or Cleanup for
 * everything still active) returns the instance to the pool. Because instances are reused, any
 * field that a given path does not set keeps its value from the previous use.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class NewHeroPopup : MonoBehaviour {

	public const int POOL_SIZE = 1;
	/// <summary>
	/// Idle instances ready for GetInstance; it is null until InitPool runs.
	/// </summary>
	public static ArrayList pool;
	/// <summary>
	/// Instances handed out by GetInstance and not yet returned by HideUI; Cleanup walks this list.
	/// </summary>
	public static ArrayList actives;

	public Image halo;
	public Image starBg;
	public Image heroFrame;
	public Image heroPortrait;

    public Text rarityText;
	public Text heroNameText;
	public Text heroLevelText;
	public Text xpText;
	public Image xpFillBar;
	public Text levelUpTextLabel;

	public GameObject levelUpBar;

	public Animator animator;

	public delegate void OnNextCallback();
	OnNextCallback onNextCallback;

	private void OnCreate() {
		DontDestroyOnLoad(this.gameObject);
	}

	/// <summary>
	/// Used for the six ordinary resource IDs; it gives every resource the rarity-1 frame and
	/// common styling. An ID without a case keeps whatever portrait the pooled popup showed last.
	/// </summary>
	private void SetResourceID(int resourceID) {
		AssetManager am = AssetManager.GetInstance();

		this.heroNameText.text = HeroDetailsItem.GetResourceName(resourceID).ToUpper();
		this.rarityText.text = "FREE RESOURCES";

		this.heroFrame.sprite = HeroDB.GetHeroFrame(1);

		switch (resourceID) {
			case HeroDetailsItem.RESOURCE_FOOD:
				this.heroPortrait.sprite = am.resourceFoodPhoto;
				break;

			case HeroDetailsItem.RESOURCE_MATERIALS:
				this.heroPortrait.sprite = am.resourceMaterialsPhoto;
				break;

			case HeroDetailsItem.RESOURCE_BLUE_RADIO:
				this.heroPortrait.sprite = am.resourceBlueRadioPhoto;
				break;

			case HeroDetailsItem.RESOURCE_GOLDEN_RADIO:
				this.heroPortrait.sprite = am.resourceGoldRadioPhoto;
				break;

			case HeroDetailsItem.RESOURCE_BASIC_RADIO:
				this.heroPortrait.sprite = am.resourceBasicRadioPhoto;
				break;

			case HeroDetailsItem.RESOURCE_3_GAS:
				this.heroPortrait.sprite = am.resourceGasPhoto;
				break;
		}

		// Hidden because resources have no level or XP. SetHeroID turns it back on for heroes.
		this.levelUpBar.SetActive(false);

		this.rarityText.color = SurvivorData.RARITY_COLOR_COMMON;

		halo.color = SurvivorData.RARITY_COLOR_COMMON;
		this.starBg.sprite = am.starBgCommon;
	}

	private void SetResourceDogTags(double qty) {
		AssetManager am = AssetManager.GetInstance();

		// The quantity comes in through SetHeroID's xpGained argument and is shown as a formatted
		// amount.
		this.heroNameText.text = MainThread.formatLongCurrency(qty) + " DOG TAGS";
		this.rarityText.text = "MINI-EVENT REWARD ITEMS";

		this.heroFrame.sprite = HeroDB.GetHeroFrame(1);
		this.heroPortrait.sprite = am.resourceDogTagsPhoto;

		this.levelUpBar.SetActive(false);

		this.rarityText.color = SurvivorData.RARITY_COLOR_COMMON;

		halo.color = SurvivorData.RARITY_COLOR_COMMON;
		this.starBg.sprite = am.starBgCommon;
	}

	/// <summary>
	/// Dispatches on the ID first: resource IDs bypass the hero lookup entirely, and for dog tags
	/// xpGained is the amount rather than XP.
	/// </summary>
	public void SetHeroID(int heroID, double xp, double xpGained) {
		HeroDB heroDb;
		AssetManager am;
		double heroLevel;
		double newLevel;
		double levelXP;
		double levelXPNext;
		double remXP;
		float fillRatio;
		double resultXP;

		switch (heroID) {
			case HeroDetailsItem.RESOURCE_FOOD:
			case HeroDetailsItem.RESOURCE_MATERIALS:
			case HeroDetailsItem.RESOURCE_BLUE_RADIO:
			case HeroDetailsItem.RESOURCE_GOLDEN_RADIO:
			case HeroDetailsItem.RESOURCE_BASIC_RADIO:
			case HeroDetailsItem.RESOURCE_3_GAS:
				SetResourceID(heroID);
				return;

			case HeroDetailsItem.RESOURCE_DOG_TAGS:
				SetResourceDogTags(xpGained);
				return;

			default:	break;
		}

		heroDb = HeroDB.GetInstance();
		am = AssetManager.GetInstance();

		HeroData heroData = heroDb.GetHeroData(heroID);

		// The bar is measured within the level held before the gain, so a gain that crosses into
		// the next level clamps the ratio to 1 and the remaining XP to 0.
		heroLevel = HeroData.GetHeroLevel(xp);
		newLevel = HeroData.GetHeroLevel(xp+xpGained);

        levelXP = 0d;
        // At level 0 these defaults give the range 0 to 1, so any positive total fills the bar and
        // the division never divides by zero.
        levelXPNext = 1d;

        if (heroLevel > 0) {
            levelXP = HeroData.GetXPNeeded(heroLevel);
            levelXPNext = HeroData.GetXPNeeded(heroLevel + 1);
		}

        resultXP = xp + xpGained;
		remXP = System.Math.Max(0, levelXPNext - (xp+xpGained));

        // Suppose GetXPNeeded gives 100 and 200 for the old level and the next one, with xp 120
        // and xpGained 30. The total is 150, remXP is 50 and the fill is (150-100)/(200-100)=0.5.
        // With a gain of 100 instead, the total is 220, remXP is 0 and the fill is clamped to 1.
        fillRatio = (float) System.Math.Min(1, ((xp+xpGained) - levelXP) / (levelXPNext - levelXP));

        this.heroNameText.text = heroData.name.ToUpper();
		this.rarityText.text = HeroDB.GetRarityName(heroData.rarity)+" Hero";

		this.heroFrame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
		this.heroPortrait.sprite = HeroDB.GetHeroPortrait(heroID);
        this.heroLevelText.text = ""+newLevel;

		if (remXP > 0) {
			this.xpText.text = "need "+remXP+" more";
		} else {
			this.xpText.text = "";
		}

		this.xpFillBar.fillAmount = fillRatio;

		// Reaching level 1 counts as unlocking the hero; any other level counts as a level-up.
		if (newLevel == 1) {
			this.levelUpTextLabel.text = "NEW HERO UNLOCKED!";
		} else {
			this.levelUpTextLabel.text = "LEVEL UP!";
		}

		// The label appears only when the bar is full, that is, when the total reached the next
		// level's threshold.
		this.levelUpTextLabel.gameObject.SetActive(fillRatio >= 1);
		
		this.levelUpBar.SetActive(true);

		// A rarity with no case here leaves the colours and background from the previous use of
		// this pooled instance.
		switch (heroData.rarity) {
			case HeroData.RARITY_COMMON:
			case HeroData.RARITY_RESOURCE:
				this.rarityText.color = SurvivorData.RARITY_COLOR_COMMON;

				halo.color = SurvivorData.RARITY_COLOR_COMMON;
				this.starBg.sprite = am.starBgCommon;

				break;

			case HeroData.RARITY_UNCOMMON:
				this.rarityText.color = SurvivorData.RARITY_COLOR_UNCOMMON;

				halo.color = SurvivorData.RARITY_COLOR_UNCOMMON;
				this.starBg.sprite = am.starBgUncommon;

				break;

			case HeroData.RARITY_RARE:
				this.rarityText.color = SurvivorData.RARITY_COLOR_RARE;

				halo.color = SurvivorData.RARITY_COLOR_RARE;
				this.starBg.sprite = am.starBgRare;

				break;

			case HeroData.RARITY_LEGENDARY:
				this.rarityText.color = SurvivorData.RARITY_COLOR_HEROIC;

				halo.color = SurvivorData.RARITY_COLOR_HEROIC;
				this.starBg.sprite = am.starBgHeroic;

				break;
		}
	}

	public void Show(OnNextCallback onNextCallback) {
		this.onNextCallback = onNextCallback;

		animator.Play("TokenRollShow");

		AssetManager.PlaySummonSFX();

		// Zero offsets make the popup's edges sit exactly on its anchors.
		RectTransform transform = base.gameObject.transform.GetComponent<RectTransform>();
		transform.offsetMin = new Vector2(0, 0);
		transform.offsetMax = new Vector2(0, 0);
	}

	/// <summary>
	/// HideUI runs before the callback, so this instance is already back in the pool and a callback
	/// that calls GetInstance may receive this same object.
	/// </summary>
	public void OnNext() {
		HideUI();

		AssetManager.PlayClickSFX();

		if (this.onNextCallback != null)
			this.onNextCallback();
	}

    public void HideUI()
    {
		// pool
		base.gameObject.SetActive(false);
		// Parks the hidden popup under the AssetManager object, where MakeInstance also places new
		// instances.
		base.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		// The Contains checks make the call harmless when repeated, for example when Cleanup has
		// already removed this popup from actives.
		if (actives.Contains(this))
			actives.Remove(this);

		if (!pool.Contains(this))
			pool.Add(this);
	}

	///
	/// STATIC FUNCTIONS
	///
	
	public static NewHeroPopup GetInstance() {
		// expand pool if need be
		if (pool.Count < 1)
			pool.Add(MakeInstance());

		// pluck away from pool
		NewHeroPopup result = (NewHeroPopup)pool[0];
		// The pool can be empty at this point only if InitPool never filled it; the check above
		// then creates one instance on demand.
		pool.Remove(result);
		actives.Add(result);

		// return what we got.
		return result;
	}

	/// <summary>
	/// New instances start inactive and parented to the AssetManager. They are not added to either
	/// list here; callers do that.
	/// </summary>
	public static NewHeroPopup MakeInstance() {
		AssetManager am = AssetManager.GetInstance();
		GameObject o = GameObject.Instantiate(am.newHeroPopupPrefab.gameObject);

		NewHeroPopup newHeroPopup = o.GetComponent<NewHeroPopup>();
		newHeroPopup.OnCreate();

		// pool
		newHeroPopup.gameObject.SetActive(false);
		newHeroPopup.gameObject.transform.SetParent(am.gameObject.transform);

		return newHeroPopup;
	}

	public static void InitPool() {
		if (pool == null) {
			pool = new ArrayList();
			actives = new ArrayList();
		}

		// This adds POOL_SIZE instances only when the pool is short. With POOL_SIZE 1, an empty
		// pool gets one instance and a non-empty pool gets none.
		if (pool.Count < POOL_SIZE) {
			for (int i = 0; i < POOL_SIZE; i++)
				pool.Add(MakeInstance());
		}
	}

	public static void Cleanup() {
		if (actives == null)
			return;

		while (actives.Count > 0) {
			NewHeroPopup pop = (NewHeroPopup)actives[0];
			actives.RemoveAt(0);
			// Unity's null comparison also catches popups whose objects were destroyed, so they
			// are dropped instead of being hidden.
			if (pop == null || pop.gameObject == null)
				continue;

			pop.HideUI();
		}
	}

}
