using System;
using System.Collections.Generic;

// a camp's 7x7 tile map; cellID = y * 7 + x
public class MapData
{
    public int mapID;
    public int floorID;
    private int[] expansionIDs;     // the cell claimed by each expansion, in order; the first holds the headquarters

    public MapData(int mapID, int floorID, int[] expansionIDs)
    {
        this.mapID = mapID;
        this.floorID = floorID;
        this.expansionIDs = expansionIDs;
    }

    public int[] GetExpansionIDs()
    {
        return expansionIDs;
    }

    // a new tile for an expansion cell or a cell next to one, else null
    public Tile GetTile(int x, int y)
    {
        int cellID = y * 7 + x;
        int index = Array.IndexOf(expansionIDs, cellID);
        if (index < 0 && !IsExpansion(x - 1, y) && !IsExpansion(x + 1, y) && !IsExpansion(x, y - 1) && !IsExpansion(x, y + 1)) return null;

        Tile tile = AssetManager.GetInstance().MakeTileInstance();
        tile.cellID = cellID;
        tile.SetFloorID(floorID);
        tile.SetBuildingID(index < 0 ? 0 : index == 0 ? 4 : 1 + index % 3);
        return tile;
    }

    // claims the expansion's cell and reveals the cells next to it
    public void Expand(int expansionIndex, Dictionary<int, Tile> tiles)
    {
        int cellID = expansionIDs[expansionIndex];
        Tile tile = tiles[cellID];
        tile.SetState(Tile.STATE_CLAIMED);
        tile.SetExpansionID(expansionIndex);
        int x = cellID % 7, y = cellID / 7;
        Reveal(tiles, x - 1, y);
        Reveal(tiles, x + 1, y);
        Reveal(tiles, x, y - 1);
        Reveal(tiles, x, y + 1);
    }

    // walls on a claimed tile's edges that border unclaimed ground: top N (y-1), W (x-1), both NW; bottom S (y+1), E (x+1), both SE
    public void CheckWall(int cellID, Dictionary<int, Tile> tiles)
    {
        if (!tiles.ContainsKey(cellID)) return;
        Tile tile = tiles[cellID];
        if (!tile.IsClaimed())
        {
            tile.SetTopWallSprite(null);
            tile.SetBotWallSprite(null);
            return;
        }
        int x = cellID % 7, y = cellID / 7;
        bool n = !IsClaimed(tiles, x, y - 1), w = !IsClaimed(tiles, x - 1, y);
        bool s = !IsClaimed(tiles, x, y + 1), e = !IsClaimed(tiles, x + 1, y);
        tile.SetTopWallSprite(n && w ? BuildingDB.GetWallSprite(Tile.WALL_ID_NW) : n ? BuildingDB.GetWallSprite(Tile.WALL_ID_N) : w ? BuildingDB.GetWallSprite(Tile.WALL_ID_W) : null);
        tile.SetBotWallSprite(s && e ? BuildingDB.GetWallSprite(Tile.WALL_ID_SE) : s ? BuildingDB.GetWallSprite(Tile.WALL_ID_S) : e ? BuildingDB.GetWallSprite(Tile.WALL_ID_E) : null);
    }

    private bool IsExpansion(int x, int y)
    {
        return x >= 0 && x < 7 && y >= 0 && y < 7 && Array.IndexOf(expansionIDs, y * 7 + x) >= 0;
    }

    private static bool IsClaimed(Dictionary<int, Tile> tiles, int x, int y)
    {
        return x >= 0 && x < 7 && y >= 0 && y < 7 && tiles.ContainsKey(y * 7 + x) && tiles[y * 7 + x].IsClaimed();
    }

    private static void Reveal(Dictionary<int, Tile> tiles, int x, int y)
    {
        if (x < 0 || x >= 7 || y < 0 || y >= 7 || !tiles.ContainsKey(y * 7 + x)) return;
        Tile tile = tiles[y * 7 + x];
        if (!tile.IsVisible()) tile.SetState(Tile.STATE_VISIBLE);
    }
}
