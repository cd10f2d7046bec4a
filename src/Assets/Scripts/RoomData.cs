/*
 * Holds one camp's tile grid, its expansion and population levels, a counter for survivor IDs and
 * cached production totals. Recalculate resets the bonus multipliers and adds in every claimed
 * tile's building through ApplyBuildingPowers. It then sums per-survivor figures fetched from
 * MainThread, and the Get* accessors return what the last Recalculate cached. The GetModified*
 * methods scale a survivor's base stats by those multipliers, so they reflect buildings only after
 * Recalculate has run. InitTiles must run before CheckExpansions, which needs the map it loads;
 * AddTiles places tiles on a stage, Cleanup parks them, Flush destroys them, and Serialize/Parse
 * round-trip the whole camp as text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class RoomData {

    public const double BASE_STORAGE = 20000;
    public const int ROOM_COST_MULTIPLIER = 2;
    public const int ROOM_COST_MULTIPLIER_AT_3_CAMPS = 10;
    public const int ROOM_COST_MULTIPLIER_AT_5_CAMPS = 20;
    /// <summary>
    /// Bases raised to the power roomID in GetUpgradePopulationCost: the AT_3 value applies for
    /// roomID 3–4 and the AT_5 value for 5 and above.
    /// </summary>
    public const int POPULATION_COST_MULTIPLIER = 10;
    public const int POPULATION_COST_MULTIPLIER_AT_3_CAMPS = 20;
    public const int POPULATION_COST_MULTIPLIER_AT_5_CAMPS = 35;
    /// <summary>
    /// Same three-tier bases for GetUpgradeExpansionCost.
    /// </summary>
    public const int EXPANSION_COST_MULTIPLIER = 2;
    public const int EXPANSION_COST_MULTIPLIER_AT_3_CAMPS = 10;
    public const int EXPANSION_COST_MULTIPLIER_AT_5_CAMPS = 20;

    public int roomID;
    public int mapID;
    /// <summary>
    /// CheckExpansions applies map expansions 0 through expansionLevel-1, so level 1 applies only
    /// expansion 0.
    /// </summary>
    public int expansionLevel = 1;
    /// <summary>
    /// Base of maxPopulation before building bonuses are added.
    /// </summary>
    public int populationLevel = 1;

    /// <summary>
    /// Suffix of the next survivor ID; it is saved and restored by Serialize/Parse so IDs keep
    /// counting across loads.
    /// </summary>
    private int autoInc;
    private double totalFoodPerTap;
    private double totalFoodPerMinute;
    private double totalMaterialPerMinute;
    private double totalAP;
    private double totalSP;
    private int population;
    private double maxPopulation;
    private double bonusPopulation;
    private double maxSurvivorLevel;
    /// <summary>
    /// These percent fields are multipliers reset to 1 (no bonus) by Recalculate; buildings add
    /// fractions such as 0.2 to them.
    /// </summary>
    private double allSurvivorFoodBonusPercent;
    private double harvesterFoodBonusPercent;
    private double allSurvivorMaterialBonusPercent;
    private double builderMaterialBonusPercent;
    private double guardianAPBonusPercent;
    private double apBonusPercent;
    private double scavengerSPBonusPercent;
    private double spBonusPercent;
    private double maxSurvivorLevelBonus;
    private double totalStorage;
    /// <summary>
    /// Keyed by cellID on a 7×7 grid (0–48), where x = cellID % 7 and y = cellID / 7.
    /// </summary>
    private Dictionary<int, Tile> tiles = new Dictionary<int, Tile>();
    private MapData mapData;
    /// <summary>
    /// Set by InitTiles and cleared only by Flush, so the map's tiles are loaded once per
    /// lifecycle.
    /// </summary>
    private bool bInitTiles;
    private string buildingIDList = string.Empty;
    /// <summary>
    /// Number of expansion IDs the map defines; it stays 0 until InitTiles has run.
    /// </summary>
    private int maxExpansions;
    private bool bHasUnfinishedBuilding;

    public RoomData(int roomID, int mapID, int expansionLevel)
    {
        this.roomID = roomID;
        this.mapID = mapID;
        this.expansionLevel = expansionLevel;
    }

    public string GetRoomName ()
    {
        switch (roomID)
        {
            // The number prefix on the first camp appears only once the player owns more than one
            // camp.
            case 0: return MainThread.GetInstance().GetTotalRooms() > 1 ? "#0. Base Camp" : "Base Camp";
            case 1: return "#1. Pioneer Camp";
            case 2: return "#2. Tertiary Camp";
            case 3: return "#3. Monument Camp";
            case 4: return "#4. Outlander Camp";
            case 5: return "#5. Sanctuary Camp";
            case 6: return "#6. Hope Camp";
            case 7: return "#7. Horizon Camp";
            case 8: return "#8. Paradise Camp";
            case 9: return "#9. Frontier Camp";
            case 10: return "#10. Last Bastion Camp";
            default: return "Camp #" + roomID;
        }
    }

    /// <summary>
    /// Builds "roomID:counter", e.g. room 2 with autoInc 5 gives "2:5"; it does not advance the
    /// counter, so callers pair it with IncrementSurvivorID to avoid reusing an ID.
    /// </summary>
    public string GetNextSurvivorID()
    {
        return roomID + ":" + autoInc;
    }

    public void IncrementSurvivorID()
    {
        autoInc ++;
    }

    public double GetTotalFoodPerTap() {
        return totalFoodPerTap;
    }

    public double GetTotalFoodPerMinute() {
        return totalFoodPerMinute;
    }

    public double GetTotalMaterialPerMinute() {
        return totalMaterialPerMinute;
    }

    public double GetTotalAttackPower() {
        return totalAP;
    }
    
    public double GetTotalSpyPower() {
        return totalSP;
    }

    public double GetMaxPopulation() {
        return maxPopulation;
    }

    public double GetMaxSurvivorLevel() {
        return maxSurvivorLevel;
    }

    public double GetMaxExpansions() {
        return maxExpansions;
    }

    public double GetTotalStorage() {
        return totalStorage;
    }

    public void Recalculate()
    {
        // These defaults survive only when MainThread has no survivor list; an empty list still
        // overwrites every total with 0.
        totalFoodPerTap = 1;
        totalFoodPerMinute = 0;
        totalMaterialPerMinute = 0;
        totalAP = 100;
        totalSP = 0;
        totalStorage = 0;
        bonusPopulation = 0;
        maxSurvivorLevelBonus = TechData.GetAdditiveBonus(12);
        allSurvivorFoodBonusPercent = 1;
        harvesterFoodBonusPercent = 1;
        allSurvivorMaterialBonusPercent = 1;
        builderMaterialBonusPercent = 1;
        guardianAPBonusPercent = 1;
        apBonusPercent = 1;
        scavengerSPBonusPercent = 1;
        spBonusPercent = 1;

        // Cleared because ApplyBuildingPowers appends to it for each claimed tile.
        buildingIDList = string.Empty;
        bHasUnfinishedBuilding = false;
        foreach (KeyValuePair<int, Tile> element in tiles)
        {
            Tile tile = element.Value;
            // Unclaimed tiles contribute no buildings or bonuses.
            if(!tile.IsClaimed()) continue;

            ApplyBuildingPowers(tile);
        }
        // Computed after the tile loop so bonusPopulation already includes every building's +2 or
        // +3.
        maxPopulation = (populationLevel) + bonusPopulation;
        maxSurvivorLevel = maxSurvivorLevelBonus;

        MainThread threadInstance = MainThread.GetInstance();
        List<string> survivorIDs = threadInstance.GetRoomSurvivors(roomID);
        // With no survivor list the early return keeps the defaults above, including 100 attack
        // power.
        if(survivorIDs == null) return;
        double TotalFoodPerTap = 0;
        double TotalFoodPerMinute = 0;
        double TotalMaterialPerMinute = 0;
        double TotalAttackPower = 0;
        double TotalSpyPower = 0;
        for (int i =0; i<survivorIDs.Count; i++)
        {
            string survivor = survivorIDs[i];
            SurvivorData data = threadInstance.GetSurvivorData(survivor);
            // Leaders add only tap food; every other class adds per-minute food and materials; all
            // survivors add attack and spy power.
            if(data.classID == Utilities.CLASS_LEADER)
            {
                TotalFoodPerTap += threadInstance.GetLeaderFoodPerTap(survivor);
            }
            else
            {
                TotalFoodPerMinute += threadInstance.GetSurvivorFoodPerMinute(survivor);
                TotalMaterialPerMinute += threadInstance.GetSurvivorMaterialPerMinute(survivor);
            }
            TotalAttackPower += threadInstance.GetSurvivorAttackPower(survivor);
            TotalSpyPower += threadInstance.GetSurvivorSpyPower(survivor);
        }
        // Each sum is rounded up, e.g. 12.1 food per minute becomes 13.
        totalFoodPerTap = Math.Ceiling(TotalFoodPerTap);
        totalFoodPerMinute = Math.Ceiling(TotalFoodPerMinute);
        totalMaterialPerMinute = Math.Ceiling(TotalMaterialPerMinute);
        totalAP = Math.Ceiling(TotalAttackPower);
        totalSP = Math.Ceiling(TotalSpyPower);
    }

    /// <summary>
    /// The guardian class bonus and the global bonus combine additively: with 1.2 and 1.1 the
    /// factor is 1.2 + 0.1 = 1.3, not 1.32.
    /// </summary>
    public double GetModifiedAttackPower(SurvivorData data, int survivorLevel) {
        if(data.classID == Utilities.CLASS_GUARDIAN)
        {
            return data.GetAttackPower(survivorLevel, roomID) * (guardianAPBonusPercent + (apBonusPercent - 1));
        }
        return data.GetAttackPower(survivorLevel, roomID) * apBonusPercent;
    }

    /// <summary>
    /// Scavengers get the same additive combination of class and global spy multipliers.
    /// </summary>
    public double GetModifiedSpyPower(SurvivorData data, int survivorLevel) {
        if(data.classID == Utilities.CLASS_SCAVENGER)
        {
            return data.GetSpyPower(survivorLevel, roomID) * (scavengerSPBonusPercent + (spBonusPercent - 1));
        }
        return data.GetSpyPower(survivorLevel, roomID) * spBonusPercent;
    }

    /// <summary>
    /// Tap food uses only the all-survivor food multiplier; no class gets an extra bonus here.
    /// </summary>
    public double GetModifiedFoodPerTap(SurvivorData data, int survivorLevel) {
        return data.GetFoodPerTap(survivorLevel, roomID) * allSurvivorFoodBonusPercent;
    }

    /// <summary>
    /// Harvesters add their class food multiplier on top of the all-survivor one, e.g. 1.5 and 1.2
    /// give 1.7.
    /// </summary>
    public double GetModifiedFoodPerMinute(SurvivorData data, int survivorLevel) {
        if(data.classID == Utilities.CLASS_HARVESTER)
        {
            return data.GetFoodPerMinute(survivorLevel, roomID) * (harvesterFoodBonusPercent + (allSurvivorFoodBonusPercent - 1));
        }
        return data.GetFoodPerMinute(survivorLevel, roomID) * allSurvivorFoodBonusPercent;
    }

    /// <summary>
    /// Builders combine multipliers the same additive way for materials.
    /// </summary>
    public double GetModifiedMaterialsPerMinute(SurvivorData data, int survivorLevel) {
        if(data.classID == Utilities.CLASS_BUILDER)
        {
            return data.GetMaterialsPerMinute(survivorLevel, roomID) * (builderMaterialBonusPercent + (allSurvivorMaterialBonusPercent - 1));
        }
        return data.GetMaterialsPerMinute(survivorLevel, roomID) * allSurvivorMaterialBonusPercent;
    }

    public bool HasUnfinishedBuilding() {
        return bHasUnfinishedBuilding;
    }

    /// <summary>
    /// Adds one claimed tile's building to the running totals that Recalculate reset. Building ID 0
    /// counts as empty, and IDs 1–3 raise the unfinished flag but still apply bonuses. Each
    /// building contributes one level-up bonus chosen by its type and one population power. Storage
    /// accumulates as an absolute amount, not as a multiplier.
    /// </summary>
    private void ApplyBuildingPowers(Tile tile) {
        int buildingID = tile.GetBuildingID();
        int buildingLevel = tile.GetBuildingLevel();
        if(buildingID == 0) return;
        if(buildingID >= 1 && buildingID <= 3) bHasUnfinishedBuilding = true;
        // Builds a colon-joined list, e.g. buildings 4 then 7 give "4:7".
        buildingIDList += (buildingIDList == string.Empty ? string.Empty : ":") + buildingID;
        BuildingData building = BuildingDB.GetInstance().GetBuildingData(buildingID);
        switch (building.levelUpBonusType)
        {
            case BuildingData.LEVEL_UP_BONUS_TYPE_NONE: break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_MAX_SURVIVOR_LEVEL: maxSurvivorLevelBonus += building.GetBonusProduce(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_FOOD_PER_MINUTE: allSurvivorFoodBonusPercent += building.GetBonusProduceFood(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_HARVESTER_FOOD_PER_MINUTE: harvesterFoodBonusPercent += building.GetBonusProduceFood(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_ALL_SURVIVOR_MATERIAL_PER_MINUTE: allSurvivorMaterialBonusPercent += building.GetBonusProduceMaterials(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_BUILDER_MATERIAL_PER_MINUTE: builderMaterialBonusPercent += building.GetBonusProduceMaterials(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_GUARDIAN_AP: guardianAPBonusPercent += building.GetBonusProduceAttackPower(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_AP: apBonusPercent += building.GetBonusProduceAttackPower(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_SCAVENGER_SP: scavengerSPBonusPercent +=building.GetBonusProduceSpyPower(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_SP: spBonusPercent +=building.GetBonusProduceSpyPower(buildingLevel); break;
            case BuildingData.LEVEL_UP_BONUS_TYPE_STORAGE: totalStorage +=building.GetBonusProduceStorage(buildingLevel); break;
        }
        switch (building.buildingPower)
        {
            case BuildingData.POWER_NONE: break;
            case BuildingData.POWER_PLUS_2_POPULATION: bonusPopulation += 2; break;
            case BuildingData.POWER_PLUS_3_POPULATION: bonusPopulation += 3; break;
        }
    }

    public Dictionary<int, Tile> GetTiles()
    {
        return tiles;
    }

    /// <summary>
    /// Cost is the base curve scaled by multi^roomID and then by the tech bonus. Room 0, level 1:
    /// max(1500, 1500) = 1500. Level 3: max(1500×1.83² ≈ 5023.35, 1500 + 2×300 = 2100), rounded up
    /// to 5024. Room 1 multiplies this by 10.
    /// </summary>
    public double GetUpgradePopulationCost() {
        double multi = POPULATION_COST_MULTIPLIER;
        if (roomID >= 5)
            multi = POPULATION_COST_MULTIPLIER_AT_5_CAMPS;
        else if (roomID >= 3)
            multi = POPULATION_COST_MULTIPLIER_AT_3_CAMPS;
        double value = GetCostValue(1500, 1.83, 300, populationLevel) * Math.Pow(multi, roomID);
        value *= 1 + TechData.GetAdditiveBonus(7);
        return value;
    }

    /// <summary>
    /// Here the flat growth dominates early levels: level 2 gives max(1830, 6000) = 6000. Level 1
    /// in room 0 yields 1000, which the final Max lifts to the 2500 floor.
    /// </summary>
    public double GetUpgradeExpansionCost() {
        double multi = EXPANSION_COST_MULTIPLIER;
        if (roomID >= 5)
            multi = EXPANSION_COST_MULTIPLIER_AT_5_CAMPS;
        else if (roomID >= 3)
            multi = EXPANSION_COST_MULTIPLIER_AT_3_CAMPS;
        double value = GetCostValue(1000, 1.83, 5000, expansionLevel) * Math.Pow(multi, roomID);
        value *= 1 + TechData.GetAdditiveBonus(9);
        return Math.Max(2500, value);
    }

    /// <summary>
    /// Takes the larger of exponential and linear growth, rounded up; any level at or below 1
    /// yields baseValue.
    /// </summary>
    private static double GetCostValue(double baseValue, double growthPow, double growthFlat, double level) {
        double value = Math.Ceiling(Math.Max(baseValue * Math.Pow(growthPow, Math.Max(0, level - 1)), baseValue + Math.Max(0, level - 1) * growthFlat));
        return Math.Max(0, value);
    }

    /// <summary>
    /// On a repeat call it only re-runs CheckPeople on the existing tiles; the map is not reloaded
    /// until Flush resets the flag. The first call walks the 7×7 grid, skips empty cells and keys
    /// tiles by cellID, so a duplicate cellID would make Dictionary.Add throw.
    /// </summary>
    public void InitTiles()
    {
        if(bInitTiles)
        {
            foreach (KeyValuePair<int, Tile> element in tiles)
            {
                Tile tile = element.Value;
                tile.CheckPeople();
            }
            return;
        }
        bInitTiles = true;
        mapData = MapDB.GetInstance().GetMapData(mapID);
        maxExpansions = mapData.GetExpansionIDs().Length;
        for (int y = 0; y < 7; y++) // vertical
        {
            for (int x = 0; x < 7; x++) // horizontal
            {
                Tile tile = mapData.GetTile(x, y);
                if(tile == null) continue;
                tile.OnCreate();
                tile.SetState(Tile.STATE_UNKNOWN);
                tiles.Add(tile.cellID, tile);
            }
        }
    }

    /// <summary>
    /// Maps grid cells to stage coordinates: cellID 0 → (-25, 200), cellID 8 (x=1, y=1) →
    /// (72−64−25, −36−64+200) = (−17, 100).
    /// </summary>
    public void AddTiles(GameObject mainStage) {
        foreach (KeyValuePair<int, Tile> element in tiles)
        {
            Tile tile = element.Value;
            int x = tile.cellID % 7;
            int y = tile.cellID / 7;
            tile.gameObject.transform.SetParent(mainStage.transform);
            tile.gameObject.transform.localScale = Vector3.one;
            tile.gameObject.transform.localPosition = new Vector2(GetPosX(x, y), GetPosY(x, y));
        }
    }

    public void CheckExpansions() {
        // loop every level to get all the expansions
        for (int i = 0; i < expansionLevel; i++) {
            mapData.Expand(i, tiles);
        }
        // loop backwards after getting all of the expansion so it doesn't puts towers randomly.
        for (int i = 48; i >= 0; i--) {
            mapData.CheckWall(i, tiles);
        }
    }

    /// <summary>
    /// Reparents tiles to the asset manager without destroying them, so the dictionary stays valid
    /// for a later AddTiles.
    /// </summary>
    public void Cleanup()
    {
        AssetManager assets = AssetManager.GetInstance();
        foreach (KeyValuePair<int, Tile> element in tiles)
        {
            Tile tile = element.Value;
            tile.gameObject.transform.SetParent(assets.gameObject.transform);
        }
    }

    /// <summary>
    /// Destroys every tile and clears the flag, so the next InitTiles reloads fresh tiles from the
    /// map.
    /// </summary>
    public void Flush()
    {
        bInitTiles = false;
        foreach (KeyValuePair<int, Tile> element in tiles)
        {
            Tile tile = element.Value;
            tile.gameObject.transform.SetParent(null);
            UnityEngine.Object.Destroy(tile.gameObject);
        }
        tiles.Clear();
    }

    private int GetPosX(int x, int y) {
        return 72 * x - 64 * y - 25;
    }

    private int GetPosY(int x, int y) {
        return -36 * x - 64 * y + 200;
    }

    public string GetBuildingIDList() {
        return buildingIDList;
    }

    /// <summary>
    /// Base price 60,000,000 times a tiered power: nextRoomID 1 → 60,000,000; 3 → 60,000,000×10² =
    /// 6×10⁹; 5 → 60,000,000×20⁴ = 9.6×10¹².
    /// </summary>
    public static double GetRoomCost(int nextRoomID)
    {
        if (nextRoomID >= 5)
            return 60000000 * Math.Pow(20, nextRoomID - 1);
        else if (nextRoomID >= 3)
            return 60000000 * Math.Pow(10, nextRoomID - 1);
        else
            return 60000000 * Math.Pow(2, nextRoomID - 1);
    }

    /// <summary>
    /// Format is "roomID:mapID:expansionLevel:populationLevel:autoInc:" followed by the claimed
    /// tiles joined with '#'. With no claimed tiles the null tile text concatenates as empty, so
    /// the string ends in ':'.
    /// </summary>
    public string Serialize()
    {
        string data = roomID + ":" + mapID + ":" + expansionLevel + ":" + populationLevel + ":" + autoInc;
        string tileData = null;
        foreach (KeyValuePair<int, Tile> element in tiles)
        {
            Tile tile = element.Value;
            if(!tile.IsClaimed()) continue;
            if(tileData == null) tileData = string.Empty;
            else tileData += "#";
            tileData += tile.Serialize();
        }

        return data + ":" + tileData;
    }

    /// <summary>
    /// Parse reads the tile section only from split[5], so serialized tiles must contain no ':'.
    /// InitTiles runs first so Tile.Parse has the map's tiles to update. CheckExpansions runs last
    /// so expansions and walls see the parsed state. An empty tile section still passes one empty
    /// string to Tile.Parse.
    /// </summary>
    public static RoomData Parse (string data)
    {
        if(data == null) return null;
        string[] split = data.Split(':');
        RoomData roomData = new RoomData(int.Parse(split[0]), int.Parse(split[1]), int.Parse(split[2]));
        roomData.populationLevel = int.Parse(split[3]);
        roomData.autoInc = int.Parse(split[4]);

        string[] tileDataArray = split[5].Split('#');
        roomData.InitTiles();
        for (int i=0; i<tileDataArray.Length; i++)
        {
            Tile.Parse(roomData.tiles, tileDataArray[i]);
        }
        roomData.CheckExpansions();
        return roomData;
    }
}
