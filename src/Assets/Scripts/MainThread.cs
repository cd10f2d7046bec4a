/*
 * Holds the whole game state in one persistent MonoBehaviour singleton and drives the idle economy
 * from it. Awake creates the single instance with a default first room. Initialize, which must run
 * before Update does any work, loads saved values through GameDataScript, rebuilds production
 * rates and credits offline earnings. Update turns frame time into fixed game ticks that add food,
 * materials, energy and battle tokens, saves after each batch and shows queued notifications one
 * at a time. Changes to survivors, rooms, loot, trophies or boosters go through Recalculate, which
 * rebuilds the cached rates and storage caps that the tick, tap and offline code read.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.SceneManagement;
using SimpleJSON;

/// <summary>
/// This singleton object holds the game data and runs the main loop, which performs calculations such as
/// resource generation ticks, and handles scene management.
/// Keeps a reference of the current room.
/// </summary>
public class MainThread : MonoBehaviour {
    public const bool DEBUG_MODE = false;
    /// <summary>
    /// Base address for every server request in this class; each call appends its own endpoint path
    /// such as /save.php.
    /// </summary>
    public const string HOST_URL = "https://gameserver.example/api";
    public const string VERSION = "1.0.25";
    public const int VERSION_TAG = 6;
    public const int MINIMUM_ROOMS_TO_SOFT_RESET = 3;
    public const int AVERAGE_MAX_BOOST_TIME = 2700; // 45 min
    /// <summary>
    /// Upper bound, in seconds, on the unboosted offline span that ComputeOfflineEarnings pays for,
    /// so a week away still earns only 259200 seconds of production.
    /// </summary>
    public const int MAX_OFFLINE_EARNINGS = 259200; // 72 hours
    /// <summary>
    /// ComputeEnergy and GetNextEnergyIn grant one energy per completed 180-second block of
    /// wall-clock time, aligned to multiples of 180 rather than to the moment the player left.
    /// </summary>
    public const int SECONDS_PER_ENERGY = 180; // 3 minutes
    /// <summary>
    /// GetNextQuestBoosterIn counts down from lastQuestBoosterOn plus this many seconds, and the
    /// result goes negative once the booster is available again.
    /// </summary>
    public const int QUEST_BOOSTER_TIMEOUT = 600; // 10 min
    /// <summary>
    /// ComputeBattleTokens stops regenerating at this count and clamps any overshoot back to it; it
    /// is also the token count a fresh save starts with.
    /// </summary>
    public const int MAX_BATTLE_TOKENS = 200;

    /// <summary>
    /// Soft reset chemicals per survivor owned: 10 survivors give 20 in
    /// GetTotalSurvivorSoftResetBonusValue.
    /// </summary>
    public const int SOFT_RESET_BONUS_PER_SURVIVOR = 2;
    /// <summary>
    /// Chemicals per full 50 survivor levels; fractions are floored, so 149 levels give 2.
    /// </summary>
    public const int SOFT_RESET_BONUS_PER_50_SURVIVOR_LEVELS = 1;
    /// <summary>
    /// Chemicals per quest counted in questsCompleted.
    /// </summary>
    public const int SOFT_RESET_BONUS_PER_QUEST_COMPLETED = 1;

    /// <summary>
    /// Minimum seconds between throttled server autosaves, compared against the
    /// _lastUpdatedAutosave stamp that SaveAutosaveComplete writes.
    /// </summary>
    public static int AUTOSAVE_FREQUENCY = 3600; // 1 hour

    /// <summary>
    /// How many seconds between every game tick
    /// </summary>
    public static float GAME_TICK = 3f;
    public static int MAX_THOUSANDTH = 16;
    /// <summary>
    /// Filled from the en-US culture in Initialize and spliced into the custom numeric format
    /// strings used by the currency formatters.
    /// </summary>
    public static string decimalSeparator = ".";
    public static string groupSeparator = ",";
    
    /// <summary>
    /// The single live instance; Awake keeps the first one and destroys any later copy.
    /// </summary>
    private static MainThread INSTANCE = null;
    public BGMManager bgmManager;
    public GameObject loadingScreen;
    public GameObject popupContainer;
    /// <summary>
    /// Set by the room scene through SetCurrentRoom and cleared by the GoTo methods for other
    /// scenes, so tick, tap and Update code check it for null before calling into the room.
    /// </summary>
    private RoomScript currentRoomScript = null;
    private ExploreScript currentExploreScript = null;
    private AssetManager assets = null;
    /// <summary>
    /// Cached by Recalculate; it is at least 1 after a recalculation and is multiplied by the boost
    /// while a booster runs.
    /// </summary>
    private double foodPerTap = 1;
    /// <summary>
    /// Food added per game tick, rebuilt by Recalculate from per-minute room rates scaled by
    /// GAME_TICK/60, with the boost included while active.
    /// </summary>
    private double foodPerTick = 0;
    /// <summary>
    /// Materials added once every fifth tick; Recalculate scales per-minute rates by
    /// 5*GAME_TICK/60, so 60 per minute at a 3-second tick gives 15 per batch.
    /// </summary>
    private double materialsPer5Ticks = 0;
    /// <summary>
    /// Counts ticks toward the next material payout, cycling 0 to 4 in Tick; it is also passed to
    /// the room script to draw the fill bar.
    /// </summary>
    private int materialTicks = 0;
    /// <summary>
    /// Seconds of frame time not yet turned into ticks; Update keeps only the remainder below
    /// GAME_TICK.
    /// </summary>
    private float elapsed = 0;
    private double food = 0;
    private double lifetimeFood = 0;
    private double materials = 0;
    private double lifetimeMaterials = 0;
    private double gems = 0;
    private double energy = 30;
    private double maxEnergy = 30;
    private double totalAP = 0;
    private double totalSP = 0;
    /// <summary>
    /// Rebuilt by Recalculate; the separate food and material caps derive from it through tech
    /// bonuses.
    /// </summary>
    private double totalStorage = 20000;
    /// <summary>
    /// Caps set in Recalculate; AddFood and AddMaterials clamp to them, and Recalculate also clamps
    /// current stock when a cap shrinks.
    /// </summary>
    private double totalFoodStorage;
    private double totalMaterialStorage;
    private double questsCompleted = 0;
    private double chemicals = 0; // for prestige mechanics
    private double lifetimeChemicals = 0;
    private double softResets = 0;
    /// <summary>
    /// Wall-clock seconds of the last moment production was credited; Tick moves it forward and
    /// ComputeOfflineEarnings pays for the gap between it and now.
    /// </summary>
    private double lastOnline = 0;
    /// <summary>
    /// Kept on a 180-second boundary once ComputeEnergy has run; zero means the energy clock has
    /// not started yet.
    /// </summary>
    private double lastEnergyOn = 0;
    private double lastQuestBoosterOn = 0;
    /// <summary>
    /// Wall-clock second at which the current booster expires; IsBoosted compares now against it,
    /// so a past value just means no booster.
    /// </summary>
    private double boosterTimeEnd = 0;
    /// <summary>
    /// Number of room slots whose survivor and room keys LoadData, SaveData and Serialize read or
    /// write; UnlockRoom sets it to the room count.
    /// </summary>
    private int totalRooms = 1;
    private int currentRoomID = 0;
    private VideoAdHandler videoAdHandler;
    /// <summary>
    /// True when the cached rates were last rebuilt with the boost multiplier included; Tick uses
    /// it to rebuild rates after expiry and ComputeOfflineEarnings uses it to avoid applying the
    /// boost twice.
    /// </summary>
    private bool bRecalculatedWhileBoosted = false;
    /// <summary>
    /// Held until the next RoomScript registers through SetCurrentRoom, then queued as a normal
    /// notification.
    /// </summary>
    private NotificationData newRoomNotification = null;
    private OnLoadAutosaveCallback onLoadAutosaveCallback;
    private bool bFbLiked = false;
    private bool bLeftReview = false;
    private int fp = 0;
    private int superTokens = 0;
    private int eliteTokens = 0;
    private int heroForHireID = 0;
    private double heroForHireEndTime = 0;
    private int heroForHireCopiesBought = 0;
    /// <summary>
    /// Local-clock start of the current collection wait; with nextFPCollectTimeout it gives
    /// GetFPCollectIn.
    /// </summary>
    private double localFPLastRedeem = 0;
    private double nextFPCollectTimeout = 0;
    /// <summary>
    /// Local-clock second from which token regeneration is counted; it advances in whole token
    /// intervals so partial progress carries over.
    /// </summary>
    private double localLastToken = 0;
    private int battleTokens = MAX_BATTLE_TOKENS;
    /// <summary>
    /// Seconds per battle token; 120 until a value arrives through SetBattleTokens or the save.
    /// </summary>
    private double nextTokenTimeout = 120;
    private int battlePoints;
    private string username = "Incognito";
    private double pvpDateStart = 0;
    private double pvpDuration = 0;
    private int gatherEventID = 0;
    private double gatherEventDateStart = 0;
    private double gatherEventDuration = 0;
    private double questMapEventDateStart = 0;
    private double questMapEventDuration = 0;
    private int questMapEventID;
    private int miniEventID = 0;
    private double miniEventDateStart = 0;
    private double miniEventDuration = 0;
    private bool bMiniEventComplete;
    private bool bHasUnclaimedRewards = false;
    private bool bShowPerksUnlockedNotifications = true;
    private bool bShowNewSurvivorNotifications = true;
    /// <summary>
    /// Set while one notification popup is on screen; OnHideNotificationPopup clears it so Update
    /// can show the next queued item.
    /// </summary>
    private bool bShowingNotificationPopup;
    private int zoomLevel = 2;
    private int upgradePanelMultiplier = 1;
    /// <summary>
    /// Purchase receipt waiting for server confirmation; persisted so CheckUnsentReceipts can
    /// resend it after a restart.
    /// </summary>
    private string unsentReceipt = null;
    /// <summary>
    /// Last daily reward day seen from the server; -1 before any status reply, so the first reply
    /// with a different day opens the reward popup.
    /// </summary>
    private int dailyRewardDay = -1;
    private double lastRandomDealBoughtOn = 0;
    private string lastSpecialDealBought = string.Empty;
    private string socialID;
    private string socialUserName;
    private TweenHandler loadingScreenTweenHandler;
    bool bHasNewLoot = false;
    int tutorialState = 0;
    /// <summary>
    /// While true, autosaves, update checks and all three event availability checks are suppressed.
    /// </summary>
    private bool bTutorialMode = true;

    /// <summary>
    /// Every owned survivor keyed by ID; roomSurvivors lists the same IDs under each survivor's
    /// room, and AddSurvivor and RemoveSurvivor update both maps together.
    /// </summary>
    private Dictionary<string, SurvivorData> survivorData = new Dictionary<string, SurvivorData>();
    /// <summary>
    /// Room ID to the survivor IDs in that room; SaveData walks it per room to build the per-room
    /// survivor keys.
    /// </summary>
    private Dictionary<int, List<string>> roomSurvivors = new Dictionary<int, List<string>>();
    /// <summary>
    /// Unlocked rooms by ID; IsRoomUnlocked treats a room as unlocked exactly when it has an entry
    /// here.
    /// </summary>
    private Dictionary<int, RoomData> allRoomData = new Dictionary<int, RoomData>();
    /// <summary>
    /// Item quantities by item ID; AddItem floors each at zero.
    /// </summary>
    private Dictionary<int, double> itemData = new Dictionary<int, double>();
    /// <summary>
    /// Loot stack sizes by loot ID, capped at 99999 by AddLoot.
    /// </summary>
    private Dictionary<int, double> lootQuantities = new Dictionary<int, double>();
    private Dictionary<int, int> trophyLevels = new Dictionary<int, int>();
    private Dictionary<int, int> techLevels = new Dictionary<int, int>();
    /// <summary>
    /// Hero XP by hero ID; Recalculate uses the number of entries as the hero count for per-hero
    /// power bonuses.
    /// </summary>
    private Dictionary<int, double> heroXpLevels = new Dictionary<int, double>();

    /// <summary>
    /// First-in, first-out queue drained by Update one popup at a time.
    /// </summary>
    public List<NotificationData> notifications = new List<NotificationData>();

    private LootDB lootDB = new LootDB();
    private TrophyDB trophyDB = new TrophyDB();
    private TechDB techDB = new TechDB();
    private QuestDB questDB = new QuestDB();

    /// <summary>
    /// Five quest slots indexed by quest number; a null slot is empty and is saved as a null qis
    /// key.
    /// </summary>
    private ActiveQuestData[] activeQuests = new ActiveQuestData[5];
    private TeamData teamData = new TeamData();

    /// <summary>
    /// Gate for Update and OnApplicationPause; set as the last step of Initialize.
    /// </summary>
    private bool bInitialized = false;

    // For purchasing
    private GameObject purchaseContainer = null;
    public delegate void OnPurchaseSuccessCallback();
    /// <summary>
    /// Set by Purchase and invoked from ShowPurchaseSuccessNotification after the server confirms
    /// the receipt.
    /// </summary>
    private OnPurchaseSuccessCallback purchaseSuccessCallback = null;

    public void Awake()
    {
        // DontDestroyOnLoad keeps the first instance across scenes, so any later copy, such as one
        // from reloading a scene that contains this object, removes itself and leaves that state
        // untouched.
        if (INSTANCE != null)
        {
            Destroy(gameObject);
            return;
        }
        
        INSTANCE = this;
        DontDestroyOnLoad(gameObject);
        loadingScreenTweenHandler = new TweenHandler(loadingScreen);

        // Creates room 0 with its first survivor so rates and storage are valid before LoadData
        // runs; LoadData replaces this room when a saved room 0 exists.
        UnlockRoom(0); // Attic
        // Passing false skips SaveData, which would otherwise write these defaults over stored
        // progress before it is loaded.
        Recalculate(false);
    }

	/// <summary>
	/// Steps the loading screen fade at the fixed physics rate.
	/// </summary>
	void FixedUpdate() {
        if (loadingScreenTweenHandler != null)
        {
            loadingScreenTweenHandler.FixedUpdate();
        }
    }

    /// <summary>
    /// Call once after the singleton exists. The order matters: LoadData fills the fields,
    /// Recalculate rebuilds rates from them, and only then can ComputeOfflineEarnings price the
    /// time away; bInitialized is set last so Update never ticks on half-loaded state.
    /// </summary>
    public void Initialize()
    {
        if (assets == null)
        {
            assets = AssetManager.GetInstance();
        }

        // Init pools
        TapCircleScript.InitPool();
        TextDropScript.InitPool();
        NewSurvivorPopup.InitPool();
        SummonSurvivorPopup.InitPool();
        SummonSurvivorMenuItem.InitPool();
        UpgradeSurvivorMenuItem.InitPool();
        UpgradePopulationMenuItem.InitPool();
        UpgradeBuildingMenuItem.InitPool();
        UpgradeExpansionMenuItem.InitPool();
        BasicPopupScript.InitPool();
        BasicConfirmPopupScript.InitPool();
        ConstructPopup.InitPool();
        ConstructMenuItem.InitPool();
        PersonScript.InitPool();
        ItemDropScript.InitPool();
        NewHeroPopup.InitPool();
        UnlockNewRoomMenuItem.InitPool();
        HeroDataPopup.InitPool();
        SurvivorDataPopup.InitPool();
        DailyRewardPopup.InitPool();

        // en-US is used so both separators are the same regardless of the device culture.
        System.Globalization.CultureInfo provider = new System.Globalization.CultureInfo("en-US", false);
        decimalSeparator = provider.NumberFormat.NumberDecimalSeparator; // "."
        groupSeparator = provider.NumberFormat.NumberGroupSeparator; // ","
        
        videoAdHandler = new VideoAdHandler();

        LoadData();
        bgmManager.Play();
        Recalculate(false);

        // Clears anything queued before loading so the offline earnings popup added next is the
        // first one shown.
        notifications.Clear();
        ComputeOfflineEarnings();
        // A receipt left over from an interrupted purchase is resent before the server event
        // checks.
        CheckUnsentReceipts();
        CheckForUpdates();

        bInitialized = true;
    }

    /// <summary>
    /// Resends a receipt saved by SubmitReceipt that the server has not confirmed; nothing happens
    /// when none is pending.
    /// </summary>
    public void CheckUnsentReceipts()
    {
        if (unsentReceipt != null)
        {
            SubmitReceipt(unsentReceipt);
        }
    }

    /// <summary>
    /// On resume from pause, credits production for the time spent in the background; pausing
    /// itself does nothing.
    /// </summary>
    void OnApplicationPause(bool bPaused) {
        if (!bPaused)
        {
            if (bInitialized == true)
            {
                ComputeOfflineEarnings();
            }
        }
    }

    /// <summary>
    /// Reads each field from its short GameDataScript key and leaves the current value when a key
    /// is absent. Numbers are parsed with double.Parse or int.Parse, so a malformed stored value
    /// throws out of this method. Collections are cleared only when their key exists, then refilled
    /// from JSON objects keyed by ID.
    /// </summary>
    private void LoadData()
    {
        GameDataScript data = GameDataScript.GetInstance();

        string value = data.GetPData("ts");
        if (value != null)
        {
            tutorialState = int.Parse(value);
        }
        value = data.GetPData("f");
        if (value != null)
        {
            // A stored NaN or Infinity is replaced by 9.99E+16 before parsing so food stays
            // finite; a negative result is raised to zero just below. The same treatment follows
            // for lifetime food, materials and lifetime materials.
            if (value.Equals("NaN") || value.Equals("Infinity")) { value = "9.99E+16"; }
            food = double.Parse(value);
        }
        if (food < 0) { food = 0; }
        value = data.GetPData("lf");
        if (value != null)
        {
            if (value.Equals("NaN") || value.Equals("Infinity")) { value = "9.99E+16"; }
            lifetimeFood = double.Parse(value);
        }
        if (lifetimeFood < 0) { lifetimeFood = 0; }
        value = data.GetPData("m");
        if (value != null)
        {
            if (value.Equals("NaN") || value.Equals("Infinity")) { value = "9.99E+16"; }
            materials = double.Parse(value);
        }
        if (materials < 0) { materials = 0; }
        value = data.GetPData("lm");
        if (value != null)
        {
            if (value.Equals("NaN") || value.Equals("Infinity")) { value = "9.99E+16"; }
            lifetimeMaterials = double.Parse(value);
        }
        if (lifetimeMaterials < 0) { lifetimeMaterials = 0; }
        value = data.GetPData("g");
        if (value != null)
        {
            gems = double.Parse(value);
        }
        value = data.GetPData("e");
        if (value != null)
        {
            energy = double.Parse(value);
        }
        // Energy is not capped to maxEnergy here, so stored energy above the cap is kept.
        if (energy < 0) { energy = 0; }
        value = data.GetPData("qc");
        if (value != null)
        {
            questsCompleted = double.Parse(value);
        }
        value = data.GetPData("src"); // soft reset chemicals
        if (value != null)
        {
            chemicals = double.Parse(value);
        }
        value = data.GetPData("lsrc"); // lifetime soft reset chemicals
        if (value != null)
        {
            lifetimeChemicals = double.Parse(value);
        }
        value = data.GetPData("sr"); // soft resets performed
        if (value != null)
        {
            softResets = double.Parse(value);
        }
        value = data.GetPData("lo");
        if (value != null)
        {
            lastOnline = double.Parse(value);
        }
        value = data.GetPData("leo");
        if (value != null)
        {
            lastEnergyOn = double.Parse(value);
        }
        value = data.GetPData("lqb");
        if (value != null)
        {
            lastQuestBoosterOn = double.Parse(value);
        }
        value = data.GetPData("bte");
        if (value != null)
        {
            boosterTimeEnd = double.Parse(value);
        }
        // currentRoomID only decides which room GoToRoom opens next.
        value = data.GetPData("crid");
        if (value != null)
        {
            currentRoomID = int.Parse(value);
        }
        // Read before the survivor and room loops below, which iterate room slots 0 to totalRooms
        // - 1.
        value = data.GetPData("tr");
        if (value != null)
        {
            totalRooms = int.Parse(value);
        }
        // Flags are stored as 0 or 1, and any positive number reads as true.
        value = data.GetPData("fbl");
        if (value != null)
        {
            bFbLiked = (int.Parse(value) > 0);
        }
        value = data.GetPData("lrl");
        if (value != null)
        {
            bLeftReview = (int.Parse(value) > 0);
        }
        value = data.GetPData("tm");
        if (value != null)
        {
            bTutorialMode = (int.Parse(value) > 0);
        }
        value = data.GetPData("spn");
        if (value != null)
        {
            bShowPerksUnlockedNotifications = (int.Parse(value) > 0);
        }
        value = data.GetPData("ssn");
        if (value != null)
        {
            bShowNewSurvivorNotifications = (int.Parse(value) > 0);
        }
        value = data.GetPData("zl");
        if (value != null)
        {
            zoomLevel = int.Parse(value);
        }
        value = data.GetPData("upm");
        if (value != null)
        {
            upgradePanelMultiplier = int.Parse(value);
        }
        // Audio settings are pushed straight into GameDataScript rather than kept on this object.
        value = data.GetPData("sfx");
        if (value != null)
        {
            GameDataScript.GetInstance().SetSFXEnabled(int.Parse(value) > 0);
        }
        value = data.GetPData("bgm");
        if (value != null)
        {
            GameDataScript.GetInstance().SetBGMEnabled(int.Parse(value) > 0);
        }
        value = data.GetPData("fp");
        if (value != null)
        {
            fp = int.Parse(value);
        }
        value = data.GetPData("et");
        if (value != null)
        {
            eliteTokens = int.Parse(value);
        }
        value = data.GetPData("st");
        if (value != null)
        {
            superTokens = int.Parse(value);
        }
        value = data.GetPData("hfhid");
        if (value != null)
        {
            heroForHireID = int.Parse(value);
        }
        value = data.GetPData("hfhet");
        if (value != null)
        {
            heroForHireEndTime = double.Parse(value);
        }
        value = data.GetPData("hfhcb");
        if (value != null)
        {
            heroForHireCopiesBought = int.Parse(value);
        }
        value = data.GetPData("fplr");
        if (value != null)
        {
            localFPLastRedeem = double.Parse(value);
        }
        value = data.GetPData("fpt");
        if (value != null)
        {
            nextFPCollectTimeout = double.Parse(value);
        }
        value = data.GetPData("pvpbt");
        if (value != null)
        {
            battleTokens = int.Parse(value);
        }
        value = data.GetPData("pvplt");
        if (value != null)
        {
            localLastToken = double.Parse(value);
        }
        value = data.GetPData("pvpnt");
        if (value != null)
        {
            nextTokenTimeout = double.Parse(value);
        }
        value = data.GetPData("pvpbp");
        if (value != null)
        {
            battlePoints = int.Parse(value);
        }
        value = data.GetPData("pvpu");
        if (value != null)
        {
            username = value;
        }
        value = data.GetPData("pvpds");
        if (value != null)
        {
            pvpDateStart = double.Parse(value);
        }
        value = data.GetPData("pvpd");
        if (value != null)
        {
            pvpDuration = double.Parse(value);
        }
        value = data.GetPData("geid");
        if (value != null)
        {
            gatherEventID = int.Parse(value);
        }
        value = data.GetPData("geds");
        if (value != null)
        {
            gatherEventDateStart = double.Parse(value);
        }
        value = data.GetPData("ged");
        if (value != null)
        {
            gatherEventDuration = double.Parse(value);
        }
        value = data.GetPData("qmeds");
        if (value != null)
        {
            questMapEventDateStart = double.Parse(value);
        }
        value = data.GetPData("qmed");
        if (value != null)
        {
            questMapEventDuration = double.Parse(value);
        }
        value = data.GetPData("meid");
        if (value != null)
        {
            miniEventID = int.Parse(value);
        }
        value = data.GetPData("meds");
        if (value != null)
        {
            miniEventDateStart = double.Parse(value);
        }
        value = data.GetPData("med");
        if (value != null)
        {
            miniEventDuration = double.Parse(value);
        }
        value = data.GetPData("hur");
        if (value != null)
        {
            bHasUnclaimedRewards = int.Parse(value) > 0;
        }
        value = data.GetPData("ur");
        if (value != null)
        {
            unsentReceipt = value;
        }
        value = data.GetPData("drd");
        if (value != null)
        {
            dailyRewardDay = int.Parse(value);
        }
        value = data.GetPData("lsdb");
        if (value != null)
        {
            lastSpecialDealBought = value;
        }
        value = data.GetPData("lrdb");
        if (value != null)
        {
            lastRandomDealBoughtOn = double.Parse(value);
        }
        // A single sd key holds every survivor in one JSON object; when it is absent, survivors
        // are read from one sd key per room slot. SaveData writes the per-room keys and sets sd to
        // null.
        value = data.GetPData("sd");
        if (value != null)
        {
            // Both branches clear survivors first, so the survivor UnlockRoom(0) added in Awake is
            // dropped and only stored survivors remain.
            survivorData.Clear();
            roomSurvivors.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                // Each JSON value is a serialized SurvivorData string; adding without
                // recalculation avoids a full rate pass per survivor, since Initialize
                // recalculates once afterwards.
                this.AddSurvivor(SurvivorData.Parse((string)kvp.Value), false);
            }
        }
        else
        {
            survivorData.Clear();
            roomSurvivors.Clear();
            
            for (int i = 0; i < totalRooms; i++)
            {
                value = data.GetPData("sd" + i);
                if (value != null)
                {
                    JSONClass json = JSON.Parse(value).AsObject;
                    foreach (KeyValuePair<string, JSONNode> kvp in json)
                    {
                        this.AddSurvivor(SurvivorData.Parse((string)kvp.Value), false);
                    }
                }
            }
        }
        value = data.GetPData("itd");
        if (value != null)
        {
            itemData.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                // Keys arrive as strings and are parsed back to the integer IDs SaveData wrote.
                itemData.Add(int.Parse(kvp.Key), kvp.Value.AsDouble);
            }
        }
        value = data.GetPData("lq");
        if (value != null)
        {
            lootQuantities.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                lootQuantities.Add(int.Parse(kvp.Key), kvp.Value.AsInt);
            }
        }
        value = data.GetPData("trl");
        if (value != null)
        {
            trophyLevels.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                trophyLevels.Add(int.Parse(kvp.Key), kvp.Value.AsInt);
            }
        }
        value = data.GetPData("tcl");
        if (value != null)
        {
            techLevels.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                techLevels.Add(int.Parse(kvp.Key), kvp.Value.AsInt);
            }
        }
        value = data.GetPData("hxl");
        if (value != null)
        {
            heroXpLevels.Clear();
            JSONClass json = JSON.Parse(value).AsObject;
            foreach (KeyValuePair<string, JSONNode> kvp in json)
            {
                heroXpLevels.Add(int.Parse(kvp.Key), kvp.Value.AsDouble);
            }
        }
        // All five slots are overwritten, so a slot with no stored key becomes empty.
        for (int i = 0; i < activeQuests.Length; i++)
        {
            value = data.GetPData("qis" + i);
            if (value != null)
            {
                activeQuests[i] = ActiveQuestData.Parse(value);
            }
            else
            {
                activeQuests[i] = null;
            }
        }
        // Room records live under rd0 to rd(totalRooms - 1); allRoomData is cleared only when rd0
        // is present, which replaces the default room from Awake instead of adding a second entry
        // for ID 0.
        for (int i = 0; i < totalRooms; i++)
        {
            value = data.GetPData("rd" + i);
            if (value != null)
            {
                if (i == 0)
                {
                    allRoomData.Clear();
                }
                allRoomData.Add(i, RoomData.Parse(value));
                // Each room rebuilds its own derived values right after parsing, before
                // Initialize's global Recalculate sums them.
                allRoomData[i].Recalculate();
            }
        }
        // The four team hero slots are stored under separate keys.
        value = data.GetPData("h1");
        if (value != null)
        {
            teamData.heroID1 = int.Parse(value);
        }
        value = data.GetPData("h2");
        if (value != null)
        {
            teamData.heroID2 = int.Parse(value);
        }
        value = data.GetPData("h3");
        if (value != null)
        {
            teamData.heroID3 = int.Parse(value);
        }
        value = data.GetPData("h4");
        if (value != null)
        {
            teamData.heroID4 = int.Parse(value);
        }
    }

    /// <summary>
    /// Writes every field to its GameDataScript key as text, persists with data.Save and then
    /// requests a throttled server autosave. Update calls it after each batch of ticks, and many
    /// other methods call it after single changes.
    /// </summary>
    public void SaveData()
    {
        GameDataScript data = GameDataScript.GetInstance();
        data.SetPData("ts", "" + tutorialState);
        data.SetPData("f", "" + food);
        data.SetPData("lf", "" + lifetimeFood);
        data.SetPData("m", "" + materials);
        data.SetPData("lm", "" + lifetimeMaterials);
        data.SetPData("g", "" + gems);
        data.SetPData("e", "" + energy);
        data.SetPData("me", "" + maxEnergy);
        data.SetPData("tap", "" + totalAP);
        data.SetPData("tasp", "" + totalSP);
        data.SetPData("tas", "" + totalStorage);
        data.SetPData("qc", "" + questsCompleted);
        data.SetPData("src", "" + chemicals);
        data.SetPData("lsrc", "" + lifetimeChemicals);
        data.SetPData("sr", "" + softResets);
        data.SetPData("lo", "" + lastOnline);
        data.SetPData("leo", "" + lastEnergyOn);
        data.SetPData("lqb", "" + lastQuestBoosterOn);
        data.SetPData("bte", "" + boosterTimeEnd);
        data.SetPData("crid", "" + currentRoomID);
        data.SetPData("tr", "" + totalRooms);
        data.SetPData("fbl", "" + (bFbLiked ? 1 : 0));
        data.SetPData("lrl", "" + (bLeftReview ? 1 : 0));
        data.SetPData("tm", "" + (bTutorialMode ? 1 : 0));
        data.SetPData("spn", "" + (bShowPerksUnlockedNotifications ? 1 : 0));
        data.SetPData("ssn", "" + (bShowNewSurvivorNotifications ? 1 : 0));
        data.SetPData("zl", "" + zoomLevel);
        data.SetPData("upm", "" + upgradePanelMultiplier);
        data.SetPData("sfx", "" + (GameDataScript.SFX_ENABLED ? 1 : 0));
        data.SetPData("bgm", "" + (GameDataScript.BGM_ENABLED ? 1 : 0));
        data.SetPData("fp", "" + fp);
        data.SetPData("et", "" + eliteTokens);
        data.SetPData("st", "" + superTokens);
        data.SetPData("hfhid", "" + heroForHireID);
        data.SetPData("hfhet", "" + heroForHireEndTime);
        data.SetPData("hfhcb", "" + heroForHireCopiesBought);
        data.SetPData("fplr", "" + localFPLastRedeem);
        data.SetPData("fpt", "" + nextFPCollectTimeout);
        data.SetPData("pvpbt", "" + battleTokens);
        data.SetPData("pvplt", "" + localLastToken);
        data.SetPData("pvpnt", "" + nextTokenTimeout);
        data.SetPData("pvpbp", "" + battlePoints);
        data.SetPData("pvpu", "" + username);
        data.SetPData("pvpds", "" + pvpDateStart);
        data.SetPData("pvpd", "" + pvpDuration);
        data.SetPData("geid", "" + gatherEventID);
        data.SetPData("geds", "" + gatherEventDateStart);
        data.SetPData("ged", "" + gatherEventDuration);
        data.SetPData("qmeds", "" + questMapEventDateStart);
        data.SetPData("qmed", "" + questMapEventDuration);
        data.SetPData("meid", "" + miniEventID);
        data.SetPData("meds", "" + miniEventDateStart);
        data.SetPData("med", "" + miniEventDuration);
        data.SetPData("hur", "" + (bHasUnclaimedRewards ? 1 : 0));
        data.SetPData("ur", "" + unsentReceipt);
        data.SetPData("drd", "" + dailyRewardDay);
        data.SetPData("lsdb", "" + lastSpecialDealBought);
        data.SetPData("lrdb", "" + lastRandomDealBoughtOn);

        // Clearing the single sd key makes the next LoadData take the per-room branch.
        data.SetPData("sd", null);
        for (int roomID = 0; roomID < totalRooms; roomID++)
        {
            // Each room's survivors become one JSON object mapping survivor ID to its serialized
            // string, stored under sd plus the room ID.
            JSONClass jsonClass = new JSONClass();
            List<string> survivorIDs = GetRoomSurvivors(roomID);
            for (int i = 0; i < survivorIDs.Count; i++)
            {
                string survivorID = survivorIDs[i];
                SurvivorData survivor = GetSurvivorData(survivorID);
                jsonClass[survivorID] = "" + survivor.Serialize();
            }
            data.SetPData("sd" + roomID, jsonClass.ToString());
        }

        JSONClass serializedItemData = new JSONClass();
        var itemDataEnum = itemData.GetEnumerator();
        while (itemDataEnum.MoveNext())
        {
            var item = itemDataEnum.Current;
            serializedItemData["" + item.Key] = "" + item.Value;
        }
        data.SetPData("itd", serializedItemData.ToString());

        JSONClass lq = new JSONClass();
        var lootEnum = lootQuantities.GetEnumerator();
        while (lootEnum.MoveNext())
        {
            var l = lootEnum.Current;
            lq["" + l.Key] = "" + l.Value;
        }
        data.SetPData("lq", lq.ToString());

        JSONClass tl = new JSONClass();
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext())
        {
            var tr = trophyEnum.Current;
            tl["" + tr.Key] = "" + tr.Value;
        }
        data.SetPData("trl", tl.ToString());

        JSONClass techLev = new JSONClass();
        var techEnum = techLevels.GetEnumerator();
        while (techEnum.MoveNext())
        {
            var tech = techEnum.Current;
            techLev["" + tech.Key] = "" + tech.Value;
        }
        data.SetPData("tcl", techLev.ToString());

        JSONClass hxlJson = new JSONClass();
        var heroEnum = heroXpLevels.GetEnumerator();
        while (heroEnum.MoveNext())
        {
            var hxl = heroEnum.Current;
            hxlJson["" + hxl.Key] = "" + hxl.Value;
        }
        data.SetPData("hxl", hxlJson.ToString());

        // Empty slots are written as null so a finished quest does not reload.
        for (int i = 0; i < activeQuests.Length; i++) {
            if (activeQuests[i] != null) {
                data.SetPData("qis" + i, activeQuests[i].Serialize());
            } else {
                data.SetPData("qis" + i, null);
            }
        }

        // Rooms are stored under their own roomID, matching the rd index that LoadData reads.
        var roomsEnum = allRoomData.GetEnumerator();
        while (roomsEnum.MoveNext())
        {
            var room = roomsEnum.Current;
            RoomData rdata = room.Value;
            data.SetPData("rd" + rdata.roomID, rdata.Serialize());
        }
        data.SetPData("h1", "" + teamData.heroID1);
        data.SetPData("h2", "" + teamData.heroID2);
        data.SetPData("h3", "" + teamData.heroID3);
        data.SetPData("h4", "" + teamData.heroID4);
        // Persists all keys set above before the autosave reads them back through Serialize.
        data.Save();

        // Goes through the throttled path, so most local saves do not reach the server.
        SaveAutosave();
    }

    /// <summary>
    /// Persists only the current room's record, without a full SaveData or a server autosave.
    /// </summary>
    public void SaveCurrentRoomData()
    {
        GameDataScript data = GameDataScript.GetInstance();
        data.SetPData("rd" + currentRoomID, this.GetRoomData(currentRoomID).Serialize());
        data.Save();
    }

    /// <summary>
    /// Builds the server autosave payload from the values already stored in GameDataScript rather
    /// than from the live fields, so it reflects the last SaveData. Keys missing from storage are
    /// left out, and the JSON uses the same short key names LoadData reads.
    /// </summary>
    private JSONClass Serialize()
    {
        GameDataScript data = GameDataScript.GetInstance();

        JSONClass jc = new JSONClass();
        if (data.GetPData("ts") != null)
        {
            jc.Add("ts", data.GetPData("ts"));
        }
        if (data.GetPData("f") != null)
        {
            jc.Add("f", data.GetPData("f"));
        }
        if (data.GetPData("lf") != null)
        {
            jc.Add("lf", data.GetPData("lf"));
        }
        if (data.GetPData("m") != null)
        {
            jc.Add("m", data.GetPData("m"));
        }
        if (data.GetPData("lm") != null)
        {
            jc.Add("lm", data.GetPData("lm"));
        }
        if (data.GetPData("g") != null)
        {
            jc.Add("g", data.GetPData("g"));
        }
        if (data.GetPData("e") != null)
        {
            jc.Add("e", data.GetPData("e"));
        }
        if (data.GetPData("me") != null)
        {
            jc.Add("me", data.GetPData("me"));
        }
        if (data.GetPData("tap") != null)
        {
            jc.Add("tap", data.GetPData("tap"));
        }
        if (data.GetPData("tasp") != null)
        {
            jc.Add("tasp", data.GetPData("tasp"));
        }
        if (data.GetPData("tas") != null)
        {
            jc.Add("tas", data.GetPData("tas"));
        }
        if (data.GetPData("qc") != null)
        {
            jc.Add("qc", data.GetPData("qc"));
        }
        if (data.GetPData("src") != null)
        {
            jc.Add("src", data.GetPData("src"));
        }
        if (data.GetPData("lsrc") != null)
        {
            jc.Add("lsrc", data.GetPData("lsrc"));
        }
        if (data.GetPData("sr") != null)
        {
            jc.Add("sr", data.GetPData("sr"));
        }
        if (data.GetPData("lo") != null)
        {
            jc.Add("lo", data.GetPData("lo"));
        }
        if (data.GetPData("leo") != null)
        {
            jc.Add("leo", data.GetPData("leo"));
        }
        if (data.GetPData("lqb") != null)
        {
            jc.Add("lqb", data.GetPData("lqb"));
        }
        if (data.GetPData("bte") != null)
        {
            jc.Add("bte", data.GetPData("bte"));
        }
        if (data.GetPData("crid") != null)
        {
            jc.Add("crid", data.GetPData("crid"));
        }
        if (data.GetPData("tr") != null)
        {
            jc.Add("tr", data.GetPData("tr"));
        }
        if (data.GetPData("fbl") != null)
        {
            jc.Add("fbl", data.GetPData("fbl"));
        }
        if (data.GetPData("lrl") != null)
        {
            jc.Add("lrl", data.GetPData("lrl"));
        }
        if (data.GetPData("tm") != null)
        {
            jc.Add("tm", data.GetPData("tm"));
        }
        if (data.GetPData("spn") != null)
        {
            jc.Add("spn", data.GetPData("spn"));
        }
        if (data.GetPData("ssn") != null)
        {
            jc.Add("ssn", data.GetPData("ssn"));
        }
        if (data.GetPData("zl") != null)
        {
            jc.Add("zl", data.GetPData("zl"));
        }
        if (data.GetPData("upm") != null)
        {
            jc.Add("upm", data.GetPData("upm"));
        }
        if (data.GetPData("sfx") != null)
        {
            jc.Add("sfx", data.GetPData("sfx"));
        }
        if (data.GetPData("bgm") != null)
        {
            jc.Add("bgm", data.GetPData("bgm"));
        }
        if (data.GetPData("fp") != null)
        {
            jc.Add("fp", data.GetPData("fp"));
        }
        if (data.GetPData("et") != null)
        {
            jc.Add("et", data.GetPData("et"));
        }
        if (data.GetPData("st") != null)
        {
            jc.Add("st", data.GetPData("st"));
        }
        if (data.GetPData("hfhid") != null)
        {
            jc.Add("hfhid", data.GetPData("hfhid"));
        }
        if (data.GetPData("hfhet") != null)
        {
            jc.Add("hfhet", data.GetPData("hfhet"));
        }
        if (data.GetPData("hfhcb") != null)
        {
            jc.Add("hfhcb", data.GetPData("hfhcb"));
        }
        if (data.GetPData("fplr") != null)
        {
            jc.Add("fplr", data.GetPData("fplr"));
        }
        if (data.GetPData("fpt") != null)
        {
            jc.Add("fpt", data.GetPData("fpt"));
        }
        if (data.GetPData("pvpbt") != null)
        {
            jc.Add("pvpbt", data.GetPData("pvpbt"));
        }
        if (data.GetPData("pvplt") != null)
        {
            jc.Add("pvplt", data.GetPData("pvplt"));
        }
        if (data.GetPData("pvpnt") != null)
        {
            jc.Add("pvpnt", data.GetPData("pvpnt"));
        }
        if (data.GetPData("pvpbp") != null)
        {
            jc.Add("pvpbp", data.GetPData("pvpbp"));
        }
        if (data.GetPData("pvpu") != null)
        {
            jc.Add("pvpu", data.GetPData("pvpu"));
        }
        if (data.GetPData("pvpds") != null)
        {
            jc.Add("pvpds", data.GetPData("pvpds"));
        }
        if (data.GetPData("pvpd") != null)
        {
            jc.Add("pvpd", data.GetPData("pvpd"));
        }
        if (data.GetPData("geid") != null)
        {
            jc.Add("geid", data.GetPData("geid"));
        }
        if (data.GetPData("geds") != null)
        {
            jc.Add("geds", data.GetPData("geds"));
        }
        if (data.GetPData("ged") != null)
        {
            jc.Add("ged", data.GetPData("ged"));
        }
        if (data.GetPData("qmeds") != null)
        {
            jc.Add("qmeds", data.GetPData("qmeds"));
        }
        if (data.GetPData("qmed") != null)
        {
            jc.Add("qmed", data.GetPData("qmed"));
        }
        if (data.GetPData("meid") != null)
        {
            jc.Add("meid", data.GetPData("meid"));
        }
        if (data.GetPData("meds") != null)
        {
            jc.Add("meds", data.GetPData("meds"));
        }
        if (data.GetPData("med") != null)
        {
            jc.Add("med", data.GetPData("med"));
        }
        if (data.GetPData("hur") != null)
        {
            jc.Add("hur", data.GetPData("hur"));
        }
        if (data.GetPData("ur") != null)
        {
            jc.Add("ur", data.GetPData("ur"));
        }
        if (data.GetPData("drd") != null)
        {
            jc.Add("drd", data.GetPData("drd"));
        }
        if (data.GetPData("lsdb") != null)
        {
            jc.Add("lsdb", data.GetPData("lsdb"));
        }
        if (data.GetPData("lrdb") != null)
        {
            jc.Add("lrdb", data.GetPData("lrdb"));
        }

        for (int i = 0; i < totalRooms; i++)
        {
            if (data.GetPData("sd" + i) != null)
            {
                jc.Add("sd" + i, data.GetPData("sd" + i));
            }
        }
        if (data.GetPData("itd") != null)
        {
            jc.Add("itd", data.GetPData("itd"));
        }
        if (data.GetPData("lq") != null)
        {
            jc.Add("lq", data.GetPData("lq"));
        }
        if (data.GetPData("trl") != null)
        {
            jc.Add("trl", data.GetPData("trl"));
        }
        if (data.GetPData("tcl") != null)
        {
            jc.Add("tcl", data.GetPData("tcl"));
        }
        if (data.GetPData("hxl") != null)
        {
            jc.Add("hxl", data.GetPData("hxl"));
        }
        // A quest key is sent only while its slot is active in memory, so a stored key for an
        // emptied slot is not uploaded.
        for (int i = 0; i < activeQuests.Length; i++) {
            if (activeQuests[i] != null && data.GetPData("qis" + i) != null) {
                jc.Add("qis" + i, data.GetPData("qis" + i));
            }
        }
        for (int i = 0; i < totalRooms; i++)
        {
            if (data.GetPData("rd" + i) != null)
            {
                jc.Add("rd" + i, data.GetPData("rd" + i));
            }
        }
        if (data.GetPData("h1") != null)
        {
            jc.Add("h1", data.GetPData("h1"));
        }
        if (data.GetPData("h2") != null)
        {
            jc.Add("h2", data.GetPData("h2"));
        }
        if (data.GetPData("h3") != null)
        {
            jc.Add("h3", data.GetPData("h3"));
        }
        if (data.GetPData("h4") != null)
        {
            jc.Add("h4", data.GetPData("h4"));
        }

        return jc;
    }

    /// <summary>
    /// Invoked when an autosave load attempt ends, whether it succeeded, failed or was skipped.
    /// </summary>
    public delegate void OnLoadAutosaveCallback();

    public void SaveAutosave()
    {
        SaveAutosave(true);
    }

    public void SaveAutosave(bool bCheckDelay)
    {
        SaveAutosave(bCheckDelay, null, null);
    }

    /// <summary>
    /// Posts the serialized save to the server. It returns early in tutorial mode and for players
    /// without a stored _id. With bCheckDelay it also waits until AUTOSAVE_FREQUENCY seconds have
    /// passed since the last recorded success: a stamp at 10000 blocks checked calls until 13600.
    /// </summary>
    public void SaveAutosave(bool bCheckDelay, GameDataScript.HttpCallbackDelegate onSuccess, GameDataScript.HttpCallbackDelegate onFail)
    {
        if (IsTutorialMode()) { return; }
        GameDataScript data = GameDataScript.GetInstance();
        if (data.GetPData("_id") == null || IsTutorialMode() == true) { return; }
        if (bCheckDelay == true && data.GetPData("_lastUpdatedAutosave") != null) 
        {
            double lastUpdated = double.Parse(data.GetPData("_lastUpdatedAutosave"));
            if (MathLibrary.GetNowInSeconds() - lastUpdated < AUTOSAVE_FREQUENCY) 
            {
                return;
            }
        }

        // The default success handler records the upload time; a caller-supplied handler replaces
        // it, so in that case no stamp is written and the next checked save is not delayed.
        if (onSuccess == null) { onSuccess = new GameDataScript.HttpCallbackDelegate(SaveAutosaveComplete); }

        JSONClass json = Serialize();

        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id", data.GetPData("_id"));
        // _id and _token identify the player to the server in every request this class sends.
        parameters.Add("t", data.GetPData("_token"));
        parameters.Add("d", json.ToString());
        data.POST(HOST_URL + "/save.php", parameters, onSuccess, onFail);
    }

    /// <summary>
    /// Stamps the current time so SaveAutosave's delay check can throttle the next upload.
    /// </summary>
    public void SaveAutosaveComplete(WWW data)
    {
        GameDataScript gameData = GameDataScript.GetInstance();
        gameData.SetPData("_lastUpdatedAutosave", "" + MathLibrary.GetNowInSeconds());
    }

    /// <summary>
    /// Fetches the server copy of the save. Without a stored _id nothing is requested and the
    /// callback runs at once. The callback is kept in a field because the reply arrives later
    /// through OnLoadAutosave or OnFailLoadAutosave.
    /// </summary>
    public void LoadAutosave(OnLoadAutosaveCallback onLoadAutosaveCallback)
    {
        this.onLoadAutosaveCallback = onLoadAutosaveCallback;

        GameDataScript data = GameDataScript.GetInstance();
        if (data.GetPData("_id") == null) {
            onLoadAutosaveCallback();
            return;
        }
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id", data.GetPData("_id"));
        parameters.Add("t", data.GetPData("_token"));
        // Social account fields are added only after SetSocialInfo has supplied an ID.
        if (socialID != null) {
            parameters.Add("sid", socialID);
            parameters.Add("sun", socialUserName);
        }
        data.POST(HOST_URL + "/load.php", parameters, new GameDataScript.HttpCallbackDelegate(OnLoadAutosave), new GameDataScript.HttpCallbackDelegate(OnFailLoadAutosave));
    }

    /// <summary>
    /// Copies each key present in the server reply into GameDataScript and saves, leaving absent
    /// keys as they were. The live fields are not refreshed here; they change only when LoadData
    /// next runs.
    /// </summary>
    private void OnLoadAutosave(WWW data)
    {
        JSONClass json = JSON.Parse(data.text).AsObject;
        GameDataScript gameData = GameDataScript.GetInstance();
        if (json["ts"] != null) {
            gameData.SetPData("ts", "" + (string)json["ts"]);
        }
        if (json["f"] != null) {
            gameData.SetPData("f", "" + (string)json["f"]);
        }
        if (json["lf"] != null) {
            gameData.SetPData("lf", "" + (string)json["lf"]);
        }
        if (json["m"] != null) {
            gameData.SetPData("m", "" + (string)json["m"]);
        }
        if (json["lm"] != null) {
            gameData.SetPData("lm", "" + (string)json["lm"]);
        }
        if (json["g"] != null) {
            gameData.SetPData("g", "" + (string)json["g"]);
        }
        if (json["e"] != null) {
            gameData.SetPData("e", "" + (string)json["e"]);
        }
        if (json["me"] != null) {
            gameData.SetPData("me", "" + (string)json["me"]);
        }
        if (json["tap"] != null) {
            gameData.SetPData("tap", "" + (string)json["tap"]);
        }
        if (json["tasp"] != null) {
            gameData.SetPData("tasp", "" + (string)json["tasp"]);
        }
        if (json["tas"] != null) {
            gameData.SetPData("tas", "" + (string)json["tas"]);
        }
        if (json["qc"] != null) {
            gameData.SetPData("qc", "" + (string)json["qc"]);
        }
        if (json["src"] != null) {
            gameData.SetPData("src", "" + (string)json["src"]);
        }
        if (json["lsrc"] != null) {
            gameData.SetPData("lsrc", "" + (string)json["lsrc"]);
        }
        if (json["sr"] != null) {
            gameData.SetPData("sr", "" + (string)json["sr"]);
        }
        if (json["lo"] != null) {
            gameData.SetPData("lo", "" + (string)json["lo"]);
        }
        if (json["leo"] != null) {
            gameData.SetPData("leo", "" + (string)json["leo"]);
        }
        if (json["lqb"] != null) {
            gameData.SetPData("lqb", "" + (string)json["lqb"]);
        }
        if (json["bte"] != null) {
            gameData.SetPData("bte", "" + (string)json["bte"]);
        }
        if (json["crid"] != null) {
            gameData.SetPData("crid", "" + (string)json["crid"]);
        }
        if (json["tr"] != null) {
            gameData.SetPData("tr", "" + (string)json["tr"]);
        }
        if (json["fbl"] != null) {
            gameData.SetPData("fbl", "" + (string)json["fbl"]);
        }
        if (json["lrl"] != null) {
            gameData.SetPData("lrl", "" + (string)json["lrl"]);
        }
        if (json["tm"] != null) {
            gameData.SetPData("tm", "" + (string)json["tm"]);
        }
        if (json["spn"] != null) {
            gameData.SetPData("spn", "" + (string)json["spn"]);
        }
        if (json["ssn"] != null) {
            gameData.SetPData("ssn", "" + (string)json["ssn"]);
        }
        if (json["zl"] != null) {
            gameData.SetPData("zl", "" + (string)json["zl"]);
        }
        if (json["upm"] != null) {
            gameData.SetPData("upm", "" + (string)json["upm"]);
        }
        if (json["sfx"] != null) {
            gameData.SetPData("sfx", "" + (string)json["sfx"]);
        }
        if (json["bgm"] != null) {
            gameData.SetPData("bgm", "" + (string)json["bgm"]);
        }
        if (json["fp"] != null) {
            gameData.SetPData("fp", "" + (string)json["fp"]);
        }
        if (json["et"] != null) {
            gameData.SetPData("et", "" + (string)json["et"]);
        }
        if (json["st"] != null) {
            gameData.SetPData("st", "" + (string)json["st"]);
        }
        if (json["hfhid"] != null) {
            gameData.SetPData("hfhid", "" + (string)json["hfhid"]);
        }
        if (json["hfhet"] != null) {
            gameData.SetPData("hfhet", "" + (string)json["hfhet"]);
        }
        if (json["hfhcb"] != null) {
            gameData.SetPData("hfhcb", "" + (string)json["hfhcb"]);
        }
        if (json["fplr"] != null) {
            gameData.SetPData("fplr", "" + (string)json["fplr"]);
        }
        if (json["fpt"] != null) {
            gameData.SetPData("fpt", "" + (string)json["fpt"]);
        }
        if (json["pvpbt"] != null) {
            gameData.SetPData("pvpbt", "" + (string)json["pvpbt"]);
        }
        if (json["pvplt"] != null) {
            gameData.SetPData("pvplt", "" + (string)json["pvplt"]);
        }
        if (json["pvpnt"] != null) {
            gameData.SetPData("pvpnt", "" + (string)json["pvpnt"]);
        }
        if (json["pvpbp"] != null) {
            gameData.SetPData("pvpbp", "" + (string)json["pvpbp"]);
        }
        if (json["pvpu"] != null) {
            gameData.SetPData("pvpu", "" + (string)json["pvpu"]);
        }
        if (json["pvpds"] != null) {
            gameData.SetPData("pvpds", "" + (string)json["pvpds"]);
        }
        if (json["pvpd"] != null) {
            gameData.SetPData("pvpd", "" + (string)json["pvpd"]);
        }
        if (json["geid"] != null) {
            gameData.SetPData("geid", "" + (string)json["geid"]);
        }
        if (json["geds"] != null) {
            gameData.SetPData("geds", "" + (string)json["geds"]);
        }
        if (json["ged"] != null) {
            gameData.SetPData("ged", "" + (string)json["ged"]);
        }
        if (json["qmeds"] != null) {
            gameData.SetPData("qmeds", "" + (string)json["qmeds"]);
        }
        if (json["qmed"] != null) {
            gameData.SetPData("qmed", "" + (string)json["qmed"]);
        }
        if (json["meid"] != null) {
            gameData.SetPData("meid", "" + (string)json["meid"]);
        }
        if (json["meds"] != null) {
            gameData.SetPData("meds", "" + (string)json["meds"]);
        }
        if (json["med"] != null) {
            gameData.SetPData("med", "" + (string)json["med"]);
        }
        if (json["hur"] != null) {
            gameData.SetPData("hur", "" + (string)json["hur"]);
        }
        if (json["ur"] != null) {
            gameData.SetPData("ur", "" + (string)json["ur"]);
        }
        if (json["drd"] != null) {
            gameData.SetPData("drd", "" + (string)json["drd"]);
        }
        if (json["lsdb"] != null) {
            gameData.SetPData("lsdb", "" + (string)json["lsdb"]);
        }
        if (json["lrdb"] != null) {
            gameData.SetPData("lrdb", "" + (string)json["lrdb"]);
        }
        // Survivor and room keys are copied for room slots 0 to 10, independent of totalRooms.
        for (int i = 0; i < 11; i++) {
            if (json["sd" + i] != null) {
                gameData.SetPData("sd" + i, "" + (string)json["sd" + i]);
            }
        }
        if (json["itd"] != null) {
            gameData.SetPData("itd", "" + (string)json["itd"]);
        }
        if (json["lq"] != null) {
            gameData.SetPData("lq", "" + (string)json["lq"]);
        }
        if (json["trl"] != null) {
            gameData.SetPData("trl", "" + (string)json["trl"]);
        }
        if (json["tcl"] != null) {
            gameData.SetPData("tcl", "" + (string)json["tcl"]);
        }
        if (json["hxl"] != null) {
            gameData.SetPData("hxl", "" + (string)json["hxl"]);
        }
        for (int i = 0; i < activeQuests.Length; i++) {
            if (json["qis" + i] != null) {
                gameData.SetPData("qis" + i, "" + (string)json["qis" + i]);
            }
        }
        for (int i = 0; i < 11; i++) {
            if (json["rd" + i] != null) {
                gameData.SetPData("rd" + i, "" + (string)json["rd" + i]);
            }
        }
        if (json["h1"] != null) {
            gameData.SetPData("h1", "" + (string)json["h1"]);
        }
        if (json["h2"] != null) {
            gameData.SetPData("h2", "" + (string)json["h2"]);
        }
        if (json["h3"] != null) {
            gameData.SetPData("h3", "" + (string)json["h3"]);
        }
        if (json["h4"] != null) {
            gameData.SetPData("h4", "" + (string)json["h4"]);
        }
        gameData.Save();
        if (onLoadAutosaveCallback != null) { onLoadAutosaveCallback(); }
    }

    /// <summary>
    /// A failed load still runs the callback, so the caller continues with local data.
    /// </summary>
    private void OnFailLoadAutosave(WWW data)
    {
        if (onLoadAutosaveCallback != null) { onLoadAutosaveCallback(); }
    }

    /// <summary>
    /// Adds one token for each full nextTokenTimeout seconds since localLastToken, only while below
    /// MAX_BATTLE_TOKENS. With last 1000, timeout 120 and now 1370, three tokens are added and last
    /// becomes 1360, leaving 10 seconds of progress toward the next one.
    /// </summary>
    public void ComputeBattleTokens()
    {
        // Recompute Battle Tokens
        if (this.battleTokens < MAX_BATTLE_TOKENS)
        {
            double now = MathLibrary.GetNowInSeconds();
            // Nothing changes until at least one whole interval has passed.
            if (this.localLastToken + this.nextTokenTimeout <= now)
            {
                int tokenElapsed = (int)((now - this.localLastToken) / this.nextTokenTimeout);
                this.battleTokens += tokenElapsed;
                this.localLastToken += tokenElapsed * this.nextTokenTimeout;
                // A long absence is capped at MAX_BATTLE_TOKENS, while localLastToken has still
                // moved past all the elapsed intervals.
                if (this.battleTokens > MAX_BATTLE_TOKENS)
                {
                    this.battleTokens = MAX_BATTLE_TOKENS;
                }
            }
        }
    }

    /// <summary>
    /// Seconds until the next token; zero or negative once one is due but ComputeBattleTokens has
    /// not run yet.
    /// </summary>
    public double GetNextBattleTokenIn()
    {
        double now = MathLibrary.GetNowInSeconds();
        return this.localLastToken + this.nextTokenTimeout - now;
    }

    public int GetBattleTokens()
    {
        return this.battleTokens;
    }

    public void SetBattleTokens(int battleTokens)
    {
        this.battleTokens = battleTokens;
    }

    /// <summary>
    /// Replaces count, start and interval together so the regeneration state stays consistent.
    /// </summary>
    public void SetBattleTokens(int battleTokens, double localLastToken, double nextTokenTimeout)
    {
        this.battleTokens = battleTokens;
        this.localLastToken = localLastToken;
        this.nextTokenTimeout = nextTokenTimeout;
    }

    /// <summary>
    /// Seconds until the next collection, negative when it is already due.
    /// </summary>
    public double GetFPCollectIn()
    {
        double now = MathLibrary.GetNowInSeconds();
        return this.localFPLastRedeem + this.nextFPCollectTimeout - now;
    }

    public void SetFPCollectData(double localFPLastRedeem, double nextFPCollectTimeout)
    {
        this.localFPLastRedeem = localFPLastRedeem;
        this.nextFPCollectTimeout = nextFPCollectTimeout;
    }

    /// <summary>
    /// Grants one energy per 180-second boundary crossed since lastEnergyOn, counting boundaries
    /// rather than raw seconds. With lastEnergyOn 900 and now 1500, ticks go from 5 to 8, three
    /// energy are added up to maxEnergy, and lastEnergyOn becomes 1440.
    /// </summary>
    private void ComputeEnergy() {
        double now = MathLibrary.GetNowInSeconds();

        // A first run aligns the start to the current boundary, so no energy is granted for time
        // before the clock started.
        if (lastEnergyOn == 0) {
            double energyticks = Math.Floor(now / SECONDS_PER_ENERGY);
            lastEnergyOn = energyticks * SECONDS_PER_ENERGY;
        }

        double lastEnergyTicks = Math.Floor(lastEnergyOn / SECONDS_PER_ENERGY);
        double newEnergyTicks = Math.Floor(now / SECONDS_PER_ENERGY);
        double energyElapsed = newEnergyTicks - lastEnergyTicks;
        if (energyElapsed > 0) {
            double testEnergy = Math.Min(maxEnergy, energy + energyElapsed);
            // Energy already above the cap, for example from AddEnergy, is left as it is instead
            // of being lowered.
            if (testEnergy > energy) {
                energy = testEnergy;
            }
            // Aligning to the boundary rather than to now keeps the partial block counting toward
            // the next energy.
            lastEnergyOn = newEnergyTicks * SECONDS_PER_ENERGY;
        }
    }

    /// <summary>
    /// Time to the boundary after lastEnergyOn: with last 1440 and now 1500, the next boundary is
    /// 1620 and the result is 120 seconds.
    /// </summary>
    public double GetNextEnergyIn() {
        double now = MathLibrary.GetNowInSeconds();
        double currentSecondTick = Math.Floor(lastEnergyOn / SECONDS_PER_ENERGY);
        double nextSecondTick = (currentSecondTick + 1) * SECONDS_PER_ENERGY;
        return nextSecondTick - now;
    }

    /// <summary>
    /// Negative once the booster cooldown has passed.
    /// </summary>
    public double GetNextQuestBoosterIn() {
        double now = MathLibrary.GetNowInSeconds();
        return lastQuestBoosterOn + QUEST_BOOSTER_TIMEOUT - now;
    }

    /// <summary>
    /// Starts the QUEST_BOOSTER_TIMEOUT wait from now.
    /// </summary>
    public void UseQuestBooster() {
        lastQuestBoosterOn = MathLibrary.GetNowInSeconds();
    }

    /// <summary>
    /// Credits production for the wall-clock time since lastOnline using the cached per-tick rates.
    /// A booster that expired while away is paid first at the boosted rate, then the rates are
    /// rebuilt without it and the rest of the gap is capped at MAX_OFFLINE_EARNINGS. Tech bonuses
    /// scale both totals, the amounts are added under the storage caps, a reward notification is
    /// queued and the game is saved.
    /// </summary>
    private void ComputeOfflineEarnings()
    {
        // Energy and tokens are refreshed even when no production is paid.
        ComputeBattleTokens();
        ComputeEnergy();
        
        // With both rates below one the method returns without paying, queuing a popup or moving
        // lastOnline.
        if (foodPerTick < 1 && materialsPer5Ticks < 1) { return; }
        double now = MathLibrary.GetNowInSeconds();
        double offlineTime = now - lastOnline;
        // Gaps under 60 seconds return before any payout or popup.
        if (offlineTime < 60) { return; }
        
        double offlineFoodEarning = 0;
        double offlineMaterialEarning = 0;

        double time = offlineTime;
        // Applies when the booster ended between lastOnline and now. Rates cached during the boost
        // already include it, so boost is 1; otherwise the multiplier is applied here. Left at
        // 1000, boost ended at 1600, foodPerTick 6, GAME_TICK 3 and multiplier 2 give 600 * 2 * 2
        // = 2400 food.
        if (lastOnline < boosterTimeEnd && now > boosterTimeEnd) {
            time = boosterTimeEnd - lastOnline;
            double boost = bRecalculatedWhileBoosted ? 1 : GetBoostMultiplier(); // at a start the rates are already without the boost
            offlineFoodEarning += time * (foodPerTick / GAME_TICK) * boost;
            // Materials pay once per five ticks, so their per-second rate is materialsPer5Ticks /
            // (5 * GAME_TICK).
            offlineMaterialEarning += (time / 5) * (materialsPer5Ticks / GAME_TICK) * boost;
            lastOnline = boosterTimeEnd;
            // lastOnline moves to the expiry first; because now is past boosterTimeEnd, IsBoosted
            // is false and Recalculate rebuilds unboosted rates for the remaining span.
            Recalculate(false);
            time = now - lastOnline;
        }

        int maxOfflineTime = MAX_OFFLINE_EARNINGS;
        // Only the span after the booster is capped; the boosted span above is not.
        if (time > maxOfflineTime) {
            time = maxOfflineTime; // max offline time = 72 hours
        }
        // 3600 seconds at foodPerTick 6 and GAME_TICK 3 give 3600 * 2 = 7200 food, and
        // materialsPer5Ticks 15 gives 720 * 5 = 3600 materials.
        offlineFoodEarning += time * (foodPerTick / GAME_TICK);
        offlineMaterialEarning += (time / 5) * (materialsPer5Ticks / GAME_TICK);

        if (offlineFoodEarning <= 0 && offlineMaterialEarning <= 0) {
            return;
        }

        // Offline-only multipliers from two tech entries, applied on top of the live rates.
        offlineFoodEarning *= TechData.GetMultiplicativeBonus(1007);
        offlineMaterialEarning *= TechData.GetMultiplicativeBonus(2007);

        // AddFood and AddMaterials clamp to storage, so the amounts shown in the popup can exceed
        // what was actually kept.
        AddFood(offlineFoodEarning);
        AddMaterials(offlineMaterialEarning);
        string desc = "While you were away, your survivors have gathered ";
        desc += "<color=#FF8400>";
        desc += "+" + formatShortCurrency(offlineFoodEarning) + " FOOD";
        desc += "</color>";
        desc += " and ";
        desc += "<color=#00A0FF>";
        desc += "+" + formatShortCurrency(offlineMaterialEarning) + " MATERIALS";
        desc += "</color>";
        desc += "!";
        // Uses the full, uncapped offline time; gaps of a week or more get a generic subtitle
        // instead of an exact duration.
        string subtitle = offlineTime < 7 * 24 * 3600 ? "OFFLINE FOR " + formatLongTime((float)offlineTime) : "YOU WERE OFFLINE FOR A WHILE";
        AddNotification(new NotificationData(
            NotificationData.TYPE_REWARD,
            "RESOURCES COLLECTED!",
            assets.iconFood,
            assets.startQuestPhoto,
            subtitle, 
            desc));
        // Resetting elapsed restarts the partial tick after the payout.
        lastOnline = now;
        elapsed = 0;
        SaveData();
    }

    /// <summary>
    /// Check for ticks after each frame render
    /// </summary>
    private void Update()
    {
        // Converts frame time into whole game ticks: with elapsed 7.5 and GAME_TICK 3, two ticks
        // run and 1.5 seconds carry over. Ticks owed after a slow frame run back to back and are
        // saved once.
        try
        {
            // Nothing runs until Initialize has loaded the save.
            if (bInitialized == false)
            {
                return;
            }

            elapsed += Time.deltaTime;

            if (elapsed >= GAME_TICK)
            {
                int tickCount = (int)Math.Floor(elapsed / GAME_TICK);
                elapsed = elapsed % GAME_TICK;
                for (int i = 0; i < tickCount; i++)
                {
                    Tick();
                }
                // One save per batch of ticks, roughly every GAME_TICK seconds during play.
                SaveData();
            }

            if (currentRoomScript != null)
            {
                // Runs every frame so the room's progress bar moves smoothly between ticks.
                currentRoomScript.UpdateFillBarLength(elapsed, materialTicks);
            }

            // Shows the oldest queued notification only when no notification popup is open; the
            // hide callbacks clear the flag so a later frame can show the next one.
            if (notifications.Count > 0 && !bShowingNotificationPopup)
            {
                bShowingNotificationPopup = true;
                NotificationData data = notifications[0];
                // Perk notifications reuse the new-survivor popup but override its title, subtitle
                // and description text.
                if (data.type == NotificationData.TYPE_PERK)
                {
                    AssetManager.PlayAchievementSFX();
                    NewSurvivorPopup popup = NewSurvivorPopup.GetInstance();
                    popup.SetNewSurvivor(data.survivorData);
                    popup.popupTitle.text = data.title;
                    popup.popupSubtitle.text = data.subtitle;
                    popup.popupDesc.text = data.description;
                    popup.transform.SetParent(popupContainer.gameObject.transform);
                    popup.transform.localPosition = Vector2.zero;
                    popup.transform.localScale = Vector2.one;
                    // The second callback handles the popup's do-not-show-again action, which
                    // turns off perk notifications.
                    popup.Show(OnHideNotificationPopup, HidePerksUnlocked);
                }
                else if (data.type == NotificationData.TYPE_NEW_UNIT_UNLOCKED)
                {
                    AssetManager.PlayAchievementSFX();
                    NewSurvivorPopup popup = NewSurvivorPopup.GetInstance();
                    popup.SetNewSurvivor(data.survivorData);
                    popup.transform.SetParent(popupContainer.gameObject.transform);
                    popup.transform.localPosition = Vector2.zero;
                    popup.transform.localScale = Vector2.one;
                    // Here the do-not-show-again action turns off new-survivor notifications.
                    popup.Show(OnHideNotificationPopup, OnDontShowNewSurvivors);
                }
                else
                {
                    if (data.type == NotificationData.TYPE_REWARD)
                    {
                        AssetManager.PlayAchievementSFX();
                    }
                    BasicPopupScript popup = MakeNotificationPopup(data);
                    popup.transform.SetParent(popupContainer.gameObject.transform);
                    popup.gameObject.SetActive(true);
                    popup.Show(OnHideNotificationPopup, OnDontShowNotificationPopup);
                }
                // Removed after display so each notification is shown once.
                notifications.RemoveAt(0);
            }
        } catch (Exception)
        {
        }
    }

    /// <summary>
    /// Turns off the setting that matches the notification type, then releases the popup gate as a
    /// normal hide does.
    /// </summary>
    private void OnDontShowNotificationPopup(int notificationType)
    {
        if (notificationType == NotificationData.TYPE_NEW_UNIT_UNLOCKED)
        {
            SetNewSurvivorNotificationsEnabled(false);
        }
        else if (notificationType == NotificationData.TYPE_PERK)
        {
            SetPerksUnlockedNotificationsEnabled(false);
        }
        OnHideNotificationPopup();
    }

    private void OnHideNotificationPopup()
    {
        bShowingNotificationPopup = false;
    }

    /// <summary>
    /// Ignores its argument and forwards a fixed type code, adapting the popup's callback signature
    /// to OnDontShowNotificationPopup; HidePerksUnlocked below does the same with its own code.
    /// </summary>
    private void OnDontShowNewSurvivors(int notificationType)
    {
        OnDontShowNotificationPopup(4);
    }

    private void HidePerksUnlocked(int notificationType)
    {
        OnDontShowNotificationPopup(3);
    }

    /// <summary>
    /// Null until Awake has run.
    /// </summary>
    public static MainThread GetInstance()
    {
        return INSTANCE;
    }
    
    public void Recalculate()
    {
        Recalculate(true);
    }

    /// <summary>
    /// Rebuilds every cached rate and cap from rooms, trophies, team heroes, passive heroes and
    /// tech bonuses, then clamps stock to the new caps and applies the booster. Call it after
    /// anything that changes production. Food per tick is per-minute room output times
    /// GAME_TICK/60, so 120 per minute at a 3-second tick gives 6.
    /// </summary>
    public void Recalculate(bool bSave) {

        double ft = 0;
        double ftick = 0;
        double mtick = 0;
        double tap = 0; // total ap
        double tsp = 0; // total sp
        double tapBonus = 0; // total ap Bonus
        double tspBonus = 0; // total sp Bonus
        // Base storage before rooms and trophies, scaled by the multiplier of tech entry 4002.
        double ts = 20000;
        ts *= TechData.GetMultiplicativeBonus(4002);

        // The team is refreshed first because its powers are read throughout this method.
        teamData.Recalculate();

        var roomEnum = allRoomData.GetEnumerator();
        while (roomEnum.MoveNext()) {
            var room = roomEnum.Current;
            int roomID = room.Key;
            RoomData roomData = room.Value;
            ft += roomData.GetTotalFoodPerTap();
            ftick += roomData.GetTotalFoodPerMinute() * (GAME_TICK / 60);
            // Materials are paid per five ticks, so the per-minute rate is scaled by
            // 5*GAME_TICK/60: 60 per minute gives 15 per batch.
            mtick += roomData.GetTotalMaterialPerMinute() * ((5 * GAME_TICK) / 60);
            tap += roomData.GetTotalAttackPower();
            tsp += roomData.GetTotalSpyPower();
            ts += roomData.GetTotalStorage();
        }

        // Storage trophy powers are summed, then multiply total storage once: a base plus rooms of
        // 25000 with trophy powers 0.1 and 0.1 gives 30000.
        double bonusTrophyStoragePowerMultiplier = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext())
        {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            // Trophies missing from the database or of another subtype are skipped.
            if (trophyData == null || trophyData.subType != TrophyData.SUBTYPE_STORAGE) { continue; }
            bonusTrophyStoragePowerMultiplier += trophyData.GetPower(level);
        }
        ts *= 1 + bonusTrophyStoragePowerMultiplier;

        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_FOOD_PER_MIN_FLAT)) { ftick += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_FOOD_PER_MIN_FLAT) * (GAME_TICK / 60); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_MATERIALS_PER_MIN_FLAT)) { mtick += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_MATERIALS_PER_MIN_FLAT) * ((5 * GAME_TICK) / 60); }

        // maxEnergy is rebuilt from 30 on each pass, so losing a hero or tech lowers it again;
        // current energy is not reduced to match.
        maxEnergy = 30;
        maxEnergy += (int)TechData.GetAdditiveBonus(2);
        if (teamData.HasPower(HeroData.POWER_PLUS_GAS)) { maxEnergy += (int)teamData.GetPowerValue(HeroData.POWER_PLUS_GAS); }
        if (teamData.HasPower(HeroData.POWER_PLUS_GAS_ICE)) { maxEnergy += (int)teamData.GetPowerValue(HeroData.POWER_PLUS_GAS_ICE); }

        // Attack power adds flat team and hero amounts first, then multiplies by (1 + team
        // multiplier) and finally by (1 + tapBonus). Rooms 100, flat 20, team multiplier 0.5 and
        // tapBonus 0.2 give 120 * 1.5 * 1.2 = 216.
        double teamAttackPowerMultiplier = teamData.GetTeamAttackPowerMultiplier();
        if (teamData.HasPower(HeroData.POWER_PLUS_TEAM_AP_PERCENT)) { teamAttackPowerMultiplier *= 1 + teamData.GetPowerValue(HeroData.POWER_PLUS_TEAM_AP_PERCENT); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_AP_FLAT)) { tap += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_FLAT); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_AP_FLAT_ICE)) { tap += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_FLAT_ICE); }
        tap *= 1 + teamAttackPowerMultiplier;

        // Per-hero bonuses scale with the number of heroes that have an XP entry.
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_AP_PER_HERO)) { tapBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_PER_HERO) * heroXpLevels.Count; }
        // Scales with maxEnergy in steps of ten, so it depends on the energy powers applied just
        // above.
        if (teamData.HasPower(HeroData.POWER_PLUS_GAS_ATTACK)) { tapBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_GAS_ATTACK) * (maxEnergy / 10); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_AP_PERCENT)) { tapBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_PERCENT); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_SP_FLAT)) { tsp += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_SP_FLAT); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_SP_PER_HERO)) { tspBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_SP_PER_HERO) * heroXpLevels.Count; }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_SP_PERCENT)) { tspBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_SP_PERCENT); }
        if (teamData.HasPower(HeroData.POWER_PLUS_TOTAL_AP_SP_PERCENT)) {
            tapBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_SP_PERCENT);
            tspBonus += teamData.GetPowerValue(HeroData.POWER_PLUS_TOTAL_AP_SP_PERCENT);
        }

        // Passive heroes contribute whether or not they are on the team, once they have at least 1
        // XP; their powerID decides whether the value goes to attack, spy, both, or flat storage.
        HeroDB heroDB = HeroDB.GetInstance();
        for (int i = 0; i < HeroDB.PASSIVE_HERO_IDS.Length; i++) {
            int heroID = HeroDB.PASSIVE_HERO_IDS[i];
            double heroXP = GetHeroXp(heroID);
            if (heroXP < 1) { continue; }
            double heroLevel = HeroData.GetHeroLevel(heroXP);
            HeroData heroData = heroDB.GetHeroData(heroID);
            if (heroData.powerID == 15) {
                tapBonus += heroData.GetPowerValue(heroLevel);
            } else if (heroData.powerID == 16) {
                tspBonus += heroData.GetPowerValue(heroLevel);
            } else if (heroData.powerID == 19) {
                tapBonus += heroData.GetPowerValue(heroLevel);
                tspBonus += heroData.GetPowerValue(heroLevel);
            } else if (heroData.powerID == 5) {
                ts += heroData.GetPowerValue(heroLevel);
            }
        }

        // Spy power follows the attack pattern without the team multiplier step.
        tap *= 1 + tapBonus;
        tsp *= 1 + tspBonus;
        // A tap yields at least 1 food before the boost.
        foodPerTap = Math.Max(1,ft);
        foodPerTick = ftick;
        materialsPer5Ticks = mtick;
        // Totals are rounded up to whole numbers.
        totalAP = Math.Ceiling(tap);
        totalSP = Math.Ceiling(tsp);
        totalStorage = Math.Ceiling(ts);
        // Food and material caps add tech bonuses as fractions of total storage: 30000 with a 0.1
        // food bonus gives 33000.
        totalFoodStorage = totalStorage * (1 + TechData.GetAdditiveBonus(1002) + TechData.GetAdditiveBonus(1009));
        totalMaterialStorage = totalStorage * (1 + TechData.GetAdditiveBonus(2002));

        // Stock above a cap that has just shrunk is cut down to the cap.
        if (food > totalFoodStorage) { food = totalFoodStorage; }
        if (materials > totalMaterialStorage) { materials = totalMaterialStorage; }

        // apply boosts
        if (IsBoosted())
        {
            // The boost multiplies the final rates, which is why ComputeOfflineEarnings checks
            // this flag before multiplying again.
            bRecalculatedWhileBoosted = true;
            double boostMulti = GetBoostMultiplier();
            foodPerTap *= boostMulti;
            foodPerTick *= boostMulti;
            materialsPer5Ticks *= boostMulti;
        }
        else
        {
            bRecalculatedWhileBoosted = false;
        }

        if (bSave) { SaveData(); }
    }

    /// <summary>
    /// Lets every room rebuild its own derived values; global totals still need Recalculate
    /// afterwards.
    /// </summary>
    public void RecalculateRooms()
    {
        var roomEnum = allRoomData.GetEnumerator();
        while (roomEnum.MoveNext())
        {
            var room = roomEnum.Current;
            RoomData roomData = room.Value;
            roomData.Recalculate();
        }
    }

    /// <summary>
    /// Unknown room IDs are ignored.
    /// </summary>
    public void RecalculateRoom(int roomID)
    {
        if (!this.allRoomData.ContainsKey(roomID)) { return; }
        this.allRoomData[roomID].Recalculate();
    }
    
    /// <summary>
    /// Compares wall-clock seconds against boosterTimeEnd, so a booster keeps counting down while
    /// the app is closed.
    /// </summary>
    public bool IsBoosted()
    {
        return MathLibrary.GetNowInSeconds() < boosterTimeEnd;
    }

    /// <summary>
    /// Base double production plus an additive tech bonus: a bonus of 0.5 gives 2.5.
    /// </summary>
    public double GetBoostMultiplier()
    {
        double multi = 2;
        multi += TechData.GetAdditiveBonus(4009);
        return multi;
    }

    /// <summary>
    /// A multiplier of 2.5 becomes "2.5 x Produce".
    /// </summary>
    public string GetBoostMultiplierForDisplay()
    {
        return GetBoostMultiplier() + " x Produce";
    }

    /// <summary>
    /// One game step: rebuild rates if a booster has run out, refresh energy and tokens, pay food
    /// every tick and materials every fifth tick, refresh the room view and advance lastOnline.
    /// </summary>
    private void Tick()
    {
        // Rates cached with the boost stay inflated until this rebuild; Recalculate() also saves.
        if (bRecalculatedWhileBoosted && !IsBoosted()) { Recalculate(); }
        ComputeEnergy();
        ComputeBattleTokens();

        if (foodPerTick > 0)
        {
            AddFood(foodPerTick);
            // Only the whole part is shown as floating text; fractional production still accrues.
            double perTickDisplayed = Math.Floor(foodPerTick);
            if (perTickDisplayed > 0 && this.currentRoomScript != null)
            {
                this.currentRoomScript.AddFoodTextDrop(perTickDisplayed);
            }
        }
        if (materialsPer5Ticks > 0)
        {
            materialTicks++;
            // Materials pay once every five ticks, 15 seconds at a 3-second tick.
            if (materialTicks >= 5)
            {
                materialTicks = 0;
                AddMaterials(materialsPer5Ticks);
                double perTickDisplayed = Math.Floor(materialsPer5Ticks);
                if (perTickDisplayed > 0 && this.currentRoomScript != null)
                {
                    this.currentRoomScript.AddMaterialTextDrop(perTickDisplayed);
                }
            }
        }
        if (currentRoomScript != null)
        {
            currentRoomScript.Refresh();
        }
        double now = MathLibrary.GetNowInSeconds();
        // lastOnline only moves forward, so a clock set backwards does not lower it.
        if (now > lastOnline) {
            lastOnline = now;
        }
    }

    /// <summary>
    /// Queued for Update to display in arrival order.
    /// </summary>
    public void AddNotification(NotificationData data)
    {
        notifications.Add(data);
    }

    /// <summary>
    /// Negative amounts spend food, and only positive amounts count toward lifetimeFood. The result
    /// is clamped to totalFoodStorage, which Recalculate sets.
    /// </summary>
    public void AddFood(double food)
    {
        this.food += food;
        if (food > 0)
        {
            this.lifetimeFood += food;
        }
        if (this.food > this.totalFoodStorage)
        {
            this.food = this.totalFoodStorage;
        }
    }

    /// <summary>
    /// Same rules as AddFood, applied to materials and their own cap.
    /// </summary>
    public void AddMaterials(double materials)
    {
        this.materials += materials;
        if (materials > 0)
        {
            this.lifetimeMaterials += materials;
        }
        if (this.materials > this.totalMaterialStorage)
        {
            this.materials = this.totalMaterialStorage;
        }
    }

    /// <summary>
    /// Overwrites the balance; OnSubmitReceiptSuccess uses it to take the server's total.
    /// </summary>
    public void SetGems(double gems)
    {
        this.gems = gems;
    }

    public void AddGems(double gems)
    {
        this.gems += gems;
    }

    public double GetFood()
    {
        return food;
    }

    public double GetMaterials()
    {
        return materials;
    }

    public double GetTotalStorage()
    {
        return totalStorage;
    }

    public double GetTotalFoodStorage()
    {
        return totalFoodStorage;
    }

    public double GetTotalMaterialStorage()
    {
        return totalMaterialStorage;
    }
    
    public double GetGems()
    {
        return gems;
    }

    public double GetEnergy()
    {
        return energy;
    }

    public double GetMaxEnergy()
    {
        return maxEnergy;
    }

    /// <summary>
    /// Can push energy above maxEnergy; only a negative result is raised to zero.
    /// </summary>
    public void AddEnergy(double energy)
    {
        this.energy += energy;
        if (this.energy < 0)
        {
            this.energy = 0;
        }
    }

    public double GetItemQty(int itemID)
    {
        if (!this.itemData.ContainsKey(itemID)) { return 0; }
        return this.itemData[itemID];
    }

    /// <summary>
    /// Missing items start at zero, and spending more than owned floors the quantity at zero.
    /// </summary>
    public void AddItem(int itemID, double qty)
    {
        if (!this.itemData.ContainsKey(itemID)) { this.itemData[itemID] = 0; }
        this.itemData[itemID] += qty;
        if (this.itemData[itemID] < 0)
        {
            this.itemData[itemID] = 0;
        }
    }

    public double GetChemicals()
    {
        return chemicals;
    }
    /// <summary>
    /// Only gains count toward lifetimeChemicals.
    /// </summary>
    public void AddChemicals(double chemicals)
    {
        this.chemicals += chemicals;
        if (chemicals > 0)
        {
            lifetimeChemicals += chemicals;
        }
    }

    /// <summary>
    /// These colored tech plan helpers each map to a fixed item ID in itemData.
    /// </summary>
    public double GetRedTechPlans()
    {
        return GetItemQty(4);
    }

    public void AddRedTechPlans(double qty)
    {
        AddItem(4, qty);
    }

    public double GetPinkTechPlans()
    {
        return GetItemQty(5);
    }

    public void AddPinkTechPlans(double qty)
    {
        AddItem(5, qty);
    }
    
    public double GetBlueTechPlans()
    {
        return GetItemQty(3);
    }

    public void AddBlueTechPlans(double qty)
    {
        AddItem(3, qty);
    }

    public double GetGreenTechPlans()
    {
        return GetItemQty(2);
    }

    public void AddGreenTechPlans(double qty)
    {
        AddItem(2, qty);
    }

    public double GetTealTechPlans()
    {
        return GetItemQty(1);
    }

    public void AddTealTechPlans(double qty)
    {
        AddItem(1, qty);
    }

    /// <summary>
    /// Ticks per minute is 60/GAME_TICK, so 6 per tick at 3 seconds shows 120.
    /// </summary>
    public string GetFoodPerMinuteDisplay()
    {
        return formatLongCurrency(this.foodPerTick * (60 / GAME_TICK));
    }

    /// <summary>
    /// Material batches per minute is 60/(5*GAME_TICK) = 12/GAME_TICK: 15 per batch at 3 seconds
    /// shows 60.
    /// </summary>
    public string GetMaterialsPerMinuteDisplay()
    {
        return formatLongCurrency(this.materialsPer5Ticks * (12 / GAME_TICK));
    }

    public double GetFoodPerTick()
    {
        return foodPerTick;
    }

    public double GetMaterialPerMinute()
    {
        return materialsPer5Ticks * (12f / GAME_TICK);
    }

    public double GetFoodPerMinute()
    {
        return foodPerTick * (60 / GAME_TICK);
    }

    public string GetFoodPerTapDisplay()
    {
        return formatLongCurrency(this.foodPerTap);
    }

    public double GetFoodPerTap()
    {
        return foodPerTap;
    }

    public string GetCurrentFoodDisplay()
    {
        return formatLongCurrency(food);
    }

    public string GetCurrentMaterialsDisplay()
    {
        return formatLongCurrency(materials);
    }

    public string GetCurrentGemsDisplay()
    {
        return formatTinyCurrency(gems);
    }
    
    /// <summary>
    /// Values below a million print as whole grouped numbers; larger ones are divided by the
    /// largest power of 1000 they reach and shown with two or three decimals and a suffix. 1234567
    /// has exponent 6 and thousandth 2, so 1.234567 prints as 1.235M. From suffix index 58 it hands
    /// off to formatTinyCurrency.
    /// </summary>
    public static string formatLongCurrency(double coins)
    {
        int exp = (int)Math.Log(coins, 10);
        // thousandth counts whole groups of three digits above the first.
        int thousandth = exp / 3;
        if (thousandth < 2)
        {
            return string.Format("{0:#" + groupSeparator + "###0}", coins);
        }
        if (thousandth >= 58)
        {
            return formatTinyCurrency(coins);
        }
        double scaledCoins = coins / Math.Pow(10, thousandth * 3);
        return String.Format("{0:#" + groupSeparator + "###" + decimalSeparator + "00#}", scaledCoins) + GetCoinSuffix(thousandth);
    }

    /// <summary>
    /// Like formatLongCurrency but abbreviates from a thousand upward with at most one decimal:
    /// 12345 becomes 12.3k.
    /// </summary>
    public static string formatShortCurrency(double coins)
    {
        int exp = (int)Math.Log(coins, 10);
        int thousandth = exp / 3;
        if (thousandth < 1)
        {
            return string.Format("{0:#" + groupSeparator + "###0}", coins);
        }
        if (thousandth >= 58)
        {
            return formatTinyCurrency(coins);
        }
        double scaledCoins = coins / Math.Pow(10, thousandth * 3);
        return String.Format("{0:#" + groupSeparator + "###" + decimalSeparator + "#}", scaledCoins) + GetCoinSuffix(thousandth);
    }

    /// <summary>
    /// Keeps one optional decimal below a thousand, so 5.5 stays 5.5, and abbreviates above it like
    /// formatShortCurrency; with no upper check, indexes past the named suffixes get the E+ form
    /// from GetCoinSuffix.
    /// </summary>
    public static string formatTinyCurrency(double coins)
    {
        int exp = (int)Math.Log(coins, 10);
        int thousandth = exp / 3;
        if (thousandth < 1)
        {
            return string.Format("{0:#" + groupSeparator + "###0" + decimalSeparator + "#}", coins);
        }
        double scaledCoins = coins / Math.Pow(10, thousandth * 3);
        return String.Format("{0:#" + groupSeparator + "###" + decimalSeparator + "#}", scaledCoins) + GetCoinSuffix(thousandth);
    }

    // returns a formatted time string for cooldowns, e.g. 4 hrs 35 min and 7 secs becomes 04:35:07, or 2 min 4 sec becomes 00:02:04
    public static string formatTime(double seconds)
    {
        // Hours are not wrapped into days, so 90000 seconds gives 25:00:00.
        double hours = Math.Floor(seconds / 3600);
        double minutes = Math.Floor((seconds % 3600) / 60);
        double secs = Math.Floor((seconds % 60));
        return String.Format("{0:#00}", hours) + ":" +
            String.Format("{0:00}", minutes) + ":" + 
            String.Format("{0:00}", secs);
    }
    /// <summary>
    /// Minutes are not wrapped into hours: 3700 seconds gives 61:40.
    /// </summary>
    public static string formatTinyTime(double seconds)
    {
        double minutes = Math.Floor(seconds / 60);
        double secs = Math.Floor((seconds % 60));
        return String.Format("{0:00}", minutes) + ":" + 
            String.Format("{0:00}", secs);
    }
    public static string formatBigTime(double seconds)
    {
        return formatBigTime(seconds, false);
    }

    /// <summary>
    /// Seconds appear only when requested or under a day: 3661 gives 1h 1m 1s, while 90061 gives 1d
    /// 1h 1m.
    /// </summary>
    public static string formatBigTime(double seconds, bool bShowSeconds) { // 0d 0h 0m 0s
        double days = Math.Floor(seconds / 86400);
        double hours = Math.Floor((seconds % 86400) / 3600);
        double minutes = Math.Floor((seconds % 3600) / 60);
        double secs = Math.Floor((seconds % 60));
        string txt = String.Format("{0:#0}", hours) + "h " + String.Format("{0:0}", minutes) + "m";
        if (days > 0) {
            txt = String.Format("{0:#0}", days) + "d " + txt;
        }
        if (bShowSeconds || days <= 0) {
            txt += " " + String.Format("{0:0}", secs) + "s";
        }
        return txt;
    }
    /// <summary>
    /// No days unit here, so 90000 seconds gives 25h 0m 0s.
    /// </summary>
    public static string formatLongTime(double seconds) { // 0h 0m 0s
        double hours = Math.Floor(seconds / 3600);
        double minutes = Math.Floor((seconds % 3600) / 60);
        double secs = Math.Floor((seconds % 60));
        return String.Format("{0:#0}", hours) + "h " + String.Format("{0:0}", minutes) + "m " + String.Format("{0:0}", secs) + "s";
    }
    /// <summary>
    /// 86405 seconds gives 1d 5s, since zero hours and minutes are dropped, while 3600 gives 1h 0m
    /// 0s because minutes are kept whenever hours are shown.
    /// </summary>
    public static string formatShortTime(double seconds) { // 0d 0h 0m 0s (only includes units that are greater than 0 when starting from biggest unit -- e.g. 1 day and 0 hour but includes 0 minutes)
        double days = Math.Floor(seconds / 86400);
        double hours = Math.Floor((seconds % 86400) / 3600);
        double minutes = Math.Floor((seconds % 3600) / 60);
        double secs = Math.Floor((seconds % 60));
        string txt = string.Empty;
        if(days > 0) {
            txt += String.Format("{0:#0}", days) + "d ";
        }
        if(hours > 0) {
            txt += String.Format("{0:#0}", hours) + "h ";
        }
        if(hours > 0 || minutes > 0) {
            txt += String.Format("{0:0}", minutes) + "m ";
        }
        txt += String.Format("{0:0}", secs) + "s";
        return txt;
    }
    
    /// <summary>
    /// Maps a power-of-1000 index to its display suffix; indexes from 58 up fall back to scientific
    /// form, 58 giving E+174.
    /// </summary>
    private static string GetCoinSuffix(int thousandth)
    {
        switch (thousandth)
        {
            case 0:
                return string.Empty;
            case 1:
                return "k";
            case 2:
                return "M";
            case 3:
                return "B";
            case 4:
                return "T";
            case 5:
                return "Q";
            case 6:
                return "aa";
            case 7:
                return "bb";
            case 8:
                return "cc";
            case 9:
                return "dd";
            case 10:
                return "ee";
            case 11:
                return "ff";
            case 12:
                return "gg";
            case 13:
                return "hh";
            case 14:
                return "ii";
            case 15:
                return "jj";
            case 16:
                return "kk";
            case 17:
                return "ll";
            case 18:
                return "mm";
            case 19:
                return "nn";
            case 20:
                return "oo";
            case 21:
                return "pp";
            case 22:
                return "qq";
            case 23:
                return "rr";
            case 24:
                return "ss";
            case 25:
                return "tt";
            case 26:
                return "uu";
            case 27:
                return "vv";
            case 28:
                return "ww";
            case 29:
                return "xx";
            case 30:
                return "yy";
            case 31:
                return "zz";
            case 32:
                return "a*";
            case 33:
                return "b*";
            case 34:
                return "c*";
            case 35:
                return "d*";
            case 36:
                return "e*";
            case 37:
                return "f*";
            case 38:
                return "g*";
            case 39:
                return "h*";
            case 40:
                return "i*";
            case 41:
                return "j*";
            case 42:
                return "k*";
            case 43:
                return "l*";
            case 44:
                return "m*";
            case 45:
                return "n*";
            case 46:
                return "o*";
            case 47:
                return "p*";
            case 48:
                return "q*";
            case 49:
                return "r*";
            case 50:
                return "s*";
            case 51:
                return "t*";
            case 52:
                return "u*";
            case 53:
                return "v*";
            case 54:
                return "w*";
            case 55:
                return "x*";
            case 56:
                return "y*";
            case 57:
                return "z*";
            default:
                if (thousandth >= 58)
                {
                    return "E+" + (thousandth * 3);
                }
                return string.Empty;
        }
    }

    /// <summary>
    /// Returns the live list, or null for a room with no survivors.
    /// </summary>
    public List<string> GetRoomSurvivors(int roomID)
    {
        if (roomSurvivors.ContainsKey(roomID))
        {
            return roomSurvivors[roomID];
        }
        return null;
    }

    public SurvivorData GetSurvivorData(string survivorID)
    {
        if (survivorData.ContainsKey(survivorID))
        {
            return survivorData[survivorID];
        }
        return null;
    }

    /// <summary>
    /// Unknown survivors report level 0.
    /// </summary>
    public int GetSurvivorLevel(string survivorID)
    {
        if (survivorData.ContainsKey(survivorID))
        {
            return survivorData[survivorID].level;
        }
        return 0;
    }

    /// <summary>
    /// Returns the live dictionary itself, so changes by callers feed straight into saves and
    /// recalculations.
    /// </summary>
    public Dictionary<int, int> GetTrophies()
    {
        return this.trophyLevels;
    }

    public int GetTrophyLevel(int trophyID)
    {
        if (trophyLevels.ContainsKey(trophyID))
        {
            return trophyLevels[trophyID];
        }
        return 0;
    }

    /// <summary>
    /// Removes an owned trophy, refunds chemicals based on its level and the number of trophies
    /// held, and recalculates with a save. The refund is added directly rather than through
    /// AddChemicals, so lifetimeChemicals does not grow.
    /// </summary>
    public void RecycleTrophy(int trophyID)
    {
        if (GetTrophyLevel(trophyID) < 1) { return; }
        double yield = TrophyData.GetRecycleRefund(trophyLevels[trophyID], GetTrophies().Count);
        this.chemicals += yield;
        trophyLevels.Remove(trophyID);
        Recalculate();
    }

    /// <summary>
    /// Adds one level, so an unowned trophy starts at level 1; rates are not recalculated here.
    /// </summary>
    public void UpgradeTrophy(int trophyID)
    {
        if (!trophyLevels.ContainsKey(trophyID))
        {
            trophyLevels[trophyID] = 0;
        }
        trophyLevels[trophyID]++;
    }

    public int GetTechLevel(int techID)
    {
        if (techLevels.ContainsKey(techID))
        {
            return techLevels[techID];
        }
        return 0;
    }

    /// <summary>
    /// Adds one level, so an unknown tech starts at level 1; rates are not recalculated here.
    /// </summary>
    public void UpgradeTech(int techID)
    {
        if (!techLevels.ContainsKey(techID))
        {
            techLevels[techID] = 0;
        }
        techLevels[techID]++;
    }

    public double GetHeroXp(int heroID)
    {
        if (heroXpLevels.ContainsKey(heroID))
        {
            return heroXpLevels[heroID];
        }
        return 0;
    }

    /// <summary>
    /// Overwrites XP, storing the int argument as a double.
    /// </summary>
    public void SetHeroXp(int heroID, int xp)
    {
        heroXpLevels[heroID] = xp;
    }

    /// <summary>
    /// Unknown heroes start at 0; the first call also adds the hero to the count used by per-hero
    /// bonuses in Recalculate.
    /// </summary>
    public void AddHeroXp(int heroID, double xp)
    {
        if (!heroXpLevels.ContainsKey(heroID))
        {
            heroXpLevels[heroID] = 0;
        }
        heroXpLevels[heroID] += xp;
    }

    public LootDB GetLootDB()
    {
        return this.lootDB;
    }

    public TechDB GetTechDB()
    {
        return this.techDB;
    }

    public double GetLootQuantity(int lootID)
    {
        if (lootQuantities.ContainsKey(lootID))
        {
            return lootQuantities[lootID];
        }
        return 0;
    }

    public void AddLoot(int lootID, double qty)
    {
        AddLoot(lootID, qty, true);
    }

    /// <summary>
    /// Stacks are capped at 99999 after adding. With bRecalculate false, callers can add several
    /// loot types and recalculate once.
    /// </summary>
    public void AddLoot(int lootID, double qty, bool bRecalculate)
    {
        if (lootQuantities.ContainsKey(lootID))
        {
            lootQuantities[lootID] += qty;
        }
        else
        {
            lootQuantities[lootID] = qty;
        }
        if (lootQuantities[lootID] > 99999)
        {
            lootQuantities[lootID] = 99999;
        }
        if (bRecalculate) { Recalculate(); }
    }

    /// <summary>
    /// Duplicate room IDs are ignored, so the first RoomData for an ID stays.
    /// </summary>
    public void AddRoom(RoomData data)
    {
        if (allRoomData.ContainsKey(data.roomID))
        {
            return;
        }
        allRoomData.Add(data.roomID, data);
        this.RecalculateRoom(data.roomID);
    }

    public RoomData GetRoomData(int roomID)
    {
        if (allRoomData.ContainsKey(roomID))
        {
            return allRoomData[roomID];
        }
        return null;
    }

    public void AddSurvivor(SurvivorData data)
    {
        AddSurvivor(data, true);
    }

    /// <summary>
    /// Registers a survivor in both maps, resets and recomputes its stats, and optionally rebuilds
    /// its room and the global rates without saving. An equal survivor object already stored is
    /// ignored; the check scans every stored survivor.
    /// </summary>
    private void AddSurvivor(SurvivorData data, bool bRecalculate)
    {
        if (this.survivorData.ContainsValue(data))
        {
            return;
        }
        int roomID = data.GetRoomID();
        this.survivorData.Add(data.survivorID, data);
        if (!this.roomSurvivors.ContainsKey(roomID)) { this.roomSurvivors.Add(roomID, new List<string>()); }
        this.roomSurvivors[roomID].Add(data.survivorID);
        data.Reset();
        data.Recompute(false);
        if (bRecalculate)
        {
            RecalculateRoom(roomID);
            Recalculate(false);
        }
    }

    /// <summary>
    /// Removes the survivor from both maps and rebuilds its room and the global rates without
    /// saving; survivors not stored are ignored.
    /// </summary>
    public void RemoveSurvivor(SurvivorData data)
    {
        if (!this.survivorData.ContainsValue(data))
        {
            return;
        }
        this.survivorData.Remove(data.survivorID);
        int roomID = data.GetRoomID();
        this.roomSurvivors[roomID].Remove(data.survivorID);
        RecalculateRoom(roomID);
        Recalculate(false);
    }

    /// <summary>
    /// Takes the room's next survivor ID and advances its counter, so each call returns a new ID.
    /// For a room not yet added it returns roomID:0 without advancing anything.
    /// </summary>
    public string GetNextSurvivorID(int roomID)
    {
        if (!this.allRoomData.ContainsKey(roomID)) { return roomID + ":0"; } // unlocked new room
        string result = allRoomData[roomID].GetNextSurvivorID();
        allRoomData[roomID].IncrementSurvivorID();
        return result;
    }

    public void UpgradeSurvivor(string survivorID, int level)
    {
        UpgradeSurvivor(survivorID, level, true);
    }

    /// <summary>
    /// Adds level to the survivor's current level. With bRecompute false, stats and rates stay as
    /// they were until a later recompute, letting callers batch several upgrades.
    /// </summary>
    public void UpgradeSurvivor(string survivorID, int level, bool bRecompute)
    {
        if (!this.survivorData.ContainsKey(survivorID))
        {
            return;
        }
        this.survivorData[survivorID].level += level;
        if (bRecompute)
        {
            this.survivorData[survivorID].Recompute(true);
            RecalculateRoom(this.survivorData[survivorID].GetRoomID());
            Recalculate(false);
        }
    }

    /// <summary>
    /// Rooms without a survivor list report 1.
    /// </summary>
    public int GetPopulation(int roomID)
    {
        if (roomSurvivors.ContainsKey(roomID))
        {
            return roomSurvivors[roomID].Count;
        }
        return 1;
    }

    /// <summary>
    /// Unknown rooms report 1.
    /// </summary>
    public double GetMaxPopulation(int roomID)
    {
        RoomData room = GetRoomData(roomID);
        if (room != null)
        {
            return room.GetMaxPopulation();
        }
        return 1;
    }

    /// <summary>
    /// One tap adds foodPerTap under the storage cap and refreshes the room's food and upgrade
    /// panel when a room is shown.
    /// </summary>
    public void Tap()
    {
        AddFood(this.foodPerTap);
        if (currentRoomScript != null)
        {
            this.currentRoomScript.RefreshFood();
            this.currentRoomScript.RefreshUpgradeSurvivorPanel();
        }
    }
    
    public double GetTotalAttackPower()
    {
        return totalAP;
    }

    public double GetTotalSpyPower()
    {
        return totalSP;
    }
    
    /// <summary>
    /// Spy power of one survivor: room-modified base times (1 + percent bonuses from class loot and
    /// spy trophies) plus flat loot bonuses. Loot power 6 adds flat, power 7 adds to the
    /// percentage, and stacks under 1 are skipped. Base 100, loot percent 0.2, trophy 0.1 and flat
    /// 15 give 100 * 1.3 + 15 = 145.
    /// </summary>
    public double GetSurvivorSpyPower(string survivorID)
    {
        SurvivorData data = GetSurvivorData(survivorID);
        if (data == null) { return 0; }
        RoomData roomData = GetRoomData(data.GetRoomID());
        int lvl = data.level;
        
        double sp = roomData.GetModifiedSpyPower(data, lvl);
        double perkMultiPercent = 0;
        double multiplier = 0;
        List<int> lootIDs = lootDB.GetLootIDsOf(data.classID);
        for (int i = 0; i < lootIDs.Count; i++)
        {
            int id = lootIDs[i];
            double lootQty = GetLootQuantity(id);
            LootData loot = lootDB.GetLootData(id);
            if (loot == null || lootQty < 1) { continue; }
            if (loot.lootPower != 6 && loot.lootPower != 7) { continue; }
            if (loot.lootPower == 6)
            {
                multiplier += loot.GetBonus(lootQty);
            }
            else
            {
                perkMultiPercent += loot.GetBonus(lootQty);
            }
        }

        double bonusTrophyMulti = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext())
        {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            if (trophyData == null) { continue; }
            if (!trophyData.AffectsClass(data.classID)) { continue; }
            if (trophyData.subType != TrophyData.SUBTYPE_SPY_POWER) { continue; }
            bonusTrophyMulti += trophyData.GetPower(level);
        }
        
        return sp * (1 + perkMultiPercent + bonusTrophyMulti) + multiplier;
    }

    /// <summary>
    /// Same shape as GetSurvivorSpyPower, with loot power 2 as flat, power 5 as percent, and attack
    /// power trophies.
    /// </summary>
    public double GetSurvivorAttackPower(string survivorID) {
        SurvivorData data = GetSurvivorData(survivorID);
        if (data == null) { return 0; }
        RoomData roomData = GetRoomData(data.GetRoomID());
        int lvl = data.level;

        double ap = roomData.GetModifiedAttackPower(data, lvl);
        double perkMultiPercent = 0;
        double multiplier = 0;
        List<int> lootIDs = lootDB.GetLootIDsOf(data.classID);
        for (int i = 0; i < lootIDs.Count; i++) {
            int id = lootIDs[i];
            double lootQty = GetLootQuantity(id);
            LootData loot = lootDB.GetLootData(id);
            if (loot == null || lootQty < 1) { continue; }
            if (loot.lootPower != 2 && loot.lootPower != 5) { continue; }
            if (loot.lootPower == 2) {
                multiplier += loot.GetBonus(lootQty);
            } else {
                perkMultiPercent += loot.GetBonus(lootQty);
            }
        }

        double bonusTrophyMulti = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext()) {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            if (trophyData == null) { continue; }
            if (!trophyData.AffectsClass(data.classID)) { continue; }
            if (trophyData.subType != TrophyData.SUBTYPE_ATTACK_POWER) { continue; }
            bonusTrophyMulti += trophyData.GetPower(level);
        }

        return ap * (1 + perkMultiPercent + bonusTrophyMulti) + multiplier;
    }

    /// <summary>
    /// Food per tap from one survivor. Unlike the power methods, the factor has no built-in 1: the
    /// survivor's perk bonus is the base, plus percent loot (power 3) and tap trophies, then flat
    /// loot (power 0). Base 10, perk 1, loot 0.5 and trophy 0.25 give 10 * 1.75 plus the flat
    /// amount.
    /// </summary>
    public double GetLeaderFoodPerTap(string survivorID)
    {
        SurvivorData data = GetSurvivorData(survivorID);
        if (data == null) { return 0; }
        RoomData roomData = GetRoomData(data.GetRoomID());
        int lvl = data.level;
        double fptInBaseValue = roomData.GetModifiedFoodPerTap(data, lvl);

        double featureBonus = data.GetPerkBonus();
        double featureMultiplier = 0;
        double additive = 0;
        List<int> lootIDs = lootDB.GetLootIDsOf(data.classID);
        for (int i = 0; i < lootIDs.Count; i++)
        {
            int id = lootIDs[i];
            double lootQty = GetLootQuantity(id);
            LootData loot = lootDB.GetLootData(id);
            if (loot == null || lootQty < 1) { continue; }
            if (loot.lootPower != 0 && loot.lootPower != 3) { continue; }
            if (loot.lootPower == 0)
            {
                additive += loot.GetBonus(lootQty);
            }
            else
            {
                featureMultiplier += loot.GetBonus(lootQty);
            }
        }

        double bonusTrophyMulti = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext())
        {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            if (trophyData == null) { continue; }
            if (!trophyData.AffectsClass(data.classID)) { continue; }
            if (trophyData.subType != TrophyData.SUBTYPE_TAP) { continue; }
            bonusTrophyMulti += trophyData.GetPower(level);
        }
        return fptInBaseValue * (featureBonus + featureMultiplier + bonusTrophyMulti) + additive;
    }

    /// <summary>
    /// Same formula as GetLeaderFoodPerTap using the room's per-minute food base and food trophies.
    /// </summary>
    public double GetSurvivorFoodPerMinute(string survivorID) {
        SurvivorData data = GetSurvivorData(survivorID);
        if (data == null) { return 0; }
        RoomData roomData = GetRoomData(data.GetRoomID());
        int lvl = data.level;
        double fptInBaseValue = roomData.GetModifiedFoodPerMinute(data, lvl);

        double featureBonus = data.GetPerkBonus();
        double featureMultiplier = 0;
        double additive = 0;
        List<int> lootIDs = lootDB.GetLootIDsOf(data.classID);
        for (int i = 0; i < lootIDs.Count; i++) {
            int id = lootIDs[i];
            double lootQty = GetLootQuantity(id);
            LootData loot = lootDB.GetLootData(id);
            if (loot == null || lootQty < 1) { continue; }
            if (loot.lootPower != 0 && loot.lootPower != 3) { continue; }
            if (loot.lootPower == 0) {
                additive += loot.GetBonus(lootQty);
            } else {
                featureMultiplier += loot.GetBonus(lootQty);
            }
        }

        double bonusTrophyMulti = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext()) {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            if (trophyData == null) { continue; }
            if (!trophyData.AffectsClass(data.classID)) { continue; }
            if (trophyData.subType != TrophyData.SUBTYPE_FOOD) { continue; }
            bonusTrophyMulti += trophyData.GetPower(level);
        }
        return fptInBaseValue * (featureBonus + featureMultiplier + bonusTrophyMulti) + additive;
    }

    /// <summary>
    /// Same formula for materials, with loot power 1 as flat, power 4 as percent, and materials
    /// trophies.
    /// </summary>
    public double GetSurvivorMaterialPerMinute(string survivorID) {
        SurvivorData data = GetSurvivorData(survivorID);
        if (data == null) { return 0; }
        RoomData roomData = GetRoomData(data.GetRoomID());
        int lvl = data.level;
        double mptInBaseValue = roomData.GetModifiedMaterialsPerMinute(data, lvl);

        double featureBonus = data.GetPerkBonus();
        double featureMultiplier = 0;
        double additive = 0;
        List<int> lootIDs = lootDB.GetLootIDsOf(data.classID);
        for (int i = 0; i < lootIDs.Count; i++) {
            int id = lootIDs[i];
            double lootQty = GetLootQuantity(id);
            LootData loot = lootDB.GetLootData(id);
            if (loot == null || lootQty < 1) { continue; }
            if (loot.lootPower != 1 && loot.lootPower != 4) { continue; }
            if (loot.lootPower == 1) {
                additive += loot.GetBonus(lootQty);
            } else {
                featureMultiplier += loot.GetBonus(lootQty);
            }
        }

        double bonusTrophyMulti = 0;
        var trophyEnum = trophyLevels.GetEnumerator();
        while (trophyEnum.MoveNext()) {
            var trophy = trophyEnum.Current;
            int trophyID = trophy.Key;
            int level = trophy.Value;
            TrophyData trophyData = trophyDB.GetTrophyData(trophyID);
            if (trophyData == null) { continue; }
            if (!trophyData.AffectsClass(data.classID)) { continue; }
            if (trophyData.subType != TrophyData.SUBTYPE_MATERIALS) { continue; }
            bonusTrophyMulti += trophyData.GetPower(level);
        }
        return mptInBaseValue * (featureBonus + featureMultiplier + bonusTrophyMulti) + additive;
    }

    /// <summary>
    /// Stores the quest in its slot, replacing whatever was there, and saves immediately.
    /// </summary>
    public void StartQuest(int questNumberID, ActiveQuestData data)
    {
        activeQuests[questNumberID] = data;
        SaveData();
    }

    public ActiveQuestData GetActiveQuest(int questNumberID)
    {
        return activeQuests[questNumberID];
    }

    /// <summary>
    /// Each scene switch clears the room reference first so tick and tap code stop calling into the
    /// room being unloaded, then returns pooled objects before loading the new scene.
    /// </summary>
    public void GoToQuests()
    {
        this.currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("QuestScene");
    }

    public void GoToTechs() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("TechScene");
    }

    public void GoToTokens() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("TokenScene");
    }

    public void GoToHeroes() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("HeroesScene");
    }

    public void GoToPvpList() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("PvpListScene");
    }

    public void GoToPvpDuel() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("PvpDuelScene");
    }

    public void GoToGatherEvent() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("GatherEventScene");
    }

    public void GoToMiniEvent() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("MiniEventScene");
    }

    public void GoToQuestMapEvent() {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("QuestMapEventScene");
    }

    public void GoToShop()
    {
        currentRoomScript = null;
        Cleanup();
        SceneManager.LoadScene("ShopScene");
    }

    /// <summary>
    /// Cleans up the old room's data only when switching to a different room. The notification is
    /// stored after the load call; Unity completes LoadScene on a later frame, so it is in place
    /// before the new RoomScript registers.
    /// </summary>
    public void GoToRoom(int roomID, NotificationData notification)
    {
        if (currentRoomScript != null && currentRoomScript.GetRoomData().roomID != roomID)
        {
            this.currentRoomScript.GetRoomData().Cleanup();
        }
        GoToRoom(roomID);
        newRoomNotification = notification;
    }

    public void GoToRoom(int roomID) {
        this.currentRoomID = roomID;
        GoToRoom();
    }

    /// <summary>
    /// Reloads the room scene for currentRoomID after returning pooled objects.
    /// </summary>
    public void GoToRoom()
    {
        Cleanup();
        SceneManager.LoadScene("RoomScene");
    }

    public RoomScript GetCurrentRoom()
    {
        return currentRoomScript;
    }

    public int GetCurrentRoomID()
    {
        return currentRoomID;
    }

    /// <summary>
    /// Called by the room scene once ready; a notification held by GoToRoom is queued now so it
    /// shows over the new room.
    /// </summary>
    public void SetCurrentRoom(RoomScript room)
    {
        this.currentRoomScript = room;
        if (newRoomNotification != null)
        {
            this.AddNotification(newRoomNotification);
            newRoomNotification = null;
        }
    }

    /// <summary>
    /// Raises population level by one and lets the room rebuild its values; global rates are not
    /// recalculated here.
    /// </summary>
    public void UpgradePopulation(int roomID)
    {
        RoomData room = GetRoomData(roomID);
        if (room == null)
        {
            return;
        }
        room.populationLevel++;
        RecalculateRoom(roomID);
    }

    /// <summary>
    /// Raises expansion level by one and rebuilds only that room's values.
    /// </summary>
    public void UpgradeExpansion(int roomID)
    {
        RoomData room = GetRoomData(roomID);
        if (room == null)
        {
            return;
        }
        room.expansionLevel++;
        RecalculateRoom(roomID);
    }

    public bool IsRoomUnlocked(int roomID)
    {
        return allRoomData.ContainsKey(roomID);
    }

    /// <summary>
    /// Adds the room with a random map, then its first survivor with an ID from the room's counter;
    /// the room goes in first so GetNextSurvivorID uses that counter. totalRooms then follows the
    /// number of unlocked rooms.
    /// </summary>
    public void UnlockRoom(int roomID)
    {
        AddRoom(new RoomData(roomID, MapDB.GetRandomMapID(), 1));
        AddSurvivor(SurvivorDB.GetInstance().MakeSurvivor(GetNextSurvivorID(roomID), 0, 0));
        totalRooms = allRoomData.Count;
    }

    public int GetTotalRooms()
    {
        return totalRooms;
    }

    /// <summary>
    /// Frees the slot and saves.
    /// </summary>
    public void EndQuest(int questNumberID)
    {
        activeQuests[questNumberID] = null;
        SaveData();
    }

    public void AddQuestCompleted(int completed)
    {
        questsCompleted += completed;
    }

    public VideoAdHandler GetVideoAdHandler()
    {
        return videoAdHandler;
    }

    /// <summary>
    /// Starts a fresh booster from now if none is active, otherwise extends the current one: adding
    /// 600 seconds with 1000 left gives 1600. Recalculate applies the multiplier and saves, and
    /// SaveData then runs once more.
    /// </summary>
    public void AddBooster(int seconds)
    {
        double now = MathLibrary.GetNowInSeconds();
        if (boosterTimeEnd < now)
        {
            boosterTimeEnd = now + seconds;
        }
        else
        {
            boosterTimeEnd += seconds;
        }
        Recalculate();
        SaveData();
    }

    /// <summary>
    /// Zero when no booster is active.
    /// </summary>
    public float GetBoostedTimeLeftInSeconds()
    {
        if (IsBoosted())
        {
            return (float)(boosterTimeEnd - MathLibrary.GetNowInSeconds());
        }
        return 0;
    }

    /// <summary>
    /// Starts a store purchase. If an earlier receipt is still unsent, it shows a busy popup,
    /// resends that receipt and stops. Otherwise it remembers where to show results and what to
    /// call on success, shows the loading screen and hands off to PurchaseManager with only a
    /// failure callback; success reaches ShowPurchaseSuccessNotification through
    /// OnSubmitReceiptSuccess.
    /// </summary>
    public void Purchase(int itemID, GameObject purchaseContainer, OnPurchaseSuccessCallback purchaseSuccessCallback)
    {
        if (unsentReceipt != null)
        {
            BasicPopupScript success = MakeNotificationPopup(
                0,
                "PURCHASE FAILED",
                assets.iconGem,
                assets.freeGemsPhoto,
                "SERVER IS BUSY",
                "We are still processing your last purchase. Please try again later.");
            success.transform.SetParent(purchaseContainer.gameObject.transform);
            success.gameObject.SetActive(true);
            success.Show(null, null);
            SubmitReceipt(unsentReceipt);
            return;
        }
        this.purchaseContainer = purchaseContainer;
        this.purchaseSuccessCallback = purchaseSuccessCallback;
        ShowNowLoading();
        PurchaseManager.GetInstance().Purchase(itemID, null, ShowPurchaseFailNotification);
    }
    
    /// <summary>
    /// Hides loading, runs the stored success callback, then shows a thank-you popup only when a
    /// container was given.
    /// </summary>
    public void ShowPurchaseSuccessNotification()
    {
        HideNowLoading();
        if (this.purchaseSuccessCallback != null)
        {
            purchaseSuccessCallback();
        }
        if (this.purchaseContainer == null) { return; }
        AssetManager.PlayAchievementSFX();
        BasicPopupScript success = MakeNotificationPopup(
            2,  // setting to 2 so no feature linked, just an informational popup
            "PURCHASE IN PROGRESS...",
            assets.iconGem,
            assets.freeGemsPhoto,
            "THANK YOU VERY MUCH!!",
            "Your purchase is now being verified, and will be added to your account shortly.");
        success.transform.SetParent(purchaseContainer.gameObject.transform);
        success.gameObject.SetActive(true);
        success.Show(null, null);
    }

    /// <summary>
    /// Error code 5 closes the loading screen without a popup; other codes show the code and
    /// description when a container is set.
    /// </summary>
    public void ShowPurchaseFailNotification(int errorCode, string errorDesc)
    {
        HideNowLoading();
        if (errorCode == 5)
        {
            return;
        }
        if (this.purchaseContainer == null) { return; }
        AssetManager.PlayClickAltSFX();
        BasicPopupScript error = MakeNotificationPopup(
            0,
            "PURCHASE FAILED",
            assets.iconGem,
            assets.freeGemsPhoto,
            "ENCOUNTERED ERROR #" + errorCode,
            errorDesc);
        error.transform.SetParent(purchaseContainer.gameObject.transform);
        error.gameObject.SetActive(true);
        error.Show(null, null);
    }

    public bool HasFacebookLiked()
    {
        return bFbLiked;
    }

    public void MarkFacebookLiked()
    {
        bFbLiked = true;
    }

    public bool HasLeftReview()
    {
        return bLeftReview;
    }

    public void MarkLeftReview()
    {
        bLeftReview = true;
    }

    public void MarkHasNewLoot(bool bHasNewLoot)
    {
        this.bHasNewLoot = bHasNewLoot;
    }

    public bool HasNewLoot()
    {
        return bHasNewLoot;
    }
    public bool IsTutorialMode()
    {
        return bTutorialMode;
    }
    
    /// <summary>
    /// Leaving tutorial mode enables autosaves, update checks and events, and is saved immediately.
    /// </summary>
    public void MarkTutorialComplete()
    {
        bTutorialMode = false;
        SaveData();
    }
    
    public double GetTotalSurvivors()
    {
        return survivorData.Count;
    }

    public double GetTotalSurvivorSoftResetBonusValue()
    {
        return GetTotalSurvivors() * SOFT_RESET_BONUS_PER_SURVIVOR;
    }

    public double GetTotalSurvivorLevels()
    {
        int total = 0;
        var enumerator = survivorData.GetEnumerator();
        while (enumerator.MoveNext())
        {
            var s = enumerator.Current;
            total += s.Value.level;
        }
        return total;
    }

    /// <summary>
    /// 260 total levels give floor(5.2) = 5.
    /// </summary>
    public double GetTotalSurvivorLevelsSoftResetBonusValue()
    {
        return Math.Floor(GetTotalSurvivorLevels() / 50d * SOFT_RESET_BONUS_PER_50_SURVIVOR_LEVELS);
    }

    public double GetQuestsCompleted()
    {
        return questsCompleted;
    }

    public double GetQuestsCompletedMedalBonusValue()
    {
        return GetQuestsCompleted() * SOFT_RESET_BONUS_PER_QUEST_COMPLETED;
    }

    /// <summary>
    /// The tech multiplier as a percentage: 1.1 gives 10.
    /// </summary>
    public double GetTechSoftResetBonus()
    {
        return 100 * (TechData.GetMultiplicativeBonus(11) - 1);
    }

    /// <summary>
    /// Applies the tech fraction to the other three bonuses and rounds up: survivors 20, levels 5
    /// and quests 7 sum to 32, and 32 * 0.1 = 3.2 is reported as 4.
    /// </summary>
    public double GetTechSoftResetBonusValue()
    {
        double bonus = GetTotalSurvivorSoftResetBonusValue() + GetTotalSurvivorLevelsSoftResetBonusValue() + GetQuestsCompletedMedalBonusValue();
        bonus *= TechData.GetMultiplicativeBonus(11) - 1;
        return Math.Ceiling(bonus);
    }

    /// <summary>
    /// Total chemicals a soft reset would pay, 36 in the example above.
    /// </summary>
    public double GetSoftResetValueOnClaim()
    {
        return GetTotalSurvivorSoftResetBonusValue() +
        GetTotalSurvivorLevelsSoftResetBonusValue() +
        GetQuestsCompletedMedalBonusValue() +
        GetTechSoftResetBonusValue();
    }

    public double GetTotalSoftResets()
    {
        return softResets;
    }

    /// <summary>
    /// Counts the reset and pays chemicals in every case. With bResetUnits the run is wiped: food,
    /// quests, rooms, survivors and timing fields return to starting values, each room is flushed
    /// before the map is cleared, and room 0 is recreated with a fresh survivor. Materials, gems,
    /// items, loot, trophies, techs, hero XP and chemicals are not cleared here.
    /// </summary>
    public double PerformSoftReset(bool bResetUnits)
    {
        double receivedChemicalValue = GetSoftResetValueOnClaim();
        // A negative total pays nothing.
        if (receivedChemicalValue < 0) { receivedChemicalValue = 0; }
        softResets++;
        AddChemicals(receivedChemicalValue);
        
        if (bResetUnits)
        {
            this.food = 0;
            this.totalAP = 0;
            this.totalSP = 0;
            totalStorage = 20000;
            questsCompleted = 0;
            lastOnline = 0;
            // ComputeEnergy treats a zero lastEnergyOn as a fresh start and realigns it to the
            // current boundary.
            lastEnergyOn = 0;
            lastQuestBoosterOn = 0;
            currentRoomID = 0;
            totalRooms = 1;
            survivorData.Clear();
            roomSurvivors.Clear();
            // Energy is raised to 30 if lower but never lowered.
            if (this.energy < 30)
            {
                this.energy = 30;
            }
            for (int i = 0; i < activeQuests.Length; i++)
            {
                activeQuests[i] = null;
            }
            var roomEnum = allRoomData.GetEnumerator();
            while (roomEnum.MoveNext())
            {
                var room = roomEnum.Current;
                room.Value.Flush();
            }
            allRoomData.Clear();
            // Resets the static timestamp ExploreScript keeps for generated quests.
            ExploreScript.lastGeneratedAvailableQuests = 0;
            this.UnlockRoom(0);
            // Recalculate() rebuilds rates for the single new room and saves.
            Recalculate();
        }

        return receivedChemicalValue;
    }

    public void GoToMoreOptions()
    {
        Cleanup();
        SceneManager.LoadScene("MoreOptionsScene");
    }

    /// <summary>
    /// Returns pooled objects of the listed types; every scene switch here except
    /// GoToLoadAutosaveScene calls it first.
    /// </summary>
    private void Cleanup()
    {
        TapCircleScript.Cleanup();
        ItemDropScript.Cleanup();
        TextDropScript.Cleanup();
        UpgradeSurvivorMenuItem.Cleanup();
        UpgradeBuildingMenuItem.Cleanup();
        SummonSurvivorMenuItem.Cleanup();
    }

    /// <summary>
    /// Switches scene without Cleanup and without clearing the room reference.
    /// </summary>
    public void GoToLoadAutosaveScene()
    {
        SceneManager.LoadScene("LoadAutosaveScene");
    }

    public bool IsPerksUnlockedNotificationsEnabled()
    {
        return bShowPerksUnlockedNotifications;
    }

    public void SetPerksUnlockedNotificationsEnabled(bool bEnabled)
    {
        bShowPerksUnlockedNotifications = bEnabled;
    }

    public bool IsNewSurvivorNotificationsEnabled()
    {
        return bShowNewSurvivorNotifications;
    }

    public void SetNewSurvivorNotificationsEnabled(bool bEnabled)
    {
        bShowNewSurvivorNotifications = bEnabled;
    }

    public QuestDB GetQuestDB()
    {
        return questDB;
    }

    public void SetCurrentExplore(ExploreScript exploreScript)
    {
        this.currentExploreScript = exploreScript;
    }

    public ExploreScript GetCurrentExplore()
    {
        return this.currentExploreScript;
    }

    public static BasicPopupScript MakeNotificationPopup(NotificationData data)
    {
        return MakeNotificationPopup(data.type, data.title, data.icon, data.portait, data.subtitle, data.description);
    }

    /// <summary>
    /// Returns the shared basic popup filled with the given data, or null when
    /// bShowPerksUnlockedNotifications is false and the type is perk or new-unit.
    /// </summary>
    public static BasicPopupScript MakeNotificationPopup(int notificationType, string title, Sprite titleIcon, Sprite portrait, string subTitle, string desc)
    {
        MainThread main = GetInstance();
        if (!main.bShowPerksUnlockedNotifications && notificationType == NotificationData.TYPE_PERK)
        {
            return null;
        }
        if (!main.bShowPerksUnlockedNotifications && notificationType == NotificationData.TYPE_NEW_UNIT_UNLOCKED)
        {
            return null;
        }
        BasicPopupScript popup = BasicPopupScript.GetInstance();
        popup.SetData(notificationType, title, titleIcon, portrait, subTitle, desc);
        return popup;
    }
    
    public int GetZoomLevel()
    {
        return zoomLevel;
    }

    public void SetZoomLevel(int zoomLevel)
    {
        this.zoomLevel = zoomLevel;
    }

    public int GetUpgradePanelMultiplier()
    {
        return upgradePanelMultiplier;
    }

    public void SetUpgradePanelMultiplier(int upgradePanelMultiplier)
    {
        this.upgradePanelMultiplier = upgradePanelMultiplier;
    }

    public void SetHeroForHire(int heroID, double endTime, int copies)
    {
        this.heroForHireID = heroID;
        this.heroForHireEndTime = endTime;
        this.heroForHireCopiesBought = copies;
    }

    public int GetHeroForHireID()
    {
        return this.heroForHireID;
    }

    public double GetHeroForHireEndTime()
    {
        return this.heroForHireEndTime;
    }

    public int GetHeroForHireCopiesBought()
    {
        return this.heroForHireCopiesBought;
    }

    public TeamData GetTeamData()
    {
        return teamData;
    }

    /// <summary>
    /// Team summary as attack:spy:hero string, for example 216:145: followed by the team's hero ID
    /// string.
    /// </summary>
    public string GetPvpTeamDataString()
    {
        return "" + GetTotalAttackPower() + ":" + GetTotalSpyPower() + ":" + teamData.GetHeroIDString();
    }

    public void SetBattlePoints(int battlePoints)
    {
        this.battlePoints = battlePoints;
    }

    public int GetBattlePoints()
    {
        return this.battlePoints;
    }

    public void SetUsername(string username)
    {
        this.username = username;
    }

    public string GetUsername()
    {
        return this.username;
    }

    public void SetPvpDateStart(double localDateStart, double duration)
    {
        this.pvpDateStart = localDateStart;
        this.pvpDuration = duration;
    }

    public double GetPvpDateStart()
    {
        return this.pvpDateStart;
    }

    public double GetPvpTimeLeft()
    {
        return this.pvpDateStart + this.pvpDuration - MathLibrary.GetNowInSeconds();
    }

    /// <summary>
    /// IDs below 1 are ignored. An ID higher than the stored one counts as a new event, so item
    /// 10000 is reset to zero and the game saved; the same ID only refreshes the timing.
    /// </summary>
    public void SetGatherEventDateStart(int gatherEventID, double localDateStart, double duration)
    {
        if (gatherEventID < 1)
        {
            return;
        }
        bool bResetItemInventory = this.gatherEventID < gatherEventID;
        this.gatherEventID = gatherEventID;
        this.gatherEventDateStart = localDateStart;
        this.gatherEventDuration = duration;
        if (bResetItemInventory)
        {
            this.itemData[10000] = 0;
            SaveData();
        }
    }

    public double GetGatherEventDateStart()
    {
        return this.gatherEventDateStart;
    }

    public double GetGatherEventTimeLeft()
    {
        return this.gatherEventDateStart + this.gatherEventDuration - MathLibrary.GetNowInSeconds();
    }

    public bool HasGatherEvent()
    {
        return !IsTutorialMode() && GetGatherEventTimeLeft() > 0;
    }

    /// <summary>
    /// Same rule for mini events; the item reset uses the event item for GetMiniEventType, which is
    /// read after the new ID is stored.
    /// </summary>
    public void SetMiniEventDateStart(int miniEventID, double localDateStart, double duration)
    {
        if (miniEventID < 1)
        {
            return;
        }
        bool bResetItemInventory = this.miniEventID < miniEventID;
        this.miniEventID = miniEventID;
        this.miniEventDateStart = localDateStart;
        this.miniEventDuration = duration;
        if (bResetItemInventory)
        {
            this.itemData[MiniEventSceneScript.GetEventItemID(GetMiniEventType())] = 0;
            SaveData();
        }
    }

    public double GetMiniEventDateStart()
    {
        return this.miniEventDateStart;
    }

    public double GetMiniEventTimeLeft()
    {
        return this.miniEventDateStart + this.miniEventDuration - MathLibrary.GetNowInSeconds();
    }

    public bool HasMiniEvent()
    {
        return !IsTutorialMode() && GetMiniEventTimeLeft() > 0;
    }

    public bool IsMiniEventComplete()
    {
        return this.bMiniEventComplete;
    }

    /// <summary>
    /// Mini event types cycle through five values: ID 7 gives type 2.
    /// </summary>
    public int GetMiniEventType()
    {
        return miniEventID % 5;
    }

    public void SetQuestMapEventDateStart(double localDateStart, double duration)
    {
        this.questMapEventDateStart = localDateStart;
        this.questMapEventDuration = duration;
    }

    public double GetQuestMapEventDateStart()
    {
        return this.questMapEventDateStart;
    }

    public double GetQuestMapEventTimeLeft()
    {
        return this.questMapEventDateStart + this.questMapEventDuration - MathLibrary.GetNowInSeconds();
    }

    /// <summary>
    /// Also requires a nonzero event ID from the last server status.
    /// </summary>
    public bool HasQuestMapEvent()
    {
        return !IsTutorialMode() && GetQuestMapEventTimeLeft() > 0 && this.questMapEventID != 0;
    }

    public int GetQuestMapEventID()
    {
        return this.questMapEventID;
    }

    public void SetFP(int fp)
    {
        this.fp = fp;
    }

    public void SetWallet(int fp, int eliteTokens, int superTokens)
    {
        this.fp = fp;
        this.eliteTokens = eliteTokens;
        this.superTokens = superTokens;
    }

    public int GetFP()
    {
        return fp;
    }

    public int GetEliteTokens()
    {
        return eliteTokens;
    }

    public int GetSuperTokens()
    {
        return superTokens;
    }

    /// <summary>
    /// Stops any running fade so the loading screen appears fully opaque at once.
    /// </summary>
    public void ShowNowLoading()
    {
        loadingScreenTweenHandler.Stop();
        loadingScreenTweenHandler.SetAlpha(1f);
        loadingScreen.gameObject.SetActive(true);
    }

    /// <summary>
    /// Fades out over half a second; the screen object is deactivated only when the fade completes.
    /// </summary>
    public void HideNowLoading()
    {
        loadingScreenTweenHandler.SetTargetAlpha(0f, .5f);
        loadingScreenTweenHandler.onCompleteCallback = HideLoadingScreenUI;
    }

    private void HideLoadingScreenUI()
    {
        loadingScreen.gameObject.SetActive(false);
    }

    public bool HasUnclaimedRewards()
    {
        return bHasUnclaimedRewards;
    }

    public void SetHasUnclaimedRewards(bool bHasUnclaimedRewards)
    {
        this.bHasUnclaimedRewards = bHasUnclaimedRewards;
    }

    public void SetSocialInfo(string socialID, string socialUserName)
    {
        this.socialID = socialID;
        this.socialUserName = socialUserName;
    }

    public string GetSocialID()
    {
        return socialID;
    }

    public string GetSocialUserName()
    {
        return socialUserName;
    }

    /// <summary>
    /// Stores and saves the receipt before sending, so if the request fails or the app closes it
    /// stays pending for CheckUnsentReceipts or the next Purchase. OnSubmitReceiptSuccess is the
    /// only place that clears it.
    /// </summary>
    public void SubmitReceipt(string receipt) {
        unsentReceipt = receipt;
        SaveData();

        GameDataScript data = GameDataScript.GetInstance();
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id", data.GetPData("_id"));
        parameters.Add("t", data.GetPData("_token"));
        parameters.Add("d", receipt);
        data.POST(HOST_URL + "/send_receipt.php", parameters, new GameDataScript.HttpCallbackDelegate(OnSubmitReceiptSuccess), new GameDataScript.HttpCallbackDelegate(OnSubmitReceiptFail));
    }

    /// <summary>
    /// An empty reply or a non-empty error leaves the receipt pending. On success the gem balance
    /// is replaced by the server's total g, the receipt is cleared and saved, and the purchase
    /// success popup is shown.
    /// </summary>
    private void OnSubmitReceiptSuccess(WWW www) {
        string response = www.text.Trim();
        if (response == string.Empty) { return; }
        var res = JSON.Parse(response).AsObject;
        if (!res["error"].Value.Equals(string.Empty)) { return; }

        int g = int.Parse(res["g"].Value);
        SetGems(g);

        unsentReceipt = null;
        SaveData();

        ShowPurchaseSuccessNotification();
    }

    /// <summary>
    /// Nothing happens on failure; the receipt stays saved for a later retry.
    /// </summary>
    private void OnSubmitReceiptFail(WWW www) {
        
    }

    public int GetTutorialState() {
        return this.tutorialState;
    }

    public void SetTutorialState(int tutorialState) {
        this.tutorialState = tutorialState;
    }

    /// <summary>
    /// Queued like any notification and shown by Update in order.
    /// </summary>
    public void ShowError(string title, string subtitle, string desc) {
        AssetManager.PlayClickAltSFX();
        AssetManager assets = AssetManager.GetInstance();
        AddNotification(new NotificationData(
            NotificationData.TYPE_ERROR,
            title,
            assets.iconMonsterPower,
            assets.failQuest2Photo,
            subtitle,
            desc));
    }

    /// <summary>
    /// Asks the server for PvP, gather event, quest map event and mini event status with the same
    /// credentials in four separate requests, whose replies may arrive in any order. Skipped during
    /// the tutorial.
    /// </summary>
    public void CheckForUpdates() {
        if (this.IsTutorialMode()) { return; }
        GameDataScript data = GameDataScript.GetInstance();
        Dictionary<string, string> parameters = new Dictionary<string, string>();
        parameters.Add("id", data.GetPData("_id"));
        parameters.Add("t", data.GetPData("_token"));
        parameters.Add("c", "1");
        data.POST(HOST_URL + "/pvp_status.php", parameters, new GameDataScript.HttpCallbackDelegate(OnCheckForUpdatesSuccess), null);
        data.POST(HOST_URL + "/ge_status.php", parameters, new GameDataScript.HttpCallbackDelegate(OnCheckForGatherEventSuccess), null);
        data.POST(HOST_URL + "/qme_status.php", parameters, new GameDataScript.HttpCallbackDelegate(OnCheckForQuestMapEventSuccess), null);
        data.POST(HOST_URL + "/me_status.php", parameters, new GameDataScript.HttpCallbackDelegate(OnCheckForMiniEventSuccess), null);
    }

    /// <summary>
    /// Sets the unclaimed-rewards flag when the server reports rewards but does not clear it here.
    /// Opens the daily reward popup when the server day differs from the last one seen, then stores
    /// the PvP window, clearing it when the event ID is below 1.
    /// </summary>
    private void OnCheckForUpdatesSuccess(WWW www) {
        string response = www.text.Trim();
        if (response == string.Empty) { return; }
        var res = JSON.Parse(response).AsObject;
        bool bHasUnclaimedRewards = int.Parse(res["ur"].Value) > 0;
        if (bHasUnclaimedRewards)
        {
            SetHasUnclaimedRewards(true);
        }
        int day = int.Parse(res["drd"].Value);
        if (dailyRewardDay != day)
        {
            dailyRewardDay = day;
            DailyRewardPopup reward = DailyRewardPopup.GetInstance();
            reward.SetRewardDay(dailyRewardDay);
            reward.transform.SetParent(popupContainer.gameObject.transform);
            reward.gameObject.SetActive(true);
            reward.Show(null);
        }
        double st = double.Parse(res["st"].Value);
        int pdid = int.Parse(res["pvpeid"].Value);
        if (pdid < 1) {
            SetPvpDateStart(0, 0);
            return;
        }
        double pds = double.Parse(res["ds"].Value);
        double pd = double.Parse(res["d"].Value);
        double localNow = MathLibrary.GetNowInSeconds();
        // Converts the server start date to the local clock using the server's current time st, so
        // the countdowns can subtract local now from it.
        double localDateStart = MathLibrary.AdjustToLocalTime(localNow, st, pds);
        SetPvpDateStart(localDateStart, pd);
    }

    /// <summary>
    /// With an ID below 1 the call to SetGatherEventDateStart returns at its own guard, so stored
    /// gather event timing stays as it was.
    /// </summary>
    private void OnCheckForGatherEventSuccess(WWW www) {
        string response = www.text.Trim();
        if (response == string.Empty) { return; }
        var res = JSON.Parse(response).AsObject;
        double st = double.Parse(res["st"].Value);
        int gatherEventID = int.Parse(res["geid"].Value);
        if (gatherEventID < 1) {
            SetGatherEventDateStart(0, 0, 0);
            return;
        }
        double gds = double.Parse(res["ds"].Value);
        double gd = double.Parse(res["d"].Value);
        double localNow = MathLibrary.GetNowInSeconds();
        double localDateStart = MathLibrary.AdjustToLocalTime(localNow, st, gds);
        SetGatherEventDateStart(gatherEventID, localDateStart, gd);
    }

    private void OnCheckForQuestMapEventSuccess(WWW www) {
        string response = www.text.Trim();
        if (response == string.Empty) { return; }
        var res = JSON.Parse(response).AsObject;
        double st = double.Parse(res["st"].Value);
        // The event ID is stored before the check, so a reply with ID 0 also makes
        // HasQuestMapEvent false.
        questMapEventID = int.Parse(res["qmeid"].Value);
        if (questMapEventID < 1) {
            SetQuestMapEventDateStart(0, 0);
            return;
        }
        double gds = double.Parse(res["ds"].Value);
        double gd = double.Parse(res["d"].Value);
        double localNow = MathLibrary.GetNowInSeconds();
        double localDateStart = MathLibrary.AdjustToLocalTime(localNow, st, gds);
        SetQuestMapEventDateStart(localDateStart, gd);
    }

    private void OnCheckForMiniEventSuccess(WWW www) {
        string response = www.text.Trim();
        if (response == string.Empty) { return; }
        var res = JSON.Parse(response).AsObject;
        double st = double.Parse(res["st"].Value);
        int miniEventID = int.Parse(res["meid"].Value);
        // Mini event data is kept unchanged when the server reports no event.
        if (miniEventID < 1) {
            return;
        }
        double prog = double.Parse(res["p"].Value);
        // Completion is set again on every reply by comparing progress with the maximum reward
        // points.
        bMiniEventComplete = prog >= MiniEventSceneScript.MAX_REWARD_POINTS;
        double meds = double.Parse(res["ds"].Value);
        double med = double.Parse(res["d"].Value);
        double localNow = MathLibrary.GetNowInSeconds();
        double localDateStart = MathLibrary.AdjustToLocalTime(localNow, st, meds);
        SetMiniEventDateStart(miniEventID, localDateStart, med);
    }

    public int GetDailyRewardDay()
    {
        return dailyRewardDay;
    }

    /// <summary>
    /// Opens the daily reward popup for the last known day on demand.
    /// </summary>
    public void ShowDailyRewards()
    {
        DailyRewardPopup reward = DailyRewardPopup.GetInstance();
        reward.SetRewardDay(dailyRewardDay);
        reward.transform.SetParent(popupContainer.gameObject.transform);
        reward.gameObject.SetActive(true);
        reward.Show(null);
    }

    public string GetLastSpecialDealBought()
    {
        return lastSpecialDealBought;
    }

    public void SetLastSpecialDealBought(string lastSpecialDealBought)
    {
        this.lastSpecialDealBought = lastSpecialDealBought;
    }

    public double GetLastRandomDealBoughtOn()
    {
        return lastRandomDealBoughtOn;
    }

    public void SetLastRandomDealBoughtOn(double lastRandomDealBoughtOn)
    {
        this.lastRandomDealBoughtOn = lastRandomDealBoughtOn;
    }
}
