/*
 * Draws one survivor row in the survivor upgrade list and buys levels for that survivor with food.
 * SetSurvivorData stores the row number and survivor and calls Refresh, which reads the level,
 * room cap, food and panel multiplier from MainThread to fill texts, colors, cost and the upgrade
 * button state. PurchaseUpgrade buys as many levels as the multiplier asks for and food allows,
 * then updates MainThread and flashes a fader. Rows are pooled in static lists: InitPool fills the
 * pool, GetInstance moves a row to actives, HideUI returns it, Cleanup returns all actives and
 * DestroyPool destroys idle rows.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class UpgradeSurvivorMenuItem : MonoBehaviour 
{
    /// <summary>
    /// Number of rows InitPool creates in one batch.
    /// </summary>
    public const int POOL_SIZE = 12;
    public static Color NAME_COLOR_NORMAL = new Color(0f, 1f, 1f, 1f);
    public static Color NAME_COLOR_UNKNOWN = new Color(0.35f, 0.35f, 0.35f, 1f);

    public static Color MATERIALS_COLOR_NORMAL = MathLibrary.HexToColor("00A0FFFF");
    public static Color MATERIALS_COLOR_BOOSTED = new Color(0f, 1f, 0f, 1f);

    public static Color FOOD_COLOR_NORMAL = MathLibrary.HexToColor("FF8400FF");
    public static Color FOOD_COLOR_BOOSTED = new Color(0f, 1f, 0f, 1f);

    public static Color AP_COLOR_NORMAL = MathLibrary.HexToColor("99D9EAFF");
    public static Color SP_COLOR_NORMAL = MathLibrary.HexToColor("EEE246FF");

    public static Color LEVELUP_COLOR_NORMAL = MathLibrary.HexToColor("25C254FF");

    public static Color MONSTER_COLOR_NORMAL = MathLibrary.HexToColor("ACA2ACFF");

    public static Color STORAGE_COLOR_NORMAL = MathLibrary.HexToColor("B9824CFF");

    public Image portraitFrame;
    public Image portraitFace;
    public Image portraitHair;
    public Image classIcon;
    public Text classText;
    public Text survivorNameText;
    public Image bar;
    public Text foodText;
    public Image materialIcon;
    public Text materialText;
    public Text attackPowerText;
    public Image spyPowerIcon;
    public Text spyPowerText;
    public Text levelText;
    public Text costText;
    public Image upgradeButton;
    public Sprite upgradeButtonOn;
    public Sprite upgradeButtonOff;
    public Sprite upgradeButtonMid;
    public GameObject fader;
    public GameObject perkBar;
    public Image perkProgressBar;
    public GameObject noticeBadge;

    private int cost;
    /// <summary>
    /// Row number shown before the name. The panel passes list positions starting at 1.
    /// </summary>
    private int index;

    private MainThread mainThread;
    private SurvivorData survivorData;

    /// <summary>
    /// Drives the fader's alpha. OnCreate creates it and FixedUpdate ticks it.
    /// </summary>
    private TweenHandler faderTweenHandler;

    /// <summary>
    /// Called from MakeInstance right after the prefab is instantiated. It also sets mainThread,
    /// which Refresh and PurchaseUpgrade need.
    /// </summary>
    private void OnCreate()
    {
        // Keeps pooled rows alive across scene loads. Idle rows sit under the AssetManager.
        DontDestroyOnLoad(gameObject);

        faderTweenHandler = new TweenHandler(fader);
        faderTweenHandler.SetAlpha(0f);

        Init();
    }

    private void FixedUpdate()
    {
        // Covers frames before OnCreate has made the handler.
        if (faderTweenHandler != null)
        {
            faderTweenHandler.FixedUpdate();
        }
    }

    private void Init()
    {
        mainThread = MainThread.GetInstance();
    }

    public void SetSurvivorData(int index, SurvivorData data)
    {
        this.index = index;
        this.survivorData = data;

        Refresh();
    }

    /// <summary>
    /// Stops any fader tween before Cleanup sends the row back to the pool.
    /// </summary>
    private void Reset()
    {
        faderTweenHandler.Stop();
    }

    public void Refresh()
    {
        // Needs OnCreate and SetSurvivorData to have run first, since it reads mainThread and
        // survivorData.
        int roomID = mainThread.GetCurrentRoomID();
        RoomData roomData = mainThread.GetRoomData(roomID);

        //Cache these values in case we need them without create new strings
        string survivorID = survivorData.survivorID;
        int survivorLevel = mainThread.GetSurvivorLevel(survivorData.survivorID);

        //Cost to +1
        double addOneCost = survivorData.GetCost(survivorLevel, roomID, 1);

        //Cost for NEXT selected times
        double purchaseCost = 0;

        //Next perk level requirement
        int perkNextLevel = survivorData.GetNextPerkLevelReq();
        int perkLastLevel = survivorData.GetLastPerkLevelReq();

        // -1 is the PERK setting of the panel toggle. Other values are level counts such as 5 or
        // 25.
        int multiplier = mainThread.GetUpgradePanelMultiplier();

        //Cost for MULTIPLIER
        if (multiplier == -1)
        {
            purchaseCost = addOneCost;
        }
        else
        {
            purchaseCost = survivorData.GetCost(survivorLevel, roomID, multiplier);
        }

        // In PERK mode, the price covers the levels up to the next perk: at level 7 with the next
        // perk at 10, it is GetCost(7, room, 3). An unowned survivor is priced for one level, and
        // 100 levels are priced when no perk remains.
        if (multiplier == -1)
        {
            if (survivorLevel < 1)
            {
                purchaseCost = addOneCost;
            }
            else if (perkNextLevel != int.MaxValue)
            {
                purchaseCost = survivorData.GetCost(survivorLevel, roomID, (perkNextLevel - survivorLevel));
            }
            else
            {
                purchaseCost = survivorData.GetCost(survivorLevel, roomID, 100);
            }
        }
        else
        {
            purchaseCost = survivorData.GetCost(survivorLevel, roomID, multiplier);
        }

        double food = mainThread.GetFood();

        portraitFrame.sprite = survivorData.GetFrameSprite();
        portraitHair.sprite = survivorData.GetHairSprite();
        portraitFace.sprite = survivorData.GetFaceSprite();

        //Protagonist

        if (survivorData.classID == 0)//< First one is protagonist
        {
            survivorNameText.color = SurvivorData.NAME_COLOR_LEADER;
            bar.color = SurvivorData.NAME_COLOR_LEADER;
        }
        else
        {
            survivorNameText.color = survivorData.GetNameColor();
            bar.color = survivorData.GetRarityColor();
        }

        // With index 3, the upper-cased name is prefixed with "3. ".
        survivorNameText.text = index + ". " + survivorData.GetName().ToUpper();

        classIcon.sprite = survivorData.GetClassIcon();
        classText.text = survivorData.GetClassName();
        classText.color = survivorData.GetClassColor();

        levelText.gameObject.SetActive(true);
        levelText.text = "Lv." + survivorLevel;

        bool canAfford = food >= addOneCost;

        // The protagonist earns food per tap and shows no material income or spy power. Other
        // survivors show per-minute rates. While a boost is active, both kinds of rate are
        // multiplied by the boost factor.
        if (survivorData.classID == 0)//< First one is protagonist
        {
            materialIcon.gameObject.SetActive(false);

            if (mainThread.IsBoosted())
            {
                foodText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetLeaderFoodPerTap(survivorID) * mainThread.GetBoostMultiplier()) + "/tap";
                foodText.color = FOOD_COLOR_BOOSTED;
            }
            else
            {
                foodText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetLeaderFoodPerTap(survivorID)) + "/tap";
                foodText.color = FOOD_COLOR_NORMAL;
            }

            spyPowerIcon.gameObject.SetActive(false);
        }
        else
        {
            materialIcon.gameObject.SetActive(true);

            if (mainThread.IsBoosted())
            {
                foodText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorFoodPerMinute(survivorID) * mainThread.GetBoostMultiplier()) + "/min";
                foodText.color = FOOD_COLOR_BOOSTED;

                materialText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorMaterialPerMinute(survivorID) * mainThread.GetBoostMultiplier()) + "/min";
                materialText.color = MATERIALS_COLOR_BOOSTED;
            }
            else
            {
                foodText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorFoodPerMinute(survivorID)) + "/min";
                foodText.color = FOOD_COLOR_NORMAL;

                materialText.text = "+" + MainThread.formatTinyCurrency(mainThread.GetSurvivorMaterialPerMinute(survivorID)) + "/min";
                materialText.color = MATERIALS_COLOR_NORMAL;
            }

            // Only class 4 survivors show spy power.
            if (survivorData.classID == 4)
            {
                spyPowerIcon.gameObject.SetActive(true);

                spyPowerText.text = "" + MainThread.formatTinyCurrency(mainThread.GetSurvivorSpyPower(survivorID));
            }
            else
            {
                spyPowerIcon.gameObject.SetActive(false);
            }
        }

        attackPowerText.text = "" + MainThread.formatTinyCurrency(mainThread.GetSurvivorAttackPower(survivorID));

        costText.text = MainThread.formatShortCurrency(purchaseCost);

        //Max
        if (survivorLevel >= roomData.GetMaxSurvivorLevel())
        {
            upgradeButton.sprite = upgradeButtonOff;

            costText.text = "MAX";
        }
        else if (food >= purchaseCost)
        {
            upgradeButton.sprite = upgradeButtonOn;
        }
        else if (food >= addOneCost)
        {
            upgradeButton.sprite = upgradeButtonMid;
        }
        else
        {
            upgradeButton.sprite = upgradeButtonOff;
        }

        noticeBadge.SetActive(false);

        // GetNextPerkLevelReq returns int.MaxValue when no perk remains, and then the bar is
        // hidden. Otherwise the fill is the progress from the last perk level to the next: last
        // 10, next 25 and level 16 give 6 / 15 = 0.4, clamped to 0..1.
        if (perkNextLevel != int.MaxValue)
        {
            float fillRatio = (1f * (survivorLevel - perkLastLevel) / (perkNextLevel - perkLastLevel));

            perkProgressBar.fillAmount = Mathf.Max(0f, Mathf.Min(1f, fillRatio));

            perkBar.gameObject.SetActive(true);
        }
        else
        {
            perkBar.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Reports the badge state last set by Refresh.
    /// </summary>
    public bool HasNotice()
    {
        return noticeBadge.activeSelf;
    }

    /// <summary>
    /// Buys levels one at a time at GetCost(level, room, 1). It stops at the room cap, at the
    /// chosen count, or at the first level that food cannot cover, and deducts the summed cost
    /// once.
    /// </summary>
    public void PurchaseUpgrade()
    {
        bool bUpgraded = false;

        double food = mainThread.GetFood();

        double total = 0;
        int totalUpgraded = 0;

        int multiplier = mainThread.GetUpgradePanelMultiplier();
        double multiplierCost = multiplier;

        string survivorID = survivorData.survivorID;
        int level = mainThread.GetSurvivorLevel(survivorID);
        int nextPerk = survivorData.GetNextPerkLevelReq();

        int roomID = mainThread.GetCurrentRoomID();
        RoomData roomData = mainThread.GetRoomData(roomID);
        double maxLevel = roomData.GetMaxSurvivorLevel();

        // At the cap, only the click sound plays and nothing is bought.
        if (level >= maxLevel)
        {
            AssetManager.PlayClickAltSFX();

            return;
        }

        // In PERK mode, an unowned survivor gets one level, 100 levels are bought when no perk
        // remains, and otherwise the levels up to the next perk.
        if (multiplierCost == -1)
        {
            if (level < 1)
            {
                multiplierCost = 1;
            }
            else if (nextPerk >= int.MaxValue)
            {
                multiplierCost = 100;
            }
            else
            {
                multiplierCost = nextPerk - level;
            }
        }

        // Clamps the count so the purchase never passes the cap: level 95, cap 100 and count 25
        // give 5.
        if (level + multiplierCost > maxLevel)
        {
            multiplierCost = maxLevel - level;
        }

        // Each step is priced from the level already raised by earlier steps. With food 100 and
        // steps costing 30, 40 and 50, two levels are bought for 70 and the loop stops.
        for (int i = 0; i < multiplierCost; ++i)
        {
            double nextLevelCost = survivorData.GetCost(level, roomID, 1);

            if (nextLevelCost + total > food)
            {
                break;
            }

            bUpgraded = true;

            level++;
            totalUpgraded++;
            total += nextLevelCost;
        }

        if (bUpgraded)
        {
            AssetManager.PlayBuySFX();

            // Order: pay, add totalUpgraded levels, recalculate, flash, then refresh the current
            // room if there is one.
            mainThread.AddFood(-total);

            mainThread.UpgradeSurvivor(survivorID, totalUpgraded);

            mainThread.Recalculate(false);

            FlashFader();

            if (mainThread.GetCurrentRoom() != null)
            {
                mainThread.GetCurrentRoom().Refresh();
            }
        }

    }

    private void FlashFader()
    {
        // Fades the overlay to half alpha over 0.15. When that completes, HideFader fades it back
        // to 0.
        faderTweenHandler.SetTargetAlpha(0.5f, 0.15f);
        faderTweenHandler.onCompleteCallback = HideFader;
    }

    private void HideFader()
    {
        faderTweenHandler.SetTargetAlpha(0f, 0.15f);
    }

    public void OnShowDetails()
    {        
        AssetManager.PlayClickAltSFX();

        mainThread.GetCurrentRoom().ShowSurvivorDetails(survivorData);
    }

        //Pooling

    public static ArrayList pool;
    /// <summary>
    /// pool holds idle rows and actives holds the rows handed out. Both are null until InitPool
    /// runs, so GetInstance and HideUI need InitPool first.
    /// </summary>
    public static ArrayList actives;

    /// <summary>
    /// Takes the first pooled row, making one if the pool is empty, and moves it to actives. The
    /// caller positions and activates it.
    /// </summary>
    public static UpgradeSurvivorMenuItem GetInstance()
    {
        if (pool.Count < 1)
        {
            pool.Add(MakeInstance());
        }

        UpgradeSurvivorMenuItem ud = (UpgradeSurvivorMenuItem)pool[0];

        pool.Remove(ud);
        actives.Add(ud);

        return ud;
    }

    /// <summary>
    /// Instantiates the prefab held by the AssetManager, runs OnCreate, then leaves the row
    /// inactive under the AssetManager.
    /// </summary>
    public static UpgradeSurvivorMenuItem MakeInstance()
    {
        AssetManager c = AssetManager.GetInstance();

        GameObject go = (GameObject)Instantiate(c.upgradeSurvivorMenuItemPrefab.gameObject);

        UpgradeSurvivorMenuItem ud = go.GetComponent<UpgradeSurvivorMenuItem>();

        ud.OnCreate();

        ud.gameObject.SetActive(false);
        ud.gameObject.transform.SetParent(c.transform);

        return ud;
    }

    /// <summary>
    /// Adds a full batch of POOL_SIZE rows whenever fewer than POOL_SIZE are pooled, so a pool of 3
    /// grows to 15.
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
            for (int i = 0; i < POOL_SIZE; ++i)
            {
                pool.Add(MakeInstance());
            }
        }
    }

    /// <summary>
    /// Deactivates the row, parks it under the AssetManager and moves it from actives to pool. The
    /// Contains checks keep repeated calls from adding it twice.
    /// </summary>
    public void HideUI()
    {
        gameObject.SetActive(false);
        gameObject.transform.SetParent(AssetManager.GetInstance().gameObject.transform);

        if (actives.Contains(this))
        {
            actives.Remove(this);
        }

        if (!pool.Contains(this))
        {
            pool.Add(this);
        }
    }

    /// <summary>
    /// Returns every active row to the pool and drops entries Unity has already destroyed. Each
    /// entry is removed from actives before HideUI, so the loop always shrinks the list.
    /// </summary>
    public static void Cleanup()
    {
        if (actives == null)
        {
            return;
        }

        while (actives.Count > 0)
        {
            UpgradeSurvivorMenuItem a = (UpgradeSurvivorMenuItem)actives[0];

            actives.RemoveAt(0);

            if (a == null || a.gameObject == null)
            {
                continue;
            }

            a.Reset();
            a.HideUI();
        }
    }

    /// <summary>
    /// Destroys idle rows only; rows still in actives are left as they are.
    /// </summary>
    public static void DestroyPool()
    {
        if (pool == null)
        {
            return;
        }

        while (pool.Count > 0)
        {
            UpgradeSurvivorMenuItem a = (UpgradeSurvivorMenuItem)pool[0];

            pool.RemoveAt(0);

            Destroy(a.gameObject);
        }
    }
}
