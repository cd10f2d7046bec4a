/*
 * A lazily made single instance holds the three camp maps by id, and GetRandomMapID draws a map id
 * with MathLibrary.Randomize(1, 3).
 */
using System.Collections.Generic;

public class MapDB
{
    private static MapDB INSTANCE;

    private Dictionary<int, MapData> DATABASE = new Dictionary<int, MapData>();

    private MapDB()
    {
        // id, floor, expansion cells (each next to an earlier one)
        DATABASE.Add(1, new MapData(1, 1, new int[] { 24, 25, 31, 23, 17, 32, 18, 30, 16, 26, 38, 22 }));
        DATABASE.Add(2, new MapData(2, 2, new int[] { 30, 31, 23, 37, 24, 29, 38, 22, 32, 36, 16, 25 }));
        DATABASE.Add(3, new MapData(3, 3, new int[] { 18, 25, 17, 19, 24, 11, 26, 10, 32, 23, 12, 31 }));
    }

    public static MapDB GetInstance()
    {
        if (INSTANCE == null)
        {
            INSTANCE = new MapDB();
        }
        return INSTANCE;
    }

    public MapData GetMapData(int mapID)
    {
        // The Dictionary indexer throws KeyNotFoundException for any id the constructor did not
        // add.
        return DATABASE[mapID];
    }

    public static int GetRandomMapID()
    {
        return MathLibrary.Randomize(1, 3);
    }
}
