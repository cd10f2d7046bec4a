/*
 * Describes one survivor by class, rarity, level and look ids, and derives everything else from
 * them: production and power, upgrade costs, perk progress, names, colors, sprites and a semicolon
 * text form. The output formulas share GetBaseValue, which scales a per-class table entry by
 * level, rarity and camp; each formula then multiplies by 1 plus additive tech bonuses from
 * TechData. The perk counter perksUnlocked is not in the text form, so it stays 0 after Parse
 * until Recompute sets it.
 */
using System;
using UnityEngine;

public class SurvivorData
{
    public const string CLASS_HEX_COLOR_LEADER = "00DDDD";
    public const string CLASS_HEX_COLOR_HARVESTER = "358532";
    public const string CLASS_HEX_COLOR_BUILDER = "81A2C8";
    public const string CLASS_HEX_COLOR_GUARDIAN = "E20000";
    public const string CLASS_HEX_COLOR_SCAVENGER = "BE81C8";

    /// <summary>
    /// The switches below pick these by rarity 1 to 3; any other rarity falls back to the common
    /// color.
    /// </summary>
    public static Color NAME_COLOR_LEADER = MathLibrary.HexToColor("00DDDDFF");
    public static Color NAME_COLOR_COMMON = Color.white;
    public static Color NAME_COLOR_UNCOMMON = MathLibrary.HexToColor("00FFFFFF");
    public static Color NAME_COLOR_RARE = MathLibrary.HexToColor("EBBD07FF");
    public static Color NAME_COLOR_HEROIC = MathLibrary.HexToColor("FD4AFFFF");

    public static Color RARITY_COLOR_COMMON = MathLibrary.HexToColor("737373");
    public static Color RARITY_COLOR_UNCOMMON = MathLibrary.HexToColor("00FFFFFF");
    public static Color RARITY_COLOR_RARE = MathLibrary.HexToColor("EBBD07FF");
    public static Color RARITY_COLOR_HEROIC = MathLibrary.HexToColor("FD4AFFFF");

    // perks: level reached -> bonus added to the production multiplier
    public static int[] perkReqsLeader = { 10, 20, 35, 50, 75, 100, 150, 200, 300 };
    /// <summary>
    /// Each requirement pairs with the bonus at the same index, so a class's two arrays must keep
    /// equal lengths.
    /// </summary>
    public static double[] perkBonusesLeader = { 0.5, 1, 1, 2, 2, 3, 4, 5, 10 };
    public static int[] perkReqsSurvivor = { 10, 25, 50, 75, 100, 150, 200, 300 };
    public static double[] perkBonusesSurvivor = { 0.5, 1, 1, 2, 2, 3, 4, 5 };

    // per level, by class id: leader food is per tap, the others per minute
    private static double[] FOOD = { 1, 6, 2, 2, 3 };
    /// <summary>
    /// These tables are indexed directly by classID, so class ids must lie in 0 to 4.
    /// </summary>
    private static double[] MATERIALS = { 0, 1, 4, 1, 2 };
    private static double[] ATTACK_POWER = { 5, 2, 2, 10, 3 };
    private static double[] SPY_POWER = { 0, 0, 0, 0, 5 };
    // upgrade cost of the leader, of the others
    private static double[] COST_BASE = { 10, 50 };
    /// <summary>
    /// Index 0 is the leader and index 1 every other class, as GetCost selects.
    /// </summary>
    private static double[] COST_GROWTH_FLAT = { 5, 25 };
    private const double COST_GROWTH_POW = 1.07;

    /// <summary>
    /// The part before the first colon is the camp's room id, which GetRoomID reads.
    /// </summary>
    public string survivorID;
    public int classID;
    public int rarity;
    public int level;
    public int nameID;
    public int faceID;
    public int hairID;

    /// <summary>
    /// Counts the perks seen at the last Recompute. Reset zeroes it, so the next Recompute(true)
    /// announces the highest perk already reached.
    /// </summary>
    private int perksUnlocked;

    public SurvivorData(string survivorID, int classID, int rarity, int level, int nameID, int faceID, int hairID)
    {
        this.survivorID = survivorID;
        this.classID = classID;
        this.rarity = rarity;
        this.level = level;
        this.nameID = nameID;
        this.faceID = faceID;
        this.hairID = hairID;
    }

    public int GetRoomID()
    {
        return int.Parse(survivorID.Split(':')[0]);
    }

    public void Reset()
    {
        perksUnlocked = 0;
    }

    // counts the perks reached; with bNotify, announces a newly reached one
    public void Recompute(bool bNotify)
    {
        int count = GetPerksReached();
        MainThread mainThread = MainThread.GetInstance();
        // This fires only when the count rose. The text names the highest perk reached, so jumping
        // over two thresholds produces a single notice.
        if (bNotify && count > perksUnlocked && mainThread.IsPerksUnlockedNotificationsEnabled())
        {
            NotificationData data = new NotificationData(NotificationData.TYPE_PERK, "PERK UNLOCKED!", GetClassIcon(), null, GetName().ToUpper(),
                "Lv." + GetPerkReqs()[count - 1] + ": +" + (GetPerkBonuses()[count - 1] * 100) + (classID == Utilities.CLASS_LEADER ? "% Food per tap." : "% Food/Materials per min."));
            data.survivorData = this;
            mainThread.AddNotification(data);
        }
        // Updated even when no notice is sent, so Recompute(false) syncs silently, for example
        // after loading.
        perksUnlocked = count;
    }

    // production multiplier: 1 + the bonuses of the perks reached
    public double GetPerkBonus()
    {
        double bonus = 1;
        // Example: a leader at level 40 meets 10, 20 and 35, so the multiplier is 1 + 0.5 + 1 + 1
        // = 3.5.
        for (int i = 0; i < GetPerksReached(); i++)
        {
            bonus += GetPerkBonuses()[i];
        }
        return bonus;
    }

    public int GetNextPerkLevelReq()
    {
        int count = GetPerksReached();
        // Past the last threshold this returns int.MaxValue, which no level reaches.
        return count < GetPerkReqs().Length ? GetPerkReqs()[count] : int.MaxValue;
    }

    public int GetLastPerkLevelReq()
    {
        int count = GetPerksReached();
        // Returns 0 before the first perk is reached.
        return count > 0 ? GetPerkReqs()[count - 1] : 0;
    }

    private int GetPerksReached()
    {
        int[] reqs = GetPerkReqs();
        // Counts thresholds from the start and stops at the first unmet one; because the tables
        // ascend, this equals the number met. Example: a non-leader at level 30 meets 10 and 25
        // but not 50, giving 2.
        int count = 0;
        while (count < reqs.Length && level >= reqs[count]) count++;
        return count;
    }

    private int[] GetPerkReqs()
    {
        return classID == Utilities.CLASS_LEADER ? perkReqsLeader : perkReqsSurvivor;
    }

    private double[] GetPerkBonuses()
    {
        return classID == Utilities.CLASS_LEADER ? perkBonusesLeader : perkBonusesSurvivor;
    }

    /// <summary>
    /// The level parameter is used rather than the field, so any level can be evaluated.
    /// </summary>
    public double GetFoodPerTap(int level, int roomID)
    {
        if (classID != Utilities.CLASS_LEADER) return 0;
        // Only leaders produce food per tap; four tech bonuses add to the multiplier.
        return GetBaseValue(FOOD, level, roomID) * (1 + Tech(1) + Tech(3) + Tech(6) + Tech(13));
    }

    public double GetFoodPerMinute(int level, int roomID)
    {
        if (classID == Utilities.CLASS_LEADER) return 0;
        // Harvesters get two more food techs on top of their class tech and the shared one.
        double bonus = Tech(TechData.GetClassTechID(3, classID)) + Tech(1006);
        if (classID == Utilities.CLASS_HARVESTER) bonus += Tech(1001) + Tech(1011);
        return GetBaseValue(FOOD, level, roomID) * (1 + bonus);
    }

    public double GetMaterialsPerMinute(int level, int roomID)
    {
        // Leaders skip the class-specific materials tech.
        double bonus = Tech(4) + (classID == Utilities.CLASS_LEADER ? 0 : Tech(TechData.GetClassTechID(4, classID))) + Tech(2006);
        if (classID == Utilities.CLASS_BUILDER) bonus += Tech(2001) + Tech(2009);
        if (classID == Utilities.CLASS_SCAVENGER) bonus += Tech(4007);
        return GetBaseValue(MATERIALS, level, roomID) * (1 + bonus);
    }

    public double GetAttackPower(int level, int roomID)
    {
        double bonus = Tech(TechData.GetClassTechID(8, classID)) + Tech(3006);
        if (classID == Utilities.CLASS_GUARDIAN) bonus += Tech(3001) + Tech(3009) + Tech(3013);
        return GetBaseValue(ATTACK_POWER, level, roomID) * (1 + bonus);
    }

    public double GetSpyPower(int level, int roomID)
    {
        return GetBaseValue(SPY_POWER, level, roomID) * (1 + Tech(4006) + Tech(4011) + Tech(4013));
    }

    // food cost of count levels starting at level
    public double GetCost(int level, int roomID, int count)
    {
        // Example: a non-leader at level 11 costs max(50 × 1.07^10 ≈ 98.4, 50 + 10 × 25 = 300) =
        // 300. At level 51 the growth term 50 × 1.07^50 ≈ 1473 overtakes the flat 1300, so the
        // price switches from linear to exponential.
        int i = classID == Utilities.CLASS_LEADER ? 0 : 1;
        double cost = 0;
        // Sums levels level through level + count − 1; a count of 0 costs 0.
        for (int n = 0; n < count; n++)
        {
            cost += GetCostValue(COST_BASE[i], COST_GROWTH_POW, COST_GROWTH_FLAT[i], level + n);
        }
        return cost * GetRoomMultiplier(roomID) * (1 + Tech(TechData.GetClassTechID(10, classID)));
    }

    private static double GetCostValue(double baseValue, double growthPow, double growthFlat, double level)
    {
        // Level 1 or below uses exponent 0, so the first level costs exactly the base. The ceiling
        // rounds each level up before the levels are summed.
        double cost = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, Math.Max(0, level - 1)), baseValue + Math.Max(0, level - 1) * growthFlat));
        return Math.Max(0, cost);
    }

    private double GetBaseValue(double[] table, int level, int roomID)
    {
        // Example: a table entry of 2 at level 10 with rarity 2 gives 2 × 10 × 2 = 40, then the
        // camp multiplier applies; each rarity step adds 50%.
        return table[classID] * level * (1 + rarity * 0.5) * GetRoomMultiplier(roomID);
    }

    public static double GetRoomMultiplier(int roomID)
    {
        // The base changes at camps 3 and 5, but the exponent is the full room id, so room 0
        // always gives 1.
        if (roomID >= 5) return Math.Pow(BuildingData.ROOM_COST_MULTIPLIER_AT_5_CAMPS, roomID);
        if (roomID >= 3) return Math.Pow(BuildingData.ROOM_COST_MULTIPLIER_AT_3_CAMPS, roomID);
        return Math.Pow(BuildingData.ROOM_COST_MULTIPLIER, roomID);
    }

    private static double Tech(int techID)
    {
        return TechData.GetAdditiveBonus(techID);
    }

    public string GetName()
    {
        return SurvivorDB.NAMES[nameID];
    }

    public bool IsMale()
    {
        // Name ids in the first half of NAMES count as male and pick the male face and hair sets.
        return nameID < SurvivorDB.NAMES.Length / 2;
    }

    public Color GetNameColor()
    {
        switch (rarity)
        {
            case 1: return NAME_COLOR_UNCOMMON;
            case 2: return NAME_COLOR_RARE;
            case 3: return NAME_COLOR_HEROIC;
            default: return NAME_COLOR_COMMON;
        }
    }

    public Color GetRarityColor()
    {
        switch (rarity)
        {
            case 1: return RARITY_COLOR_UNCOMMON;
            case 2: return RARITY_COLOR_RARE;
            case 3: return RARITY_COLOR_HEROIC;
            default: return RARITY_COLOR_COMMON;
        }
    }

    public Sprite GetFrameSprite()
    {
        AssetManager a = AssetManager.GetInstance();
        switch (rarity)
        {
            case 1: return a.frameUncommon;
            case 2: return a.frameRare;
            case 3: return a.frameHeroic;
            default: return a.frameCommon;
        }
    }

    public Sprite GetFaceSprite()
    {
        AssetManager a = AssetManager.GetInstance();
        Sprite[] faces = IsMale()
            ? new Sprite[] { a.faceNeutral1, a.faceNeutral2, a.faceNeutral3, a.faceNeutral4, a.faceNeutral5, a.faceNeutral6, a.faceNeutral7, a.faceNeutral8, a.faceNeutral9,
                a.maleFace1, a.maleFace2, a.maleFace3, a.maleFace4, a.maleFace5, a.maleFace6, a.maleFace7 }
            : new Sprite[] { a.faceNeutral1, a.faceNeutral2, a.faceNeutral3, a.faceNeutral4, a.faceNeutral5, a.faceNeutral6, a.faceNeutral7, a.faceNeutral8, a.faceNeutral9,
                a.femaleFace1, a.femaleFace2, a.femaleFace3, a.femaleFace4 };
        // Male faces choose among 16 sprites and female faces among 13, both starting with the 9
        // shared neutral ones. The modulo wraps any non-negative faceID onto its set.
        return faces[faceID % faces.Length];
    }

    public Sprite GetHairSprite()
    {
        AssetManager a = AssetManager.GetInstance();
        Sprite[] hairs = IsMale()
            ? new Sprite[] { a.maleHair1, a.maleHair2, a.maleHair3, a.maleHair4, a.maleHair5, a.maleHair6, a.maleHair7, a.maleHair8 }
            : new Sprite[] { a.femaleHair1, a.femaleHair2, a.femaleHair3, a.femaleHair4, a.femaleHair5, a.femaleHair6, a.femaleHair7, a.femaleHair8 };
        // Both hair sets hold 8 sprites, so hairID wraps every 8.
        return hairs[hairID % hairs.Length];
    }

    public Sprite GetClassIcon()
    {
        return GetClassIcon(classID);
    }

    public string GetClassName()
    {
        return GetClassName(classID);
    }

    public Color GetClassColor()
    {
        return GetClassColor(classID);
    }

    public static Sprite GetClassIcon(int classID)
    {
        AssetManager a = AssetManager.GetInstance();
        // Unknown class ids fall back to the leader's icon, name and color in these switches.
        switch (classID)
        {
            case Utilities.CLASS_HARVESTER: return a.iconHarvester;
            case Utilities.CLASS_BUILDER: return a.iconBuilder;
            case Utilities.CLASS_GUARDIAN: return a.iconGuardian;
            case Utilities.CLASS_SCAVENGER: return a.iconScavenger;
            default: return a.iconLeader;
        }
    }

    public static string GetClassName(int classID)
    {
        switch (classID)
        {
            case Utilities.CLASS_HARVESTER: return "Harvester";
            case Utilities.CLASS_BUILDER: return "Builder";
            case Utilities.CLASS_GUARDIAN: return "Guardian";
            case Utilities.CLASS_SCAVENGER: return "Scavenger";
            default: return "Leader";
        }
    }

    public static string GetClassHexColor(int classID)
    {
        switch (classID)
        {
            case Utilities.CLASS_HARVESTER: return CLASS_HEX_COLOR_HARVESTER;
            case Utilities.CLASS_BUILDER: return CLASS_HEX_COLOR_BUILDER;
            case Utilities.CLASS_GUARDIAN: return CLASS_HEX_COLOR_GUARDIAN;
            case Utilities.CLASS_SCAVENGER: return CLASS_HEX_COLOR_SCAVENGER;
            default: return CLASS_HEX_COLOR_LEADER;
        }
    }

    public static Color GetClassColor(int classID)
    {
        // The hex string is parsed on every call.
        return MathLibrary.HexToColor(GetClassHexColor(classID));
    }

    public string Serialize()
    {
        // Seven semicolon-separated fields in constructor order. Parse reads them back by
        // position, so the two must change together, and survivorID must not contain a semicolon.
        return survivorID + ";" + classID + ";" + rarity + ";" + level + ";" + nameID + ";" + faceID + ";" + hairID;
    }

    public static SurvivorData Parse(string data)
    {
        string[] split = data.Split(';');
        return new SurvivorData(split[0], int.Parse(split[1]), int.Parse(split[2]), int.Parse(split[3]), int.Parse(split[4]), int.Parse(split[5]), int.Parse(split[6]));
    }
}
