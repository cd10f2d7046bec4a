/*
 * Represents one map cell: it keeps the cell's floor, building, level, expansion, construction
 * timing and visibility state, and applies them to its floor, building and wall images. Building
 * tints come from the state plus two construction fields, the replacement building ID and the end
 * time, which SetState, SetBuildingEndTime and SetBuildingIDReplace each recheck against the
 * current time. Changing state removes the tile's pooled people and respawns them, with behaviour
 * that depends on the state and on whether a building is shown. Serialize writes claimed tiles as
 * semicolon-separated text, and Parse writes such text back onto a tile found by cell ID.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class Tile : MonoBehaviour
{
    public static Color COLOR_CLAIMED = Color.white;
    public static Color COLOR_VISIBLE = MathLibrary.HexToColor("444444FF");
    public static Color COLOR_UNKNOWN = MathLibrary.HexToColor("111111FF");
    /// <summary>
    /// Semi-transparent tints for the building image while a replacement is pending, once timed
    /// work has finished, and while an upgrade is pending.
    /// </summary>
    public static Color COLOR_CONSTRUCTION = MathLibrary.HexToColor("4049FFC8");
    public static Color COLOR_CONSTRUCTION_COMPLETED = MathLibrary.HexToColor("FF00AEC8");
    public static Color COLOR_UPGRADING = MathLibrary.HexToColor("25C254C8");

    /// <summary>
    /// States are ordered so that IsVisible, which tests for at least STATE_VISIBLE, is also true
    /// for claimed tiles.
    /// </summary>
    public const int STATE_UNKNOWN = 0;
    public const int STATE_VISIBLE = 1;
    public const int STATE_CLAIMED = 2;

    public const int WALL_ID_S = 1;
    public const int WALL_ID_SE = 2;
    public const int WALL_ID_E = 3;
    public const int WALL_ID_N = 4;
    public const int WALL_ID_NW = 5;
    public const int WALL_ID_W = 6;

    public int cellID;

    public Image floor;
    public Image building;
    public Image wallTop;
    public Image wallBot;
    public GameObject personLayer;

    private int floorID;
    private int buildingID;
    /// <summary>
    /// Starts at 1, so a tile that is never given a level serializes as level 1.
    /// </summary>
    private int buildingLevel = 1;
    private int expansionID;
    private double buildingEndTime;
    private int buildingIDReplace;

    private int state;
    private bool bClaimed;
    private PersonScript person1, person2, person3;
    private bool bSpawnedPeople;

    public void OnCreate()
    {
        DontDestroyOnLoad(this.gameObject);
    }

    /// <summary>
    /// An ID of 0 means no building and only hides the image; otherwise the sprite, offset and size
    /// come from the building database. The building colour is left unchanged.
    /// </summary>
    public void SetBuildingID(int buildingID)
    {
        this.buildingID = buildingID;
        if (buildingID == 0) {
            building.gameObject.SetActive(false);
        } else {
            BuildingData buildingData = BuildingDB.GetInstance().GetBuildingData(buildingID);
            building.gameObject.SetActive(true);
            building.sprite = BuildingDB.GetBuildingSprite(buildingID);
            building.transform.localPosition = (Vector3)buildingData.spriteOffset;
            building.rectTransform.sizeDelta = buildingData.spriteSize;
        }
    }

    public int GetBuildingID() {
        return this.buildingID;
    }

    public void SetBuildingLevel(int buildingLevel) {
        this.buildingLevel = buildingLevel;
    }

    public int GetBuildingLevel() {
        return this.buildingLevel;
    }

    public double GetBuildingEndTime() {
        return this.buildingEndTime;
    }

    /// <summary>
    /// A nonzero end time that has already been reached (for example 100 when now is 150) tints the
    /// building as completed, a later one tints it as upgrading, and 0 restores the plain claimed
    /// colour.
    /// </summary>
    public void SetBuildingEndTime(double buildingEndTime) {
        this.buildingEndTime = buildingEndTime;
        if (buildingEndTime != 0) {
            if (buildingEndTime <= MathLibrary.GetNowInSeconds()) {
                building.color = Tile.COLOR_CONSTRUCTION_COMPLETED;
            } else {
                building.color = Tile.COLOR_UPGRADING;
            }
        } else {
            building.color = Tile.COLOR_CLAIMED;
        }
    }
    /// <summary>
    /// The tint compares against the stored buildingEndTime, so the end time must be set first;
    /// with an end time of 0, any nonzero replacement gets the completed tint, because 0 is not
    /// later than a positive current time.
    /// </summary>
    public void SetBuildingIDReplace(int buildingIDReplace)
    {
        this.buildingIDReplace = buildingIDReplace;
        if (buildingIDReplace != 0) {
            if (buildingEndTime <= MathLibrary.GetNowInSeconds()) {
                building.color = Tile.COLOR_CONSTRUCTION_COMPLETED;
            } else {
                building.color = Tile.COLOR_CONSTRUCTION;
            }
        } else {
            building.color = Tile.COLOR_CLAIMED;
        }
    }

    public int GetBuildingIDReplace() {
        return this.buildingIDReplace;
    }

    public void SetExpansionID(int expansionID) {
        this.expansionID = expansionID;
    }

    public int GetExpansionID() {
        return this.expansionID;
    }

    public void SetFloorID(int floorID) {
        this.floorID = floorID;
        this.floor.sprite = BuildingDB.GetFloorSprite(floorID);
    }

    /// <summary>
    /// People are removed only on an actual state change; re-applying the same state leaves the
    /// spawn flag set, so SpawnPeople below returns early and the current people stay.
    /// </summary>
    public void SetState(int state) {
        if (this.state != state) {
            RemovePeople();
        }

        this.state = state;
        switch(state) {
            case Tile.STATE_UNKNOWN : {
                floor.color = Tile.COLOR_UNKNOWN;
                building.color = Tile.COLOR_UNKNOWN;
                break;
            }
            case Tile.STATE_VISIBLE : {
                floor.color = Tile.COLOR_VISIBLE;
                building.color = Tile.COLOR_VISIBLE;
                break;
            }
            case Tile.STATE_CLAIMED : {
                floor.color = Tile.COLOR_CLAIMED;
                building.color = Tile.COLOR_CLAIMED;
                break;
            }
        }

        // Construction tints are reapplied after the state colours so that a state change does not
        // erase them. A pending replacement takes precedence over a timed upgrade, and this
        // applies in every state, including unknown and visible.
        SpawnPeople();
        if(buildingIDReplace != 0) {
            if (buildingEndTime <= MathLibrary.GetNowInSeconds()) {
                building.color = Tile.COLOR_CONSTRUCTION_COMPLETED;
            } else {
                building.color = Tile.COLOR_CONSTRUCTION;
            }
        } else if (buildingEndTime != 0) {
            if (buildingEndTime <= MathLibrary.GetNowInSeconds()) {
                building.color = Tile.COLOR_CONSTRUCTION_COMPLETED;
            } else {
                building.color = Tile.COLOR_UPGRADING;
            }
        }
    }

    public bool IsVisible() {
        return state >= Tile.STATE_VISIBLE;
    }

    public bool IsClaimed() {
        return state == Tile.STATE_CLAIMED;
    }

    public void SetTopWallSprite(Sprite sprite) {
        if (sprite == null) {
            wallTop.gameObject.SetActive(false);
            return;
        }
        this.wallTop.sprite = sprite;
        this.wallTop.gameObject.SetActive(true);
    }

    public void SetBotWallSprite(Sprite sprite) {
        if (sprite == null) {
            wallBot.gameObject.SetActive(false);
            return;
        }
        this.wallBot.sprite = sprite;
        this.wallBot.gameObject.SetActive(true);
    }

    /// <summary>
    /// Returns each person through its HideUI and clears the spawn flag, so the next SpawnPeople
    /// call can roll again.
    /// </summary>
    public void RemovePeople() {
        if (person1 != null) {
            person1.HideUI();
            person1 = null;
        }
        if (person2 != null) {
            person2.HideUI();
            person2 = null;
        }
        if (person3 != null) {
            person3.HideUI();
            person3 = null;
        }
        bSpawnedPeople = false;
    }

    /// <summary>
    /// Each of the three slots rolls independently against thresholds of 35, 50 and 70, so a later
    /// slot is never more likely to fill than an earlier one. Tiles that are not claimed get zombie
    /// wanderers; claimed tiles pick a wander or idle pattern by whether the building image is
    /// shown.
    /// </summary>
    public void SpawnPeople() {
        if (bSpawnedPeople) {
            return;
        }
        bSpawnedPeople = true;
        if (person1 == null && MathLibrary.Randomize(0, 100) > 35) {
            person1 = PersonScript.GetInstance();
            person1.gameObject.transform.SetParent(personLayer.transform);
            person1.gameObject.SetActive(true);
            
            if (this.state != Tile.STATE_CLAIMED) {
                person1.SetAiPattern(PersonScript.AI_PATTERN_ZOMBIE_WANDER);
            } else if (building.gameObject.activeSelf) {
                person1.SetAiPattern(PersonScript.AI_PATTERN_WANDER_1);
            } else {
                person1.SetAiPattern(PersonScript.AI_PATTERN_WANDER_2);
            }
        }
        if (person2 == null && MathLibrary.Randomize(0, 100) > 50) {
            person2 = PersonScript.GetInstance();
            person2.gameObject.transform.SetParent(personLayer.transform);
            person2.gameObject.SetActive(true);

            if (this.state != Tile.STATE_CLAIMED) {
                person2.SetAiPattern(PersonScript.AI_PATTERN_ZOMBIE_WANDER);
            } else if (building.gameObject.activeSelf) {
                person2.SetAiPattern(PersonScript.AI_PATTERN_IDLE_1);
            } else {
                person2.SetAiPattern(PersonScript.AI_PATTERN_IDLE_2);
            }
        }
        if (person3 == null && MathLibrary.Randomize(0, 100) > 70) {
            person3 = PersonScript.GetInstance();
            person3.gameObject.transform.SetParent(personLayer.transform);
            person3.gameObject.SetActive(true);

            if (this.state != Tile.STATE_CLAIMED) {
                person3.SetAiPattern(PersonScript.AI_PATTERN_ZOMBIE_WANDER);
            } else if (building.gameObject.activeSelf) {
                person3.SetAiPattern(PersonScript.AI_PATTERN_WANDER_1);
            } else {
                person3.SetAiPattern(PersonScript.AI_PATTERN_WANDER_2);
            }
        }
    }

    /// <summary>
    /// Calls Reset on each person currently assigned, without spawning or removing any.
    /// </summary>
    public void CheckPeople() {
        if (person1 != null) {
            person1.Reset();
        }
        if (person2 != null) {
            person2.Reset();
        }
        if (person3 != null) {
            person3.Reset();
        }
    }

    // for saving purposes - only save claimed tiles
    public string Serialize() {
        // Unclaimed tiles and tiles with floor ID 0 produce null, which Parse ignores.
        if (floorID == 0 || !IsClaimed()) {
            return null;
        }
        string data = cellID + ";"
            + this.floorID + ";"
            + this.buildingID + ";"
            + this.buildingLevel;

        // Only a positive end time adds the two construction fields, giving six fields; for
        // example cell 12, floor 3, building 5, level 2, replacement 7 and end 90.5 become
        // 12;3;5;2;7;90.5. Otherwise there are four fields.
        if (this.buildingEndTime > 0) {
            data += ";" + this.buildingIDReplace + ";" + this.buildingEndTime;
        }

        return data;
    }

    public static void Parse(Dictionary<int, Tile> tiles, string data) {
        if (data == null) {
            return;
        }
        string[] splittedData = data.Split(new char[] {';'});
        int cellID = int.Parse(splittedData[0]);
        // Data for a cell ID missing from the dictionary is skipped; malformed numbers make
        // int.Parse or double.Parse throw.
        if (!tiles.ContainsKey(cellID)) {
            return;
        }
        Tile tile = tiles[cellID];
        tile.SetFloorID(int.Parse(splittedData[1]));
        tile.SetBuildingID(int.Parse(splittedData[2]));
        tile.SetBuildingLevel(int.Parse(splittedData[3]));
        // Field 5, the end time, is applied before field 4, the replacement ID, because
        // SetBuildingIDReplace picks its tint from the stored end time. The tile's state is not
        // set here.
        if (splittedData.Length > 4) {
            tile.SetBuildingEndTime(double.Parse(splittedData[5]));
            tile.SetBuildingIDReplace(int.Parse(splittedData[4]));
        }
    }
}
