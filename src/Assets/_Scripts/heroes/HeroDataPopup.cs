/*
 * Shows one hero's portrait, rarity, level, XP progress, attack power, ability and flavor text in
 * a popup that scales in and out with a tween. Instances live in two static lists: pool holds
 * hidden, reusable ones and actives those handed out. InitPool must run before GetInstance, which
 * moves a popup from pool to actives and makes a new one if none is free. HideUI moves it back
 * after the close tween, Cleanup hides every active one, and DestroyPool destroys the pooled ones.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class HeroDataPopup : MonoBehaviour
{
    //Pooling parameters
    public const int POOL_SIZE = 1;
    /// <summary>
    /// Both lists are null until InitPool runs.
    /// </summary>
    public static ArrayList pool;
    public static ArrayList actives;

    //assembly
    public Image heroFrame;
    public Image heroPortrait;
    public Image heroWatermark;
    public Text rarityText;
    public Text heroNameText;
    public Text levelText;
    public Image levelBg;
    public Text xpText;
    public Image xpFillBar;
    public Text jobText;
    public Text attackPowerText;
    public Text abilityText;
    public Text flavorText;

    /// <summary>
    /// Set by SetHeroID; subclasses read both.
    /// </summary>
    protected int heroID;
    protected HeroData heroData;

    private BasicPopupCallback onCloseCallback;
    private TweenHandler tweenHandler;


    /// <summary>
    /// Called by MakeInstance right after instantiation, not by Unity.
    /// </summary>
    private void OnCreate()
    {
        // Kept across scene loads so pooled instances stay usable.
        DontDestroyOnLoad(this.gameObject);

        Init();
    }

    protected void Init()
    {
        // The guard lets OnCreate and Show both call this while keeping one handler.
        if (tweenHandler == null)
        {
            tweenHandler = new TweenHandler(this.gameObject);
        }
    }

    private void FixedUpdate()
    {
        if (tweenHandler != null)
        {
            tweenHandler.FixedUpdate();
        }
    }

    public void SetHeroID(int heroID)
    {
        this.heroID = heroID;

        MainThread mainThread = MainThread.GetInstance();
        AssetManager assetManager = AssetManager.GetInstance();

        heroData = HeroDB.GetInstance().GetHeroData(heroID);
        double xp = mainThread.GetHeroXp(heroID);
        // Level comes from the hero's stored XP; a level below 1 is shown as 1.
        double level = HeroData.GetHeroLevel(xp);

        heroFrame.sprite = HeroDB.GetHeroFrame(heroData.rarity);
        heroPortrait.sprite = HeroDB.GetHeroPortrait(heroID);
        heroWatermark.sprite = HeroDB.GetHeroPortraitInvade(heroID);

        rarityText.text = HeroDB.GetRarityName(heroData.rarity);

        heroNameText.text = heroData.name.ToUpper();
        heroPortrait.sprite = HeroDB.GetHeroPortrait(heroID);

        // Defaults for level 0: the bar spans 0 to 1 XP.
        double currentLevelXp = 0;
        double nextLevelXp = 1;

        if (level > 0)
        {
            currentLevelXp = HeroData.GetXPNeeded(level);
            nextLevelXp = HeroData.GetXPNeeded(level + 1);
        }

        if (level < 1)
        {
            level = 1;
        }

        levelText.text = "" + level;

        double remainingXp = System.Math.Max(0, nextLevelXp - xp);
        // Example: thresholds of 100 and 300 with 200 XP give a fill of 0.5 and the text
        // "100/200"; the fill is capped at 1.
        float fillPercentage = (float)System.Math.Min(1, (xp - currentLevelXp) / (nextLevelXp - currentLevelXp));

        // At or above max level only the total XP is shown.
        if (level >= HeroData.MAX_LEVEL)
        {
            xpText.text = "" + xp + " Found";
        }
        else
        {
            xpText.text = "" + (xp - currentLevelXp) + "/" + (nextLevelXp - currentLevelXp);
        }

        xpFillBar.fillAmount = fillPercentage;

        levelBg.sprite = HeroDB.GetHeroLevelBg(heroData.rarity);

        // Resource and common share one color and legendary uses the heroic color; any other
        // rarity keeps the text's existing color.
        switch (heroData.rarity)
        {
            case HeroData.RARITY_RESOURCE:
            case HeroData.RARITY_COMMON:
                rarityText.color = SurvivorData.RARITY_COLOR_COMMON;
                break;
            case HeroData.RARITY_UNCOMMON:
                rarityText.color = SurvivorData.RARITY_COLOR_UNCOMMON;
                break;
            case HeroData.RARITY_RARE:
                rarityText.color = SurvivorData.RARITY_COLOR_RARE;
                break;
            case HeroData.RARITY_LEGENDARY:
                rarityText.color = SurvivorData.RARITY_COLOR_HEROIC;
                break;
        }

        jobText.text = heroData.job.ToUpper();
        // With no XP the attack power is computed for 1 XP; the result is multiplied by 100 for
        // the percent label.
        if (xp > 0)
        {
            attackPowerText.text = "+" + MainThread.formatLongCurrency(heroData.GetAttackPower(xp) * 100) + "%";
        }
        else
        {
            attackPowerText.text = "+" + MainThread.formatLongCurrency(heroData.GetAttackPower(1) * 100) + "%";
        }
        // Ability name and description use the level after it was raised to at least 1.
        abilityText.text = "HEROIC POWER: <color=#FFFFFF>" + heroData.GetAbilityName(level).ToUpper() + "</color>" + "\n" + "    <color=#9999FF>" + heroData.GetAbilityDescription(level) + "</color>";

        flavorText.text = "     " + heroData.flavorText;
    }

    public void Show(BasicPopupCallback onCloseCallback)
    {
        // Init also covers instances that were not built through MakeInstance.
        Init();

        this.onCloseCallback = onCloseCallback;

        RectTransform rt = this.gameObject.GetComponent<RectTransform>();
        // Zero offsets stretch the popup over its whole parent.
        rt.offsetMax = new Vector2(0, 0);
        rt.offsetMin = new Vector2(0, 0);

        tweenHandler.transition = 4;
        tweenHandler.SetScale(0, 0, 0);
        // Grows from zero to full size over 0.25 seconds.
        tweenHandler.SetTargetScale(1, 1, 1, 0.25f);

        this.gameObject.SetActive(true);
    }

	public void OnClose()
	{
		AssetManager.PlayClickSFX();

		// The callback runs at once, before the shrink tween; HideUI runs only when the tween
		// finishes.
		if (onCloseCallback != null)
		{
			onCloseCallback();
		}
		
		tweenHandler.transition = 2;
        tweenHandler.SetTargetScale(0, 0, 0, 0.25f);
        tweenHandler.onCompleteCallback = HideUI;
    }

    //Popup pool management
    public static HeroDataPopup GetInstance()
    {
        // InitPool must have run, since pool is null until then; an empty pool grows by one
        // instead of failing.
        if (pool.Count < 1)
        {
            pool.Add(MakeInstance());
        }

        HeroDataPopup popup = (HeroDataPopup)pool[0];
        pool.Remove(popup);
        actives.Add(popup);

        return popup;
    }

    public static HeroDataPopup MakeInstance()
    {
        AssetManager assetManager = AssetManager.GetInstance();

        GameObject root = Instantiate(assetManager.heroDataPopupPrefab.gameObject);
        HeroDataPopup script = root.GetComponent<HeroDataPopup>();

        script.OnCreate();

        script.gameObject.SetActive(false);
        // Parked under AssetManager while unused.
        script.gameObject.transform.SetParent(assetManager.transform);

        return script;
    }

    public static void InitPool()
    {
        if (pool == null)
        {
            pool = new ArrayList();
            actives = new ArrayList();
        }

        // Only an under-filled pool is topped up; with POOL_SIZE 1, an empty pool gets one popup.
        if (pool.Count < POOL_SIZE)
        {
            for (int i = 0; i < POOL_SIZE; i++)
            {
                pool.Add(MakeInstance());
            }
        }
    }

	/// <summary>
	/// Virtual so HeroAssignPopup can replace it; this version also moves the popup from actives
	/// back to pool, and the Contains checks keep both lists free of duplicates.
	/// </summary>
	public virtual void HideUI()
	{
        this.gameObject.SetActive(false);
        this.gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

		if (actives.Contains(this))
        {
            actives.Remove(this);
        }

        if (!pool.Contains(this))
        {
            pool.Add(this);
        }
    }
    public static void Cleanup()
    {
        if (actives == null)
        {
            return;
        }

        while (actives.Count > 0)
        {
            HeroDataPopup script = (HeroDataPopup)actives[0];
            // Removed before HideUI, so HideUI finds nothing left to remove; each pass shrinks the
            // list, so the loop ends.
            actives.RemoveAt(0);
            // Entries whose objects were destroyed are dropped without being pooled.
            if (script == null || script.gameObject == null)
            {
                continue;
            }

            script.HideUI();
        }
    }

    public static void DestroyPool()
    {
        if (pool == null)
        {
            return;
        }

        // Only pooled popups are destroyed; active ones are left, and pool stays an empty,
        // non-null list.
        while (pool.Count > 0)
        {
            HeroDataPopup script = (HeroDataPopup)pool[0];
            pool.RemoveAt(0);
            Destroy(script.gameObject);
        }
    }

    /// <summary>
    /// Callback type Show stores and OnClose invokes.
    /// </summary>
    public delegate void BasicPopupCallback();
}
