using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Routes walk one board level at a time; a height difference of 4 counts as one level, and any
/// other difference is searched on the flat with no lift or drop.
/// </summary>
public class Pathfinding : MonoBehaviour
{
    /// <summary>
    /// Returns null when the target is not walkable, when no lift or drop is in range, or when
    /// either leg of a two-level route fails.
    /// </summary>
    public static List<Tile> GetPath(int[] startCoord, int[] targetCoord, int moveRange)
    {
        Tile startTile = Board.GetTileAtCoordinate(startCoord);
        Tile targetTile = Board.GetTileAtCoordinate(targetCoord);

        //check if he selected a valid tile to walk on
        if (!targetTile.isWalkable()) return null;

        // start tile is lower than target tile
        if (startTile.Height == targetTile.Height - 4)
        {
            //get a valid lift in range
            Tile targetLift = Pathfinding.GetLiftInRange(startTile, moveRange);

            //check if any tile was found
            if (targetLift == null) return null;


            List<Tile> upWay = Pathfinding.GetAStarPath(startTile, targetLift, moveRange);


            //no way up found; an empty way means the unit already stands on the lift
            if (upWay == null) { return null; }
            // The tile one step up in the third coordinate is where the unit comes out of the
            // lift. It is added to the first leg by hand, and the second leg starts from it, so it
            // appears only once in the joined route.
            Tile targetAfterLift = Board.GetTileAtCoordinate(targetLift.coordinates[0], targetLift.coordinates[1], targetLift.coordinates[2] + 1);

            upWay.Add(targetAfterLift);

            // Each leg gets the full moveRange, so a two-level route can be longer than moveRange.
            List<Tile> way = GetAStarPath(targetAfterLift, targetTile, moveRange);
            return Pathfinding.StickPathTogether(upWay, way);
        }
        // start tile is higher than target tile
        else if (startTile.Height == targetTile.Height + 4)
        {
            Tile targetDropTile = Pathfinding.GetDropInRange(startTile, moveRange);
            if (targetDropTile == null)
            {
                Debug.LogWarning("no valid drop was found");
                return null;
            }

            List<Tile> downWay = Pathfinding.GetAStarPath(startTile, targetDropTile, moveRange);

            if (downWay == null || downWay.Count < 0) { return null; }
            // This mirrors the lift case: the unit comes out one step down, and the second leg
            // starts from that tile.
            Tile targetDropOut = Board.GetTileAtCoordinate(targetDropTile.coordinates[0], targetDropTile.coordinates[1], targetDropTile.coordinates[2] - 1);
            downWay.Add(targetDropOut);

            List<Tile> way = GetAStarPath(targetDropOut, targetTile, moveRange);

            return Pathfinding.StickPathTogether(downWay, way);
        }
        else
        {
            return GetAStarPath(startTile, targetTile, moveRange);
        }
    }

    private static Tile GetLiftInRange(Tile startTile, int range)
    {

        // A lift tile is used as it is. For TYRONE any valid lift position counts, even without a
        // lift on it.
        if ((startTile.isLift && Board.IsTileValidLift(startTile.coordinates)) || (startTile.unit?.type == UNIT_TYPE.TYRONE && Board.IsTileValidLift(startTile.coordinates)))
        {
            //Mather can use any lift and Tyrone can build new ones
            return startTile;
        }

        //create list with all the possible lift coordinates
        List<Tile> possibleLiftTiles = new List<Tile>();

        // Rings 1 to range are all gathered before the nearest is picked, so the nearest is not
        // found by ring order alone.
        for (int i = 1; i <= range; i++)
        {
            List<Tile> tiles = Board.GetTilesInSquareRange2D(startTile.coordinates, i);

            foreach (Tile tile in tiles)
            {
                //check if its not valid and not a lift
                if (!Board.IsTileValidLift(tile.coordinates) || !tile.isLift)
                {
                    //saftely tile not valid
                    if (!Board.IsTileValidLift(tile.coordinates))
                    {
                        continue;
                    }
                    else
                    {
                        //is valid but is not a lift found
                        if (startTile.unit?.type == UNIT_TYPE.TYRONE)
                        {
                            //if its Tyrone then its fine
                        }
                        else
                        {
                            //else if its a Mather Chase then its invalid
                            continue;
                        }
                    }
                }

                possibleLiftTiles.Add(tile);
            }
        }

        return GetNearestTile(startTile, possibleLiftTiles);
    }

    private static Tile GetDropInRange(Tile startTile, int range)
    {

        //create list with all the possible drop coordinates
        if (Board.IsTileValidDrop(startTile.coordinates))
        {
            //return the top tile if he is next to a drop
            return Board.GetValidDropTile(startTile.coordinates);
        }

        // The tile stored here is the drop tile returned for each position, not the scanned
        // position itself.
        List<Tile> possibleDropTiles = new List<Tile>();

        for (int i = 1; i <= range; i++)
        {
            List<Tile> tiles = Board.GetTilesInSquareRange2D(startTile.coordinates, i);

            foreach (Tile tile in tiles)
            {
                if (Board.IsTileValidDrop(tile.coordinates))
                {
                    possibleDropTiles.Add(Board.GetValidDropTile(tile.coordinates));
                }
            }
        }

        return GetNearestTile(startTile, possibleDropTiles);
    }

    private static Tile GetNearestTile(Tile startTile, List<Tile> tilesToCheck)
    {
        Tile NearestTile = null;
        // 999 marks "nothing chosen yet", so the first candidate is always taken. Because of <=, a
        // later tile with an equal distance replaces an earlier one. An empty list returns null.
        int DistanceMin = 999;
        //find the tile with the lowest distance to the start
        foreach (Tile tileToCheck in tilesToCheck)
        {
            int distanceToCheck = Pathfinding.GetDistance(startTile, tileToCheck);
            if (distanceToCheck <= DistanceMin || DistanceMin == 999)
            {
                DistanceMin = distanceToCheck;
                NearestTile = tileToCheck;
            }
        }
        return NearestTile;
    }

    /// <summary>
    /// moveRange is used up once per expanded tile, so it caps the search effort, not the path
    /// length. If it runs out before the target is expanded, the result is null.
    /// </summary>
    private static List<Tile> GetAStarPath(Tile startTile, Tile targetTile, int moveRange)
    {
        // gCost, hCost and parent are stored on the shared Tile objects, so every search
        // overwrites the values left by the one before.
        List<Tile> openList = new List<Tile>();
        HashSet<Tile> closedList = new HashSet<Tile>();

        openList.Add(startTile);

        while (openList.Count > 0 && moveRange > 0)
        {
            moveRange--;
            Tile currentTile = openList[0];
            for (int i = 1; i < openList.Count; i++)
            {
                // The lowest fCost is expanded first; on equal fCost the lower hCost wins. Full
                // ties keep the earlier entry.
                if (openList[i].fCost < currentTile.fCost || openList[i].fCost == currentTile.fCost && openList[i].hCost < currentTile.hCost)
                {
                    currentTile = openList[i];
                }
            }

            openList.Remove(currentTile);
            closedList.Add(currentTile);

            // path found
            if (currentTile == targetTile)
            {
                return RetracePath(startTile, targetTile);
            }

            foreach (Tile neighbourTile in Board.GetNeighbourTilesSquare2D(currentTile.coordinates))
            {
                if (closedList.Contains(neighbourTile))
                {
                    continue;
                }
                // The start and target tiles are always allowed, so a path can end on or begin
                // from a tile that is not walkable, such as a lift.
                if (neighbourTile != targetTile && neighbourTile != startTile && !neighbourTile.isWalkable())
                {
                    continue;
                }
                int newMovementCostToNeighbour = currentTile.gCost + GetDistance(currentTile, neighbourTile);

                // An entry already in the open list is only updated when the new cost is lower. A
                // tile not yet in the list always takes the new cost and parent.
                if (newMovementCostToNeighbour < neighbourTile.gCost || !openList.Contains(neighbourTile))
                {
                    neighbourTile.gCost = newMovementCostToNeighbour;
                    neighbourTile.hCost = GetDistance(neighbourTile, targetTile);

                    //makes the path show
                    neighbourTile.parent = currentTile;
                    if (!openList.Contains(neighbourTile))
                    {
                        openList.Add(neighbourTile);
                    }
                }
            }
        }
        //no path found back
        return null;
    }

    /// <summary>
    /// Returns null if either part is null or empty. Otherwise the parts are copied one after the
    /// other in order.
    /// </summary>
    public static List<Tile> StickPathTogether(List<Tile> firstPart, List<Tile> secondPart)
    {
        if (firstPart == null || firstPart.Count <= 0 || secondPart == null || secondPart.Count <= 0) { return null; }
        List<Tile> completePath = new List<Tile>();
        foreach (Tile tile in firstPart) { completePath.Add(tile); }
        foreach (Tile tile in secondPart) { completePath.Add(tile); }

        return completePath;
    }

    /// <summary>
    /// The path holds the target but not the start. It depends on the parent links from the last
    /// search reaching startTile.
    /// </summary>
    private static List<Tile> RetracePath(Tile startTile, Tile targetTile)
    {
        List<Tile> path = new List<Tile>();
        Tile currentTile = targetTile;

        while (currentTile != startTile)
        {
            path.Add(currentTile);
            currentTile = currentTile.parent;
        }
        path.Reverse();
        return path;
    }

    /// <summary>
    /// Only the first two coordinates count. A straight step costs 10 and a diagonal costs 14. For
    /// example, dx=3 and dy=1 gives 14*1 + 10*2 = 34.
    /// </summary>
    public static int GetDistance(Tile tileA, Tile tileB)
    {
        int distX = Mathf.Abs(tileA.coordinates[0] - tileB.coordinates[0]);
        int distY = Mathf.Abs(tileA.coordinates[1] - tileB.coordinates[1]);

        if (distX > distY)
            return 14 * distY + 10 * (distX - distY);
        return 14 * distX + 10 * (distY - distX);
    }

    /// <summary>
    /// range is passed to GetPath as its search budget for each candidate tile.
    /// </summary>
    public static HashSet<Tile> GetAllReachableTiles(int[] startCoords, int range)
    {
        //check the possible ranges
        List<Tile> possibleTiles = Board.FilterBlockedTiles(Board.GetTilesInCrossRange3D(startCoords, range));

        //create a list with al the reachable tiles
        HashSet<Tile> tilesToMove = new HashSet<Tile>();

        //startTile is always reachable
        tilesToMove.Add(Board.GetTileAtCoordinate(startCoords));

        foreach (Tile tile in possibleTiles)
        {
            //check if it is already added to the possible walking tiles
            if (!tilesToMove.Contains(tile))
            {
                //get the path from start to destination
                List<Tile> pathToCheck = Pathfinding.GetPath(startCoords, tile.coordinates, range);
                //check if the distance to the goal is lower than the movement range
                if (pathToCheck != null && pathToCheck.Count <= range)
                {
                    foreach (Tile tileToCheck in pathToCheck)
                    {
                        if (!tilesToMove.Contains(tile))
                        {
                            //fills the way if it the lenth is smaller
                            tilesToMove.Add(tile);
                        }
                    }
                }
            }
        }
        return tilesToMove;
    }
}
