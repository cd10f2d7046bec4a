/*
 * Builds one shared table of building definitions keyed by building ID, and maps building, wall
 * and floor IDs to sprites held by the AssetManager singleton. GetInstance lazily runs Init, which
 * runs the private constructor once; the constructor fills the table and GetBuildingData reads
 * from it. The sprite lookups are static and need no instance, and each returns a fixed fallback
 * sprite for IDs it does not list. constructList holds IDs 5 to 15 in a fixed order and leaves out
 * entries 1–4.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingDB
{
    /// <summary>
    /// IDs 1–4 have no named constant; they are the three ruin entries and the headquarters added
    /// in the constructor.
    /// </summary>
    public const int BUILDING_ID_LIVING_QUARTERS = 5;
    public const int BUILDING_ID_TRAINING_CENTER = 6;
    public const int BUILDING_ID_WORKSHOP = 7;
    public const int BUILDING_ID_FARM = 8;
    public const int BUILDING_ID_WATCHTOWER = 9;
    public const int BUILDING_ID_RESEARCH_CENTER = 10;
    public const int BUILDING_ID_STORAGE_YARD = 11;
    public const int BUILDING_ID_RADIO_STATION = 12;
    public const int BUILDING_ID_RESTAURANT = 13;
    public const int BUILDING_ID_HOSPITAL = 14;
    public const int BUILDING_ID_WAREHOUSE = 15;

    public static int[] constructList = new int[]
    {
        BUILDING_ID_STORAGE_YARD, BUILDING_ID_FARM, BUILDING_ID_WORKSHOP, BUILDING_ID_TRAINING_CENTER, BUILDING_ID_WATCHTOWER, BUILDING_ID_RADIO_STATION,
        BUILDING_ID_LIVING_QUARTERS, BUILDING_ID_RESTAURANT, BUILDING_ID_RESEARCH_CENTER, BUILDING_ID_HOSPITAL, BUILDING_ID_WAREHOUSE
    };

    /// <summary>
    /// Set by the constructor only while it is empty and read by GetInstance; it is public, so
    /// outside code can also replace it.
    /// </summary>
    public static BuildingDB INSTANCE;

    /// <summary>
    /// Filled once in the constructor. Dictionary.Add throws on a duplicate key, so each ID can be
    /// added only once.
    /// </summary>
    private Dictionary<int, BuildingData> DATABASE = new Dictionary<int, BuildingData>();

    /// <summary>
    /// Private, so instances come from Init. The null check means a second construction would not
    /// replace the registered instance.
    /// </summary>
    private BuildingDB()
    {
        if (INSTANCE == null)
        {
            INSTANCE = this;
        }

        /*
        *    Building Database
        * 
        *    Instructions:
        *    To add a new item to the Building Database, simply add a new entry to the 
        *    DATABASE in the format below. You may also define your entries separately
        *    provided you add it to the DATABASE at some point.
        *    
        */

        //Add to database
        DATABASE.Add(1, new BuildingData(1, "Wasted Building", "The ruins of an old building. This area can still be put to good use.",
            0, 0, new Vector2(14.0f, 53.0f), new Vector2(89.0f, 116.0f), 0, 0, 0, 0, 0, 0, 0, 0, 0, null, null, 0, 0));

        // Like entry 1, ruins 2 and 3 have zero cost, produce and build time, and bonus type 0
        // (LEVEL_UP_BONUS_TYPE_NONE).
        DATABASE.Add(2, new BuildingData(2, "Desolate Ruin", "Remnants of a once tall building. You can construct new buildings here.",
            0, 0, new Vector2(11.0f, 61.0f), new Vector2(80.0f, 126.0f), 0, 0, 0, 0, 0, 0, 0, 0, 0, null, null, 0, 0));

        DATABASE.Add(3, new BuildingData(3, "Abandoned Warehouse", "A warehouse that was abandoned long ago. Perfect site for a new building.",
            0, 0, new Vector2(14.0f, 35.0f), new Vector2(89.0f, 80.0f), 0, 0, 0, 0, 0, 0, 0, 0, 0, null, null, 0, 0));

        // Arguments follow the BuildingData constructor: bonus type, power, sprite offset and
        // size, base cost, cost growth factor, flat cost growth, base produce, flat produce
        // growth, required building ID and level, soft resets required, max per camp, loot and
        // bonus ID arrays, base build seconds and seconds added per level. This is the only entry
        // with maxInCamp 1, and it builds in 30 s plus 21 s per level.
        DATABASE.Add(4, new BuildingData(4, "Camp Headquarters", "Increases the max level cap of all survivors in this settlement.",
            BuildingData.LEVEL_UP_BONUS_TYPE_MAX_SURVIVOR_LEVEL, 0, new Vector2(14.0f, 62.0f), new Vector2(89.0f, 133.0f), 1500.0, 1.06, 1500.0, 
            50.0, 10.0, 0, 0, 0, 1, null, null, 30.0, 21.0));

        // The storage bonus starts at 125000 and grows 125000 per level. The build time is 960 s
        // plus 180 s per level, so level 3 takes 960 + 360 = 1320 s before any reduction.
        DATABASE.Add(BUILDING_ID_LIVING_QUARTERS, new BuildingData(BUILDING_ID_LIVING_QUARTERS, "Living Quarters", "Recruit <color=#FF8AB0>+2 MORE SURVIVORS</color>, and increases max storage capacity.",
            BuildingData.LEVEL_UP_BONUS_TYPE_STORAGE, BuildingData.POWER_PLUS_2_POPULATION, new Vector2(14.0f, 64.0f), new Vector2(81.0f, 133.0f), 350000.0, 1.06, 150000.0, 125000.0, 
            125000.0, 0, 0, 0, 0, null, null, 16.0 * 60.0, 3.0 * 60.0));

        // Produce is 0.05 plus 0.01 per level, so level 6 gives 0.10. GetBonusProduceAttackPower
        // returns it with no tech adjustment.
        DATABASE.Add(BUILDING_ID_TRAINING_CENTER, new BuildingData(BUILDING_ID_TRAINING_CENTER, "Training Center", "Increases the attack power of all survivors in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_AP, 0, new Vector2(13.0f, 63.0f), new Vector2(80.0f, 126.0f), 70000.0, 1.06, 35000.0, 0.05,
            0.01, 0, 0, 0, 0, null, null, 1.0 * 60.0 * 60.0, 2.0 * 60.0));

        DATABASE.Add(BUILDING_ID_WORKSHOP, new BuildingData(BUILDING_ID_WORKSHOP, "Utility Workshop", "Increase the materials per minute of all survivors in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_MATERIAL_PER_MINUTE, 0, new Vector2(14.0f, 42.0f), new Vector2(94.0f, 97.0f), 50000.0, 1.05, 25000.0, 0.25,
            0.05, 0, 0, 0, 0, null, null, 6.0 * 60.0, 30.0));

        DATABASE.Add(BUILDING_ID_FARM, new BuildingData(BUILDING_ID_FARM, "Farm Orchard", "Increase the food per tap/minute of all survivors in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_FOOD_PER_MINUTE, 0, new Vector2(14.0f, 27.0f), new Vector2(93.0f, 68.0f), 25000.0, 1.05, 10000.0, 0.3,
            0.1, 0, 0, 0, 0, null, null, 5.0 * 60.0, 30.0));

        // Descriptions embed Unity rich-text colour tags, taking the hex colour from SurvivorData
        // constants.
        DATABASE.Add(BUILDING_ID_WATCHTOWER, new BuildingData(BUILDING_ID_WATCHTOWER, "Watchtower", "Increases the attack power of all <color=#" + SurvivorData.CLASS_HEX_COLOR_GUARDIAN + ">GUARDIANS</color> in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_GUARDIAN_AP, 0, new Vector2(15.0f, 56.0f), new Vector2(90.0f, 111.0f), 100000.0, 1.06, 50000.0, 0.07,
            0.02, 0, 0, 0, 0, null, null, 1.0 * 60.0 * 60.0, 2.5 * 60.0));

        // softResetsReq is 1 here and for the Restaurant, 2 for the Hospital and 3 for the
        // Warehouse; every other entry leaves it at 0.
        DATABASE.Add(BUILDING_ID_RESEARCH_CENTER, new BuildingData(BUILDING_ID_RESEARCH_CENTER, "Research Center", "Recruit <color=#FF8AB0>+2 MORE SURVIVORS</color>, and increase materials from <color=#" + SurvivorData.CLASS_HEX_COLOR_BUILDER + ">BUILDERS</color> in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_BUILDER_MATERIAL_PER_MINUTE, BuildingData.POWER_PLUS_2_POPULATION, new Vector2(14.0f, 53.0f), new Vector2(89.0f, 110.0f), 5000000.0, 1.065, 2500000.0, 1.0,
            0.25, 0, 0, 1, 0, null, null, 3.0 * 60.0 * 60.0, 8.0 * 60.0));

        // Flat growth outweighs compound growth early on: level 2 costs max(3500 × 1.05, 3500 +
        // 3500) = max(3675, 7000) = 7000 before multipliers.
        DATABASE.Add(BUILDING_ID_STORAGE_YARD, new BuildingData(BUILDING_ID_STORAGE_YARD, "Storage Yard", "Increases maximum storage capacity so you can store more food and materials.",
            BuildingData.LEVEL_UP_BONUS_TYPE_STORAGE, 0, new Vector2(14.0f, 35.0f), new Vector2(89.0f, 80.0f), 3500.0, 1.05, 3500.0, 50000.0,
            50000.0, 0, 0, 0, 0, null, null, 30.0, 21.0));

        DATABASE.Add(BUILDING_ID_RADIO_STATION, new BuildingData(BUILDING_ID_RADIO_STATION, "Radio Station", "Increases the spy power of all <color=#" + SurvivorData.CLASS_HEX_COLOR_SCAVENGER + ">SCAVENGERS</color> in this camp.",
            BuildingData.LEVEL_UP_BONUS_TYPE_SP, 0, new Vector2(14.0f, 60.0f), new Vector2(89.0f, 127.0f), 2000000.0, 1.06, 2000000.0, 0.05,
            0.02, 0, 0, 0, 0, null, null, 28.0 * 60.0, 3.5 * 60.0));

        DATABASE.Add(BUILDING_ID_RESTAURANT, new BuildingData(BUILDING_ID_RESTAURANT, "Restaurant", "Recruit <color=#FF8AB0>+3 MORE SURVIVORS</color>, and increases food from <color=#" + SurvivorData.CLASS_HEX_COLOR_HARVESTER + ">HARVESTERS</color> in this camp.", 
            BuildingData.LEVEL_UP_BONUS_TYPE_HARVESTER_FOOD_PER_MINUTE, BuildingData.POWER_PLUS_3_POPULATION, new Vector2(14.0f, 52.0f), new Vector2(89.0f, 113.0f), 3500000.0, 1.065, 1500000.0, 2.0,
            0.25, 0, 0, 1, 0, null, null, 1.0 * 60.0 * 60.0, 6.0 * 60.0));

        // Shares LEVEL_UP_BONUS_TYPE_GUARDIAN_AP with the Watchtower. Outside new construction,
        // BuildingData.GetBuildTime subtracts trophy 28's bonus from its build time.
        DATABASE.Add(BUILDING_ID_HOSPITAL, new BuildingData(BUILDING_ID_HOSPITAL, "Hospital", "Recruit <color=#FF8AB0>+3 MORE SURVIVORS</color>, and increases attack power of all <color=#" + SurvivorData.CLASS_HEX_COLOR_GUARDIAN + ">GUARDIANS</color> in camp.", 
            BuildingData.LEVEL_UP_BONUS_TYPE_GUARDIAN_AP, BuildingData.POWER_PLUS_3_POPULATION, new Vector2(14.0f, 52.0f), new Vector2(89.0f, 113.0f), 10000000.0, 1.065, 5000000.0, 0.1,
            0.02, 0, 0, 2, 0, null, null, 4.0 * 60.0 * 60.0, 10.0 * 60.0));

        DATABASE.Add(BUILDING_ID_WAREHOUSE, new BuildingData(BUILDING_ID_WAREHOUSE, "Factory Warehouse", "Greatly increases maximum storage capacity so you can store more resources.",
            BuildingData.LEVEL_UP_BONUS_TYPE_STORAGE, 0, new Vector2(11.0f, 64.0f), new Vector2(88.0f, 131.0f), 50000000.0, 1.07, 25000000.0, 10000000.0,
            10000000.0, 0, 0, 3, 0, null, null, 30.0 * 60.0, 3.0 * 60.0));
    }

    /// <summary>
    /// Unknown IDs fall back to unknownPhoto, unlike GetBuildingSprite, which falls back to the
    /// first ruin sprite.
    /// </summary>
    public static Sprite GetBuildingPhoto(int buildingID)
    {
        AssetManager assetManager = AssetManager.GetInstance();

        switch (buildingID)
        {
            case 1:
                return assetManager.photoRuin1;

            case 2:
                return assetManager.photoRuin2;

            case 3:
                return assetManager.photoRuin3;

            case 4:
                return assetManager.photoMainBuilding;

            case BUILDING_ID_LIVING_QUARTERS:
                return assetManager.photoApartment;

            case BUILDING_ID_TRAINING_CENTER:
                return assetManager.photoTrainingCenter;

            case BUILDING_ID_WORKSHOP:
                return assetManager.photoWorkshop;

            case BUILDING_ID_FARM:
                return assetManager.photoOrchard;

            case BUILDING_ID_WATCHTOWER:
                return assetManager.photoWatchtower;

            case BUILDING_ID_RESEARCH_CENTER:
                return assetManager.photoTechCenter;

            case BUILDING_ID_STORAGE_YARD:
                return assetManager.photoStorageYard;

            case BUILDING_ID_RADIO_STATION:
                return assetManager.photoRadioStation;

            case BUILDING_ID_RESTAURANT:
                return assetManager.photoRestaurant;

            case BUILDING_ID_HOSPITAL:
                return assetManager.photoHospital;

            case BUILDING_ID_WAREHOUSE:
                return assetManager.photoWarehouse;

            default:
                return assetManager.unknownPhoto;
        }
    }


    /// <summary>
    /// Wall IDs come from Tile constants; unlisted IDs reuse the W wall sprite.
    /// </summary>
    public static Sprite GetWallSprite(int wallID)
    {
        AssetManager assetManager = AssetManager.GetInstance();

        switch (wallID)
        {
            case Tile.WALL_ID_W:
                return assetManager.wallW;

            case Tile.WALL_ID_NW:
                return assetManager.wallNW;

            case Tile.WALL_ID_N:
                return assetManager.wallN;

            case Tile.WALL_ID_E:
                return assetManager.wallE;

            case Tile.WALL_ID_SE:
                return assetManager.wallSE;

            case Tile.WALL_ID_S:
                return assetManager.wallS;

            default:
                return assetManager.wallW;
        }
    }

    /// <summary>
    /// default shares case 1, so any floor ID outside 2–4 gets floor1.
    /// </summary>
    public static Sprite GetFloorSprite(int floorID)
    {
        AssetManager assetManager = AssetManager.GetInstance();

        switch (floorID)
        {
            default:
            case 1:
                return assetManager.floor1;

            case 2:
                return assetManager.floor2;

            case 3:
                return assetManager.floor3;

            case 4:
                return assetManager.floor4;
        }
    }

    public static Sprite GetBuildingSprite(int buildingID)
    {
        AssetManager assetManager = AssetManager.GetInstance();

        switch (buildingID)
        {
            case 1:
                return assetManager.buildingRuin1;

            case 2:
                return assetManager.buildingRuin2;

            case 3:
                return assetManager.buildingRuin3;

            case 4:
                return assetManager.buildingMainBuilding;

            case BUILDING_ID_LIVING_QUARTERS:
                return assetManager.buildingApartment;

            case BUILDING_ID_TRAINING_CENTER:
                return assetManager.buildingTrainingCenter;

            case BUILDING_ID_WORKSHOP:
                return assetManager.buildingWorkshop;

            case BUILDING_ID_FARM:
                return assetManager.buildingOrchard;

            case BUILDING_ID_WATCHTOWER:
                return assetManager.buildingWatchtower;

            case BUILDING_ID_RESEARCH_CENTER:
                return assetManager.buildingTechCenter;

            case BUILDING_ID_STORAGE_YARD:
                return assetManager.buildingStorageYard;

            case BUILDING_ID_RADIO_STATION:
                return assetManager.buildingRadioStation;

            case BUILDING_ID_RESTAURANT:
                return assetManager.buildingRestaurant;

            case BUILDING_ID_HOSPITAL:
                return assetManager.buildingHospital;

            case BUILDING_ID_WAREHOUSE:
                return assetManager.buildingWarehouse;

            default:
                return assetManager.buildingRuin1;
        }
    }

    /// <summary>
    /// Indexes the dictionary directly, so an ID not added in the constructor throws
    /// KeyNotFoundException.
    /// </summary>
    public BuildingData GetBuildingData(int buildingID)
    {
        return DATABASE[buildingID];
    }

    /// <summary>
    /// Returns start..end inclusive, so (5, 8) gives {5, 6, 7, 8} and end = start - 1 gives an
    /// empty array. A smaller end makes the size negative, and the allocation throws
    /// OverflowException.
    /// </summary>
    private int[] generateIDs(int start, int end)
    {
        int size = end - start + 1;
        int[] ids = new int[size];

        for (int i = 0; i < size; i++)
        {
            ids[i] = start + i;
        }

        return ids;
    }

    /// <summary>
    /// On the first call this builds the table through Init.
    /// </summary>
    public static BuildingDB GetInstance()
    {
        if (INSTANCE == null)
        {
            Init();
        }

        return INSTANCE;
    }

    /// <summary>
    /// Constructs only when no instance exists. The constructor already stores INSTANCE, so this
    /// assignment stores the same object.
    /// </summary>
    public static void Init()
    {
        if (INSTANCE == null)
        {
            INSTANCE = new BuildingDB();
        }
    }
}
