/*
 * Keeps one persistent, inactive scene object that holds prefabs, sprites and audio clips assigned
 * in the inspector, and other scripts reach it through a static accessor. Awake keeps the first
 * instance alive across scene loads and destroys any later copy. It then deactivates the surviving
 * object, so the object runs no per-frame logic but can still act as a hidden parent for pooled UI
 * items such as the construct menu items. The static Play…SFX helpers look up this instance and
 * pass one of its clips to GameDataScript, so both singletons must exist before any helper is
 * called.
 */
using UnityEngine;

/// <summary>
/// Every field below is public and therefore serialized by Unity, so its value comes from the
/// inspector on the scene object and not from code. A field left unassigned stays null, and the
/// problem only shows up when another script reads it through GetInstance().
/// </summary>
public class AssetManager : MonoBehaviour
{	
    //UI Prefabs
    public UpgradeSurvivorMenuItem upgradeSurvivorMenuItemPrefab;
	public BasicPopupScript basicPopupPrefab;
	public BasicConfirmPopupScript basicConfirmPopupPrefab;
	public NewSurvivorPopup newSurvivorPopupPrefab;
	public SummonSurvivorPopup summonSurvivorPopupPrefab;
	public UpgradePopulationMenuItem upgradePopulationMenuItemPrefab;
	public UpgradeExpansionMenuItem upgradeExpansionMenuItemPrefab;
	public SummonSurvivorMenuItem summonSurvivorMenuItemPrefab;
	public UpgradeBuildingMenuItem upgradeBuildingMenuItemPrefab;
	public ConstructMenuItem constructMenuItemPrefab;
	public ConstructPopup constructPopupPrefab;
	public LootMenuItem lootMenuItemPrefab;
	public TapCircleScript tapCirclePrefab;
	public TextDropScript textDropPrefab;
	public AvailableQuestMenuItem availableQuestMenuItemPrefab;
	public ActiveQuestMenuItem activeQuestMenuItemPrefab;
	public QuestLootMenuItem questLootMenuItemPrefab;

    //Sprite Prefabs
    public PersonScript personPrefab;
    public ItemDropScript itemDropPrefab;
    /// <summary>
    /// The only prefab this class instantiates itself, in MakeTileInstance.
    /// </summary>
    public Tile tilePrefab;
    public NewHeroPopup newHeroPopupPrefab;
    public HeroDetailsItem heroDetailsItemPrefab;
    public UnlockNewRoomMenuItem unlockNewRoomMenuItemPrefab;
    public HeroDataPopup heroDataPopupPrefab;
    public HeroSelectItem heroSelectItemPrefab;
    public PvpTargetItem pvpTargetItemPrefab;
    public PvpRewardInfoItem pvpRewardInfoItemPrefab;
    public PvpLeaderboardItem pvpLeaderboardItemPrefab;
    public TrophyMenuItem trophyMenuItemPrefab;
    public UnclaimedRewardItem unclaimedRewardItemPrefab;
    public SurvivorDataPopup survivorDataPopupPrefab;
    public DailyRewardPopup dailyRewardPopupPrefab;
    public GatherEventBoss gatherEventBossPrefab;
    public QuestMapEventBoss questMapEventBossPrefab;

    /// <summary>
    /// Nothing in this class reads the icon sprites. Which UI shows each one is decided by the
    /// scripts that fetch it through GetInstance().
    /// </summary>
    public Sprite iconFood;
    public Sprite iconMaterial;
	public Sprite iconAP;
	public Sprite iconGem;
    public Sprite iconLevelUp;
    public Sprite iconStorage;
    public Sprite iconLeader;
    public Sprite iconHarvester;
    public Sprite iconBuilder;
    public Sprite iconGuardian;
    public Sprite iconScavenger;
    public Sprite iconGas;
    public Sprite iconMonsterPower;
    public Sprite iconSuccess;
    public Sprite iconBooster;
    public Sprite iconGreenTechPlan;
    public Sprite iconBlueTechPlan;
    public Sprite iconRedTechPlan;
    public Sprite iconPinkTechPlan;
    public Sprite iconTealTechPlan;
    public Sprite iconSpy;
    public Sprite iconChemical;
    public Sprite iconTrophy;
    public Sprite iconTime;
    public Sprite iconEventPoints;
    /// <summary>
    /// The numbered mini-event icons are separate fields and not an array, so any code that picks
    /// one by number has to map that number to a field itself.
    /// </summary>
    public Sprite iconMiniEventPoints1;
    public Sprite iconMiniEventPoints2;
    public Sprite iconMiniEventPoints3;
    public Sprite iconMiniEventPoints4;
    public Sprite iconMiniEventPoints5;
    public Sprite iconMiniEventItem1;
    public Sprite iconMiniEventItem2;
    public Sprite iconMiniEventItem3;
    public Sprite iconMiniEventItem4;
    public Sprite iconMiniEventItem5;

    /// <summary>
    /// Loot icons come in four tiers (common, uncommon, rare, special), repeated for each category
    /// below.
    /// </summary>
    public Sprite lootCommonFoodIcon;
    public Sprite lootUncommonFoodIcon;
    public Sprite lootRareFoodIcon;
    public Sprite lootSpecialFoodIcon;
    
    public Sprite lootCommonBookIcon;
    public Sprite lootUncommonBookIcon;
    public Sprite lootRareBookIcon;
    public Sprite lootSpecialBookIcon;
    
    public Sprite lootCommonTrinketIcon;
    public Sprite lootUncommonTrinketIcon;
    public Sprite lootRareTrinketIcon;
    public Sprite lootSpecialTrinketIcon;

    public Sprite lootCommonToolIcon;
    public Sprite lootUncommonToolIcon;
    public Sprite lootRareToolIcon;
    public Sprite lootSpecialToolIcon;

    public Sprite lootCommonGearIcon;
    public Sprite lootUncommonGearIcon;
    public Sprite lootRareGearIcon;
    public Sprite lootSpecialGearIcon;

    public Sprite buildingRuin1;
    public Sprite buildingRuin2;
    public Sprite buildingRuin3;
    public Sprite buildingMainBuilding;
    public Sprite buildingApartment;
    public Sprite buildingTrainingCenter;
    public Sprite buildingWorkshop;
    public Sprite buildingOrchard;
    public Sprite buildingWatchtower;
    public Sprite buildingTechCenter;
    public Sprite buildingStorageYard;
    public Sprite buildingRadioStation;
    public Sprite buildingRestaurant;
    public Sprite buildingHospital;
    public Sprite buildingWarehouse;

    /// <summary>
    /// The photo list follows the building list name for name, with fifteen fields in each. Adding
    /// a building to one list without the other leaves the two lists out of step.
    /// </summary>
    public Sprite photoRuin1;
    public Sprite photoRuin2;
    public Sprite photoRuin3;
    public Sprite photoMainBuilding;
    public Sprite photoApartment;
    public Sprite photoTrainingCenter;
    public Sprite photoWorkshop;
    public Sprite photoOrchard;
    public Sprite photoWatchtower;
    public Sprite photoTechCenter;
    public Sprite photoStorageYard;
    public Sprite photoRadioStation;
    public Sprite photoRestaurant;
    public Sprite photoHospital;
    public Sprite photoWarehouse;

    /// <summary>
    /// Only six wall directions have fields: S, SE, E, N, NW and W.
    /// </summary>
    public Sprite wallS;
    public Sprite wallSE;
    public Sprite wallE;
    public Sprite wallN;
    public Sprite wallNW;
    public Sprite wallW;

	public Sprite floor1;
	public Sprite floor2;
	public Sprite floor3;
    public Sprite floor4;

    /// <summary>
    /// Face sprites run faceNeutral1–9, maleFace1–7 and femaleFace1–4. The blank lines between them
    /// do not match those groups.
    /// </summary>
    public Sprite faceNeutral1;
    public Sprite faceNeutral2;
    public Sprite faceNeutral3;
    public Sprite faceNeutral4;

    public Sprite faceNeutral5;
    public Sprite faceNeutral6;
    public Sprite faceNeutral7;

    public Sprite faceNeutral8;
    public Sprite faceNeutral9;
    public Sprite maleFace1;
    public Sprite maleFace2;
    public Sprite maleFace3;
    public Sprite maleFace4;
    public Sprite maleFace5;
    public Sprite maleFace6;
    public Sprite maleFace7;

    public Sprite femaleFace1;
    public Sprite femaleFace2;
    public Sprite femaleFace3;

    public Sprite femaleFace4;
    /// <summary>
    /// Hair sprites are declared in two interleaved blocks, 1–4 and then 5–8 for each gender, which
    /// gives eight per gender.
    /// </summary>
    public Sprite maleHair1;
    public Sprite maleHair2;
    public Sprite maleHair3;
    public Sprite maleHair4;

    public Sprite femaleHair1;
    public Sprite femaleHair2;
    public Sprite femaleHair3;
    public Sprite femaleHair4;

    public Sprite maleHair5;
    public Sprite maleHair6;
    public Sprite maleHair7;
    public Sprite maleHair8;

    public Sprite femaleHair5;
    public Sprite femaleHair6;
    public Sprite femaleHair7;
    public Sprite femaleHair8;

    public Sprite questPic1;
    public Sprite questPic2;
    public Sprite questPic3;
    public Sprite questPic4;
    public Sprite questPic5;
    public Sprite questPic6;
    public Sprite questPic7;
    public Sprite questPic8;
    public Sprite questPic9;
    public Sprite questPic10;
    public Sprite questPic11;
    public Sprite questPic12;
    public Sprite questPic13;
    public Sprite questPic14;
    public Sprite questPic15;
    public Sprite questPic16;
    public Sprite questPic17;
    public Sprite questPic18;
    public Sprite questPic19;

    /// <summary>
    /// hero1–hero56 cover the same 1–56 range as heroInvade1–heroInvade56 below.
    /// </summary>
    public Sprite hero1;
    public Sprite hero2;
    public Sprite hero3;
    public Sprite hero4;
    public Sprite hero5;
    public Sprite hero6;
    public Sprite hero7;
    public Sprite hero8;
    public Sprite hero9;
    public Sprite hero10;
    public Sprite hero11;
    public Sprite hero12;
    public Sprite hero13;
    public Sprite hero14;
    public Sprite hero15;
    public Sprite hero16;
    public Sprite hero17;
    public Sprite hero18;
    public Sprite hero19;
    public Sprite hero20;
    public Sprite hero21;
    public Sprite hero22;
    public Sprite hero23;
    public Sprite hero24;
    public Sprite hero25;
    public Sprite hero26;
    public Sprite hero27;
    public Sprite hero28;
    public Sprite hero29;
    public Sprite hero30;
    public Sprite hero31;
    public Sprite hero32;
    public Sprite hero33;
    public Sprite hero34;
    public Sprite hero35;
    public Sprite hero36;
    public Sprite hero37;
    public Sprite hero38;
    public Sprite hero39;
    public Sprite hero40;
    public Sprite hero41;
    public Sprite hero42;
    public Sprite hero43;
    public Sprite hero44;
    public Sprite hero45;
    public Sprite hero46;
    public Sprite hero47;
    public Sprite hero48;
    public Sprite hero49;
    public Sprite hero50;
    public Sprite hero51;
    public Sprite hero52;
    public Sprite hero53;
    public Sprite hero54;
    public Sprite hero55;
    public Sprite hero56;

    public Sprite heroInvade1;
    public Sprite heroInvade2;
    public Sprite heroInvade3;
    public Sprite heroInvade4;
    public Sprite heroInvade5;
    public Sprite heroInvade6;
    public Sprite heroInvade7;
    public Sprite heroInvade8;
    public Sprite heroInvade9;
    public Sprite heroInvade10;
    public Sprite heroInvade11;
    public Sprite heroInvade12;
    public Sprite heroInvade13;
    public Sprite heroInvade14;
    public Sprite heroInvade15;
    public Sprite heroInvade16;
    public Sprite heroInvade17;
    public Sprite heroInvade18;
    public Sprite heroInvade19;
    public Sprite heroInvade20;
    public Sprite heroInvade21;
    public Sprite heroInvade22;
    public Sprite heroInvade23;
    public Sprite heroInvade24;
    public Sprite heroInvade25;
    public Sprite heroInvade26;
    public Sprite heroInvade27;
    public Sprite heroInvade28;
    public Sprite heroInvade29;
    public Sprite heroInvade30;
    public Sprite heroInvade31;
    public Sprite heroInvade32;
    public Sprite heroInvade33;
    public Sprite heroInvade34;
    public Sprite heroInvade35;
    public Sprite heroInvade36;
    public Sprite heroInvade37;
    public Sprite heroInvade38;
    public Sprite heroInvade39;
    public Sprite heroInvade40;
    public Sprite heroInvade41;
    public Sprite heroInvade42;
    public Sprite heroInvade43;
    public Sprite heroInvade44;
    public Sprite heroInvade45;
    public Sprite heroInvade46;
    public Sprite heroInvade47;
    public Sprite heroInvade48;
    public Sprite heroInvade49;
    public Sprite heroInvade50;
    public Sprite heroInvade51;
    public Sprite heroInvade52;
    public Sprite heroInvade53;
    public Sprite heroInvade54;
    public Sprite heroInvade55;
    public Sprite heroInvade56;

    /// <summary>
    /// Hero frames have a square and a circle version for each of four tiers ending in legendary.
    /// The frame* and starBg* sets use heroic as their fourth tier instead.
    /// </summary>
    public Sprite heroFrameCommon;
    public Sprite heroFrameCircleCommon;
    public Sprite heroFrameUncommon;
    public Sprite heroFrameCircleUncommon;
    public Sprite heroFrameRare;
    public Sprite heroFrameCircleRare;
    public Sprite heroFrameLegendary;
    public Sprite heroFrameCircleLegendary;
    public Sprite frameCommon;
    public Sprite frameUncommon;
    public Sprite frameRare;
    public Sprite frameHeroic;

    public Sprite starBgCommon;
    public Sprite starBgUncommon;
    public Sprite starBgRare;
    public Sprite starBgHeroic;

    /// <summary>
    /// Eleven deal banner sprites. Like the other sprites, they are only held here and never read
    /// by this class.
    /// </summary>
    public Sprite dealBannerWinter;
    public Sprite dealBannerSgtPain;
    public Sprite dealBannerDrBrainz;
    public Sprite dealBannerLtHowser;
    public Sprite dealBannerLadyDeana;
    public Sprite dealBannerNumber18;
    public Sprite dealBannerAgentVenus;
    public Sprite dealBannerDiablo;
    public Sprite dealBannerMyra;
    public Sprite dealBannerSenketsu;
    public Sprite dealBannerWhiteRabbit;

    public Sprite questBgCommon;
    public Sprite questBgUncommon;
    public Sprite questBgMidboss;
    public Sprite questBgBoss;
    public Sprite questBgOver;
	public Sprite questBgEvent;

    public Sprite coffeeBoosterPhoto;
    public Sprite redPlanPhoto;
    public Sprite greenPlanPhoto;
    public Sprite bluePlanPhoto;
    public Sprite pinkPlanPhoto;
    public Sprite tealPlanPhoto;
    public Sprite freeGemsPhoto;
    public Sprite freeChemicalPhoto;
    public Sprite failQuestPhoto;
    public Sprite failQuest2Photo;
    public Sprite questBoosterPhoto;
    public Sprite startQuestPhoto;
    public Sprite newRoomPhoto;
    public Sprite foodPhoto;
    public Sprite materialsPhoto;
    public Sprite fpPhoto;
    public Sprite eliteTokenPhoto;
    public Sprite superTokenPhoto;
    public Sprite basicRadioPhoto;
    public Sprite blueRadioPhoto;
    public Sprite goldenRadioPhoto;
    public Sprite superRadioPhoto;
    public Sprite gasPhoto;
    public Sprite battleTokenPhoto;
	/// <summary>
	/// The resource*Photo fields are separate from the similarly named photos above, so the two
	/// sets can be assigned different art in the inspector.
	/// </summary>
	public Sprite resourceFoodPhoto;
	public Sprite resourceMaterialsPhoto;
	public Sprite resourceBlueRadioPhoto;
	public Sprite resourceGoldRadioPhoto;
	public Sprite resourceGemsPhoto;
	public Sprite resourceFpTokensPhoto;
	public Sprite resourceEliteTokensPhoto;
	public Sprite resourceSuperTokensPhoto;
	public Sprite resourceBasicRadioPhoto;
	public Sprite resourceGasPhoto;
	public Sprite resourceDogTagsPhoto;
	public Sprite moveTokensPhoto;

    public Sprite eventItemFireworksPhoto;
    public Sprite eventItemDogTagPhoto;
    public Sprite eventItemKeychainDollPhoto;
    public Sprite eventItemCannedCarrotsPhoto;
    public Sprite eventItemGoldHammerPhoto;
    public Sprite eventItemSkullRingPhoto;
    /// <summary>
    /// ConstructMenuItem.Refresh shows this sprite in place of a building photo while that
    /// building's soft-reset requirement is unmet.
    /// </summary>
    public Sprite unknownPhoto;

	/// <summary>
	/// Each clip has exactly one static Play…SFX helper below, eleven clips and eleven helpers.
	/// </summary>
	public AudioClip sfxButtonClick;
	public AudioClip sfxButtonClickAlt;
	public AudioClip sfxTap;
    public AudioClip sfxBuy;
	public AudioClip sfxAchievement;
	public AudioClip sfxAchievementAlt;
	public AudioClip sfxPowerDown;
	public AudioClip sfxGunfire;
	public AudioClip sfxExplosion;
	public AudioClip sfxSummon;
	public AudioClip sfxWalking;

    /// <summary>
    /// Only the first Awake sets this field, and nothing in this class clears it. It keeps pointing
    /// at that object for the rest of the run even though the object is inactive.
    /// </summary>
    private static AssetManager INSTANCE;

    /// <summary>
    /// Registration has to happen here so the instance exists before later Start calls. A script
    /// whose Awake runs first still sees null.
    /// </summary>
    void Awake()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
            // Makes the object survive scene loads. Children parented under it, such as pooled
            // menu items, survive with it.
            DontDestroyOnLoad(gameObject);
		}
		else
		{
			// A second AssetManager, for example one from reloading the scene that holds it, is
			// destroyed. The return skips the SetActive call on an object that is already being
			// removed.
			Destroy(gameObject);
			return;
		}
        // Deactivating after registration leaves INSTANCE and all fields usable. Any child
        // parented here becomes inactive in the hierarchy whatever its own active flag is.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns null until some AssetManager's Awake has run.
    /// </summary>
    public static AssetManager GetInstance()
    {
        return INSTANCE;
    }

	/// <summary>
	/// Each helper resolves both singletons on every call. If either is null, the call throws a
	/// NullReferenceException rather than silently playing nothing.
	/// </summary>
	public static void PlayClickSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxButtonClick);
	}

	/// <summary>
	/// ConstructMenuItem.PurchaseUpgrade plays this when a locked building is pressed.
	/// </summary>
	public static void PlayClickAltSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxButtonClickAlt);
	}

	public static void PlayTapSFX()
	{ 
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxTap);
	}

	public static void PlayBuySFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxBuy);
	}

	public static void PlayAchievementSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxAchievement);
	}

	public static void PlayAchievementAltSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxAchievementAlt);
	}

	public static void PlayPowerDownSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxPowerDown);
	}

	public static void PlayGunfireSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxGunfire);
	}

	public static void PlayExplosionSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxExplosion);
	}

	public static void PlaySummonSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxSummon);
	}

	public static void PlayWalkingSFX()
	{
		GameDataScript.GetInstance().PlaySFX(GetInstance().sfxWalking);
	}

    /// <summary>
    /// Instantiate is called without a parent, so the clone goes to the scene root and not under
    /// this inactive object. Its active state follows the prefab. The returned Tile is the caller's
    /// to place and destroy.
    /// </summary>
    public Tile MakeTileInstance()
    {
        GameObject go = Instantiate(tilePrefab.gameObject);
        Tile script = go.GetComponent<Tile>();
        return script;
    }
}
