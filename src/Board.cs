using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static access to the tiles of the loaded mission. The tiles are collected from the scene on
/// first use (and again once they were destroyed by a scene change); every Environment is then
/// linked to the tiles under its bounds, and cells left without any environment are hidden.
/// </summary>
public static class Board
{
    private static Tile[,,] tiles;
    private static List<Tile> allTiles = new List<Tile>();

    // Cross directions in vantage order: 1 +y, 2 +x, 3 -y, 4 -x.
    private static readonly int[] crossX = { 0, 1, 0, -1 };
    private static readonly int[] crossY = { 1, 0, -1, 0 };

    public static int xSize
    {
        get { CheckBoard(); return tiles.GetLength(0); }
    }

    public static int ySize
    {
        get { CheckBoard(); return tiles.GetLength(1); }
    }

    public static int zSize
    {
        get { CheckBoard(); return tiles.GetLength(2); }
    }

    #region Setup
    private static void CheckBoard()
    {
        if (tiles == null || allTiles.Count == 0 || allTiles[0] == null)
            BuildBoard();
    }

    private static void BuildBoard()
    {
        allTiles = new List<Tile>();
        int maxX = -1, maxY = -1, maxZ = -1;

        foreach (Tile tile in Object.FindObjectsOfType<Tile>())
        {
            // Without set coordinates a tile takes them from its position (x, level * 4, y).
            if (tile.coordinates == null || tile.coordinates.Length != 3)
            {
                Vector3 pos = tile.transform.position;
                tile.coordinates = new int[] { Mathf.RoundToInt(pos.x), Mathf.RoundToInt(pos.z), Mathf.RoundToInt(pos.y / 4f) };
            }
            if (tile.coordinates[0] < 0 || tile.coordinates[1] < 0 || tile.coordinates[2] < 0)
            {
                Debug.LogWarning("tile " + tile.name + " is outside the board");
                continue;
            }
            maxX = Mathf.Max(maxX, tile.coordinates[0]);
            maxY = Mathf.Max(maxY, tile.coordinates[1]);
            maxZ = Mathf.Max(maxZ, tile.coordinates[2]);
            allTiles.Add(tile);
        }

        tiles = new Tile[maxX + 1, maxY + 1, maxZ + 1];
        foreach (Tile tile in allTiles)
        {
            tiles[tile.coordinates[0], tile.coordinates[1], tile.coordinates[2]] = tile;
            tile.environment = null;
            tile.Height = tile.BaseHeight;
        }

        // Floors first, so that whatever stands on a floor becomes the tile's environment.
        Environment[] environments = Object.FindObjectsOfType<Environment>();
        foreach (Environment env in environments)
        {
            if (env.isFloor)
                LinkEnvironment(env);
        }
        foreach (Environment env in environments)
        {
            if (!env.isFloor)
                LinkEnvironment(env);
        }

        // A cell with nothing in it has no floor: it stays hidden until a bridge is built there.
        foreach (Tile tile in allTiles)
        {
            if (tile.environment == null || tile.isHidden)
                tile.HideAndDisable();
        }
    }

    /// <summary>
    /// Links the environment with every tile whose cell lies inside its bounds in x and z, on the
    /// level its bottom stands on.
    /// </summary>
    private static void LinkEnvironment(Environment env)
    {
        Bounds bounds = env.GetBounds();
        // GetBounds shrinks the piece by one unit per axis, so its bottom is half a unit higher
        // than the piece's; a floor slab just below a level's height still counts for that level.
        int level = Mathf.FloorToInt((bounds.min.y + 1f) / 4f);

        List<Tile> envTiles = new List<Tile>();
        for (int x = Mathf.CeilToInt(bounds.min.x - 0.01f); x <= Mathf.FloorToInt(bounds.max.x + 0.01f); x++)
        {
            for (int y = Mathf.CeilToInt(bounds.min.z - 0.01f); y <= Mathf.FloorToInt(bounds.max.z + 0.01f); y++)
            {
                Tile tile = GetTileAtCoordinate(x, y, level);
                if (tile == null) continue;

                tile.LinkEnvironment(env);
                envTiles.Add(tile);
            }
        }

        env.tiles = envTiles.ToArray();
        if (env is Door && envTiles.Count > 0)
            ((Door)env).SetDoorTile(envTiles[0]);
    }
    #endregion

    #region Tiles
    /// <summary>
    /// Null outside the board.
    /// </summary>
    public static Tile GetTileAtCoordinate(int x, int y, int z)
    {
        CheckBoard();
        if (x < 0 || y < 0 || z < 0 || x >= tiles.GetLength(0) || y >= tiles.GetLength(1) || z >= tiles.GetLength(2))
            return null;
        return tiles[x, y, z];
    }

    public static Tile GetTileAtCoordinate(int[] coords)
    {
        if (coords == null || coords.Length < 3)
            return null;
        return GetTileAtCoordinate(coords[0], coords[1], coords[2]);
    }

    /// <summary>
    /// A random walkable tile, or null when there is none.
    /// </summary>
    public static Tile GetRandomEmptyTile()
    {
        CheckBoard();
        List<Tile> emptyTiles = FilterBlockedTiles(allTiles);
        if (emptyTiles.Count == 0)
            return null;
        return emptyTiles[Random.Range(0, emptyTiles.Count)];
    }

    /// <summary>
    /// The four tiles beside the given one on its level, in the order +y, +x, -y, -x.
    /// </summary>
    public static List<Tile> GetNeighbourTilesCross2D(int[] coords)
    {
        List<Tile> neighbours = new List<Tile>();
        for (int i = 0; i < 4; i++)
        {
            Tile tile = GetTileAtCoordinate(coords[0] + crossX[i], coords[1] + crossY[i], coords[2]);
            if (tile != null)
                neighbours.Add(tile);
        }
        return neighbours;
    }

    /// <summary>
    /// The eight tiles around the given one on its level.
    /// </summary>
    public static List<Tile> GetNeighbourTilesSquare2D(int[] coords)
    {
        return GetTilesInSquareRange2D(coords, 1);
    }

    /// <summary>
    /// Every tile on the level whose square distance is 1 to range; the centre is not included.
    /// </summary>
    public static List<Tile> GetAllTilesInSquareRange2D(int[] coords, int range)
    {
        List<Tile> rangeTiles = new List<Tile>();
        for (int i = 1; i <= range; i++)
        {
            rangeTiles.AddRange(GetTilesInSquareRange2D(coords, i));
        }
        return rangeTiles;
    }

    /// <summary>
    /// The ring of tiles on the level at exactly this square distance (range 0 is the centre).
    /// </summary>
    public static List<Tile> GetTilesInSquareRange2D(int[] coords, int range)
    {
        List<Tile> ring = new List<Tile>();
        for (int x = coords[0] - range; x <= coords[0] + range; x++)
        {
            for (int y = coords[1] - range; y <= coords[1] + range; y++)
            {
                if (Mathf.Max(Mathf.Abs(x - coords[0]), Mathf.Abs(y - coords[1])) != range) continue;

                Tile tile = GetTileAtCoordinate(x, y, coords[2]);
                if (tile != null)
                    ring.Add(tile);
            }
        }
        return ring;
    }

    /// <summary>
    /// Every tile on the level at a cross (x + y) distance of range or less, the centre included.
    /// </summary>
    public static List<Tile> GetTilesInCrossRange2D(int[] coords, int range)
    {
        return GetTilesInCrossRange(coords, range, coords[2], coords[2]);
    }

    /// <summary>
    /// Like GetTilesInCrossRange2D, on every level of the board.
    /// </summary>
    public static List<Tile> GetTilesInCrossRange3D(int[] coords, int range)
    {
        return GetTilesInCrossRange(coords, range, 0, zSize - 1);
    }

    private static List<Tile> GetTilesInCrossRange(int[] coords, int range, int minLevel, int maxLevel)
    {
        List<Tile> rangeTiles = new List<Tile>();
        for (int z = minLevel; z <= maxLevel; z++)
        {
            for (int x = coords[0] - range; x <= coords[0] + range; x++)
            {
                int rest = range - Mathf.Abs(x - coords[0]);
                for (int y = coords[1] - rest; y <= coords[1] + rest; y++)
                {
                    Tile tile = GetTileAtCoordinate(x, y, z);
                    if (tile != null)
                        rangeTiles.Add(tile);
                }
            }
        }
        return rangeTiles;
    }

    /// <summary>
    /// Keeps the walkable tiles.
    /// </summary>
    public static List<Tile> FilterBlockedTiles(List<Tile> tilesToFilter)
    {
        List<Tile> walkableTiles = new List<Tile>();
        foreach (Tile tile in tilesToFilter)
        {
            if (tile != null && tile.isWalkable())
                walkableTiles.Add(tile);
        }
        return walkableTiles;
    }
    #endregion

    #region Cover
    /// <summary>
    /// The cross neighbours higher than the tile: 1 higher is low cover, 2 or more high cover.
    /// </summary>
    public static List<Tile> GetAllCoversInNeighbours(int[] coords)
    {
        List<Tile> covers = new List<Tile>();
        Tile tile = GetTileAtCoordinate(coords);
        if (tile == null)
            return covers;

        foreach (Tile neighbour in GetNeighbourTilesCross2D(coords))
        {
            if (neighbour.Height > tile.Height)
                covers.Add(neighbour);
        }
        return covers;
    }

    /// <summary>
    /// The tiles a unit in high cover steps out to for a shot: a walkable cross neighbour beside
    /// the cover, from where the cover no longer blocks (the tile past it in the cover's direction
    /// is not high). relativePos is the step: 1 +y, 2 +x, 3 -y, 4 -x.
    /// </summary>
    public static List<Vantage> GetVantages(int[] coords)
    {
        List<Vantage> vantages = new List<Vantage>();
        Tile tile = GetTileAtCoordinate(coords);
        if (tile == null)
            return vantages;

        for (int step = 0; step < 4; step++)
        {
            Tile stepTile = GetTileAtCoordinate(coords[0] + crossX[step], coords[1] + crossY[step], coords[2]);
            if (stepTile == null || !stepTile.isWalkable())
                continue;

            // The two sides across the step direction.
            foreach (int side in new int[] { (step + 1) % 4, (step + 3) % 4 })
            {
                Tile cover = GetTileAtCoordinate(coords[0] + crossX[side], coords[1] + crossY[side], coords[2]);
                if (cover == null || cover.Height - tile.Height < 2)
                    continue;

                Tile pastCover = GetTileAtCoordinate(stepTile.coordinates[0] + crossX[side], stepTile.coordinates[1] + crossY[side], coords[2]);
                if (pastCover == null || pastCover.Height - stepTile.Height < 2)
                {
                    vantages.Add(new Vantage(stepTile, step + 1));
                    break;
                }
            }
        }
        return vantages;
    }
    #endregion

    #region Levels
    /// <summary>
    /// A lift tile stands on its level and reaches up to the tile right above it (a block as high
    /// as one level), and that tile is walkable: a unit goes through it up to the level above.
    /// </summary>
    public static bool IsTileValidLift(int[] coords)
    {
        Tile tile = GetTileAtCoordinate(coords);
        if (tile == null || tile.isHidden)
            return false;

        Tile above = GetTileAtCoordinate(coords[0], coords[1], coords[2] + 1);
        if (above == null || !above.isWalkable())
            return false;

        return tile.Height == above.BaseHeight;
    }

    /// <summary>
    /// True when the tile stands beside a drop (see GetValidDropTile).
    /// </summary>
    public static bool IsTileValidDrop(int[] coords)
    {
        Tile tile = GetTileAtCoordinate(coords);
        if (tile == null || tile.isHidden)
            return false;

        return GetValidDropTile(coords) != null;
    }

    /// <summary>
    /// The drop beside the tile: a cross neighbour on its level with no floor (hidden) over a
    /// walkable tile one level down, where a unit lands. Null when there is none.
    /// </summary>
    public static Tile GetValidDropTile(int[] coords)
    {
        if (coords[2] <= 0)
            return null;

        foreach (Tile neighbour in GetNeighbourTilesCross2D(coords))
        {
            if (!neighbour.isHidden)
                continue;

            Tile below = GetTileAtCoordinate(neighbour.coordinates[0], neighbour.coordinates[1], neighbour.coordinates[2] - 1);
            if (below != null && below.isWalkable())
                return neighbour;
        }
        return null;
    }
    #endregion
}
