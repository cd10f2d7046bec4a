/*
 * Describes one building type and computes its level-dependent numbers: build time, upgrade cost,
 * per-level bonus and rush cost. Most formulas start from a base value plus a flat step per level
 * past 1. Cost instead takes the larger of that and a compound growth. Several results are then
 * adjusted by TechData or TrophyData bonuses, and the room index raises both new-construction time
 * and cost.
 */
using System;
using UnityEngine;

public class BuildingData
{
    /// <summary>
    /// Seconds added per room index to a new construction's build time.
    /// </summary>
    public const int ROOM_TIME_MULTIPLIER = 900;
    /// <summary>
    /// GetCost raises one of these to the room index and multiplies the cost by it; the room index
    /// decides which one.
    /// </summary>
    public const int ROOM_COST_MULTIPLIER = 2;
    public const int ROOM_COST_MULTIPLIER_AT_3_CAMPS = 10;
    public const int ROOM_COST_MULTIPLIER_AT_5_CAMPS = 20;

    public const int LEVEL_UP_BONUS_TYPE_NONE = 0;
    public const int LEVEL_UP_BONUS_TYPE_MAX_SURVIVOR_LEVEL = 1;
    public const int LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_FOOD_PER_MINUTE = 2;
    public const int LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_MATERIAL_PER_MINUTE = 3;
    public const int LEVEL_UP_BONUS_TYPE_GUARDIAN_AP = 4;
    public const int LEVEL_UP_BONUS_TYPE_STORAGE = 5;
    public const int LEVEL_UP_BONUS_TYPE_AP = 6;
    public const int LEVEL_UP_BONUS_TYPE_SP = 7;
    public const int LEVEL_UP_BONUS_TYPE_HARVESTER_FOOD_PER_MINUTE = 8;
    public const int LEVEL_UP_BONUS_TYPE_BUILDER_MATERIAL_PER_MINUTE = 9;
    public const int LEVEL_UP_BONUS_TYPE_SCAVENGER_SP = 10;

    public const int POWER_NONE = 0;
    public const int POWER_PLUS_2_POPULATION = 1;
    public const int POWER_PLUS_3_POPULATION = 2;

    public int buildingID;
    public string name;
    public string description;
    public int levelUpBonusType;                    //Determines bonus for each level upgrade
    public int buildingPower;
    public Vector2 spriteOffset;
    public Vector2 spriteSize;
    public double baseCost;
    public double costGrowthPow;
    public double costGrowthFlat;
    public double baseProduce;
    public double produceGrowthFlat;
    public int buildingIDReq;
    public int buildingLevelReq;
    public int softResetsReq;
    public int maxInCamp;
    public int[] lootIDs;
    public int[] bonusIDs;
    public double baseBuildTimeInSecs;
    public double buildTimeGrowthFlat;

    public BuildingData(int buildingID, string name, string description, int levelUpBonusType, int buildingPower, Vector2 spriteOffset,
        Vector2 spriteSize, double baseCost, double costGrowthPow, double costGrowthFlat, double baseProduce, double produceGrowthFlat,
        int buildingIDReq, int buildingLevelReq, int softResetsReq, int maxInCamp, int[] lootIDs, int[] bonusIDs,
        double baseBuildTimeInSecs, double buildTimeGrowthFlat)
    {
        this.buildingID = buildingID;
        this.name = name;
        this.description = description;
        this.levelUpBonusType = levelUpBonusType;
        this.buildingPower = buildingPower;
        this.spriteOffset = spriteOffset;
        this.spriteSize = spriteSize;
        this.baseCost = baseCost;
        this.costGrowthPow = costGrowthPow;
        this.costGrowthFlat = costGrowthFlat;
        this.baseProduce = baseProduce;
        this.produceGrowthFlat = produceGrowthFlat;
        this.buildingIDReq = buildingIDReq;
        this.buildingLevelReq = buildingLevelReq;
        this.softResetsReq = softResetsReq;
        this.maxInCamp = maxInCamp;
        this.lootIDs = lootIDs;
        this.bonusIDs = bonusIDs;
        this.baseBuildTimeInSecs = baseBuildTimeInSecs;
        this.buildTimeGrowthFlat = buildTimeGrowthFlat;
    }

    /// <summary>
    /// New construction adds roomID × 900 s and skips trophy cuts. Other builds of the Hospital or
    /// Training Center subtract a trophy bonus, and the result never drops below 15 s. A new Farm
    /// (300 s, +30 per level) at level 1 in room 2 takes 300 + 1800 = 2100 s.
    /// </summary>
    public double GetBuildTime(int buildingLevel, int roomID, bool bNewConstruction)
    {
        double buildTime = baseBuildTimeInSecs + (buildTimeGrowthFlat * (buildingLevel - 1));
        double techBonus = 0.0;

        if (bNewConstruction)
        {
            //Add substantial construction build time delay for new rooms
            buildTime = baseBuildTimeInSecs + (buildTimeGrowthFlat * (buildingLevel - 1)) + (roomID * ROOM_TIME_MULTIPLIER);
        } else
        {
            if (buildingID == BuildingDB.BUILDING_ID_HOSPITAL)
            {
                techBonus += TrophyData.GetAdditiveBonus(28);
            } else if (buildingID == BuildingDB.BUILDING_ID_TRAINING_CENTER)
            {
                techBonus += TrophyData.GetAdditiveBonus(29);
            }
        }

        return Math.Max(15.0, buildTime - techBonus);
    }

    /// <summary>
    /// Sums purchaseMultiplier consecutive levels starting at level, so zero or fewer purchases
    /// cost 0. Then applies (1 + tech 2011 bonus) and a room factor: ×2^room for rooms 1–2,
    /// ×10^room for rooms 3–4 (room 3 is ×1000) and ×20^room from room 5 up. Room 0 or below is
    /// unscaled.
    /// </summary>
    public double GetCost(int level, int roomID, int purchaseMultiplier)
    {
        double cost = 0.0;

        for (int i = 0; i < purchaseMultiplier; i++)
        {
            cost += GetCostValue(baseCost, costGrowthPow, costGrowthFlat, level + i);
        }

        cost *= 1 + TechData.GetAdditiveBonus(2011); //Apply construct cost tech discount

        if (roomID >= 5)
        {
            cost *= Math.Pow(BuildingData.ROOM_COST_MULTIPLIER_AT_5_CAMPS, roomID);
        } else if (roomID >= 3)
        {
            cost *= Math.Pow(BuildingData.ROOM_COST_MULTIPLIER_AT_3_CAMPS, roomID);
        } else if (roomID > 0)
        {
            cost *= Math.Pow(BuildingData.ROOM_COST_MULTIPLIER, roomID);
        }

        return cost;
    }

    /// <summary>
    /// Adds tech 1013's bonus only for the Farm and Restaurant; other buildings get the plain level
    /// value.
    /// </summary>
    public double GetBonusProduceFood(int level)
    {
        double food = GetBonusProduce(level);

        if (buildingID == BuildingDB.BUILDING_ID_FARM || buildingID == BuildingDB.BUILDING_ID_RESTAURANT)
        {
            food += TechData.GetAdditiveBonus(1013);
        }

        return food;
    }

    /// <summary>
    /// Adds tech 2013's bonus only for the Workshop and Research Center.
    /// </summary>
    public double GetBonusProduceMaterials(int level)
    {
        double materials = GetBonusProduce(level);

        if (buildingID == BuildingDB.BUILDING_ID_WORKSHOP || buildingID == BuildingDB.BUILDING_ID_RESEARCH_CENTER)
        {
            materials += TechData.GetAdditiveBonus(2013);
        }

        return materials;
    }

    /// <summary>
    /// Unlike food and materials, the storage tech bonus multiplies instead of adding.
    /// </summary>
    public double GetBonusProduceStorage(int level)
    {
        double storage = GetBonusProduce(level);

        if (buildingID == BuildingDB.BUILDING_ID_STORAGE_YARD || buildingID == BuildingDB.BUILDING_ID_LIVING_QUARTERS || buildingID == BuildingDB.BUILDING_ID_WAREHOUSE)
        {
            storage *= TechData.GetMultiplicativeBonus(4002);
        }

        return storage;
    }

    public double GetBonusProduceAttackPower(int level)
    {
        double attackPower = GetBonusProduce(level);

        return attackPower;
    }

    public double GetBonusProduceSpyPower(int level)
    {
        double spyPower = GetBonusProduce(level);

        return spyPower;
    }

    /// <summary>
    /// Takes the larger of compound and linear growth, rounded up. Base 350000, factor 1.06 and
    /// flat 150000 at level 3 give max(393260, 650000) = 650000. Levels below 1 count as level 1.
    /// </summary>
    private static double GetCostValue(double baseValue, double growthPow, double growthFlat, double level)
    {
        double cost = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, Math.Max(0.0, level - 1.0)), baseValue + (Math.Max(0.0, level - 1.0) * growthFlat)));
        return Math.Max(0.0, cost);
    }

    /// <summary>
    /// Linear value rounded up and floored at 0; levels below 1 count as level 1.
    /// </summary>
    private static double GetLevelValue(double baseValue, double growthFlat, double level)
    {
        double levelValue = Math.Ceiling(baseValue + (Math.Max(0.0, level - 1.0) * growthFlat));
        return Math.Max(0.0, levelValue);
    }

    /// <summary>
    /// Costs one unit per started 300 s of remaining time: 301 s costs 2 and 0 s costs 0.
    /// </summary>
    public double GetRushCost(double remainingTimeInSeconds)
    {
        return Math.Ceiling(remainingTimeInSeconds / 300.0);
    }

    /// <summary>
    /// Linear, with no rounding or floor: level 1 returns baseProduce and level 0 returns base
    /// minus one step.
    /// </summary>
    public double GetBonusProduce(int buildingLevel)
    {
        return baseProduce + (produceGrowthFlat * (buildingLevel - 1));
    }
}
