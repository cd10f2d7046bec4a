/*
 * Defines one trophy: how its power grows with level, which survivor classes it boosts, and the
 * label it shows. Static helpers add upgrade cost, recycle refund and the bonus a trophy currently
 * gives. Power grows linearly with level through GetPower and GetLevelValue. Upgrade cost takes
 * the larger of an exponential and a linear curve through GetCost and GetCostValue. The refund
 * adds back every upgrade cost paid so far, and the bonus helpers read the player's level from
 * MainThread and the definition from TrophyDB before applying GetPower.
 */
using UnityEngine;
using System;

public class TrophyData
{

    public const int RECYCLE_COST = 25;

    public const int TYPE_BOOST_ALL_LEADERS = 0;
    public const int TYPE_BOOST_ALL_SURVIVORS = 1;
    public const int TYPE_BOOST_ALL_HARVESTERS = 2;
    public const int TYPE_BOOST_ALL_BUILDERS = 3;
    public const int TYPE_BOOST_ALL_GUARDIANS = 4;
    public const int TYPE_BOOST_ALL_SCAVENGERS = 5;

    public const int TYPE_BOOST_TEAL_TECH_PLANS = 6;
    public const int TYPE_BOOST_GREEN_TECH_PLANS = 7;
    public const int TYPE_BOOST_BLUE_TECH_PLANS = 8;
    public const int TYPE_BOOST_RED_TECH_PLANS = 9;
    public const int TYPE_BOOST_PINK_TECH_PLANS = 10;
    public const int TYPE_BOOST_STORAGE = 11;

    public const int TYPE_REDUCE_BUILD_TIME_HOSPITAL = 12;
    public const int TYPE_REDUCE_BUILD_TIME_TRAINING_CENTER = 13;

    //TAP POWER = 0 to level (Boosts output by a set amount)
    //FOOD POWER = 0 to level (Boosts output by a set amount)
    //MATERIAL POWER = 0 to level (Boosts output by a set amount)
    //ATTACK POWER = 0 to level(Boosts attack by a set amount)
    //SPY POWER = 0 to level(Boosts spy by a set amount)

    public const int SUBTYPE_TAP = 0;
    public const int SUBTYPE_FOOD = 1;
    public const int SUBTYPE_MATERIALS = 2;
    public const int SUBTYPE_ATTACK_POWER = 3;
    public const int SUBTYPE_SPY_POWER = 4;

    public const int SUBTYPE_TEAL_TECH_PLANS = 5;
    public const int SUBTYPE_GREEN_TECH_PLANS = 6;
    public const int SUBTYPE_BLUE_TECH_PLANS = 7;
    public const int SUBTYPE_RED_TECH_PLANS = 8;
    public const int SUBTYPE_PINK_TECH_PLANS = 9;
    public const int SUBTYPE_STORAGE = 10;

    public const int SUBTYPE_BUILDING_TIME_REDUCE = 11;

    public string name;
    public string description;
    public int type; //0 = camp leader, 1=survivor
    public int subType;
    public int maxLevel;
    public double basePower;
    public double powerGrowthFlat;

    public TrophyData(string name, string description, int type, int subType, int maxLevel, double basePower, double powerGrowthFlat)
    {
        this.name = name;
        this.description = description;
        this.maxLevel = maxLevel;
        this.type = type;
        this.subType = subType;
        this.basePower = basePower;
        this.powerGrowthFlat = powerGrowthFlat;
    }

    /// <summary>
    /// Level 1 gives basePower and each further level adds powerGrowthFlat: basePower 0.1, growth
    /// 0.05 at level 3 gives 0.1 + 2 × 0.05 = 0.2. Levels below 1 give basePower.
    /// </summary>
    public double GetPower(int level)
    {
        return GetLevelValue(basePower, powerGrowthFlat, level);
    }

    public bool AffectsClass(int classType)
    {
		//BOOST ALL SURVIVORS
		if(type == TYPE_BOOST_ALL_SURVIVORS) {
			return true;
		}

        switch (type)
        {
            case TYPE_BOOST_ALL_LEADERS:
                return classType == Utilities.CLASS_LEADER;

            case TYPE_BOOST_ALL_HARVESTERS:
                return classType == Utilities.CLASS_HARVESTER;

            case TYPE_BOOST_ALL_BUILDERS:
                return classType == Utilities.CLASS_BUILDER;

            case TYPE_BOOST_ALL_GUARDIANS:
                return classType == Utilities.CLASS_GUARDIAN;

            case TYPE_BOOST_ALL_SCAVENGERS:
                return classType == Utilities.CLASS_SCAVENGER;

            default:
                return false;
        }
    }

    /// <summary>
    /// Passes level + 1, so level 1 takes one growth step: max(5 × 1.6, 5 + 5) = 10. Level 3 takes
    /// three: max(20.48, 20), rounded up to 21. Levels below 1 cost nothing.
    /// </summary>
    public static double GetCost(int level)
    {
        if (level < 1)
        {
            return 0;
        }

        return TrophyData.GetCostValue(5, 1.6f, 5, level + 1);
    }

    /// <summary>
    /// Recursively sums GetCost for levels 1 through level − 1. Level 2 refunds 10 and level 3
    /// refunds 10 + 15 = 25, while levels 0 and 1 refund 0; recursion depth equals the level.
    /// </summary>
    private static double GetRecycleRefund(int level)
    {
        if (level < 1)
        {
            return 0;
        }

        return Math.Ceiling(GetCost(level - 1) + GetRecycleRefund(level - 1));
    }

    /// <summary>
    /// Adds the next-trophy cost TrophyDB reports for trophyCount − 1 on top of the level refund.
    /// </summary>
    public static double GetRecycleRefund(int level, int trophyCount)
    {
        return GetRecycleRefund(level) + TrophyDB.GetInstance().GetNextTrophyCost(trophyCount - 1);
    }

    private static double GetCostValue(double baseValue, double growthPow, double growthFlat, int level)
    {
        // The exponential term base × pow^(level−1) and the linear term base + (level−1) × flat
        // are compared, and the larger is rounded up. Early levels follow the linear term (10, 15)
        // and later ones the exponential (20.48 → 21).
        double n = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, (double)Math.Max(0, level - 1)), baseValue + (Math.Max(0, level - 1) * growthFlat)));

        return Math.Max(0, n);
    }

    private static double GetLevelValue(double baseValue, double growthFlat, double level)
    {
        // Levels at or below 1 collapse to baseValue; the outer Max keeps a negative growth from
        // going below zero.
        double n = baseValue + (Math.Max(0, level - 1) * growthFlat);

        return Math.Max(0, n);
    }

    public string GetTypeText()
    {
        switch (this.type)
        {
            case TYPE_BOOST_ALL_LEADERS:
                return "Affects All Camp Leaders";
            case TYPE_BOOST_ALL_SURVIVORS:
                return "Affects All Survivors";

            case TYPE_BOOST_ALL_HARVESTERS:
                return "Affects All Harvesters Only";

            case TYPE_BOOST_ALL_BUILDERS:
                return "Affects All Builders Only";

            case TYPE_BOOST_ALL_GUARDIANS:
                return "Affects All Guardians Only";

            case TYPE_BOOST_ALL_SCAVENGERS:
                return "Affects All Scavengers Only";

            case TYPE_BOOST_TEAL_TECH_PLANS:
                return "Ups Teal Tech Plans Gained";

            case TYPE_BOOST_GREEN_TECH_PLANS:
                return "Ups Green Tech Plans Gained";

            case TYPE_BOOST_BLUE_TECH_PLANS:
                return "Ups Blue Tech Plans Gained";

            case TYPE_BOOST_RED_TECH_PLANS:
                return "Ups Red Tech Plans Gained";

            case TYPE_BOOST_PINK_TECH_PLANS:
                return "Ups Pink Tech Plans Gained";

            case TYPE_BOOST_STORAGE:
                return "Increases Max Storage";

            case TYPE_REDUCE_BUILD_TIME_HOSPITAL:
                return "Reduce Time Upgrading Hospitals";

            case TYPE_REDUCE_BUILD_TIME_TRAINING_CENTER:
                return "Reduce Time Upgrading Training Centers";

            default:
                return "Unknown";
        }
    }

    /// <summary>
    /// Gives 1 + power for a trophy at level 1 or above and exactly 1 otherwise, so callers can
    /// always multiply by it; the level 3 example above yields 1.2.
    /// </summary>
    public static double GetMultiplicativeBonus(int trophyID)
    {
        int level = MainThread.GetInstance().GetTrophyLevel(trophyID);

        if (level > 0)
        {
            TrophyData trophyData = TrophyDB.GetInstance().GetTrophyData(trophyID);

            return 1 + trophyData.GetPower(level);
        }

        return 1;
    }

    /// <summary>
    /// Same lookup, but the raw power is returned, with 0 for an unlevelled trophy, so the result
    /// can be added directly.
    /// </summary>
    public static double GetAdditiveBonus(int trophyID)
    {
        int level = MainThread.GetInstance().GetTrophyLevel(trophyID);

        if (level > 0)
        {
            TrophyData trophyData = TrophyDB.GetInstance().GetTrophyData(trophyID);

            return trophyData.GetPower(level);
        }

        return 0;
    }
}
