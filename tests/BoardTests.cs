/*
 * Builds a fresh two-level board before each test and checks Board queries, Pathfinding and
 * CameraController against it. The constructor resets the engine, lays a tile on every x, y and
 * level, adds environment pieces through Piece and steps the engine once. A test that changes
 * tiles, by adding a lift, a unit or a hidden tile, affects only itself. Results are compared as
 * strings built by Names, which keep the order in which tiles come back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

/// <summary>
/// Board and Pathfinding rules on a 6 x 6 board with two levels: a platform at x 4..5 on level 1
/// over a 4-high block, high cover at (1,1), low cover at (2,3), a door at (0,5) and a gap at (1,4..5).
/// </summary>
public class BoardTests
{
    /// <summary>
    /// xUnit builds a new instance for every test, so this setup, starting with Engine.Reset, runs
    /// before each one.
    /// </summary>
    public BoardTests()
    {
        Engine.Reset();
        for (int x = 0; x < 6; x++)
            for (int y = 0; y < 6; y++)
                for (int level = 0; level < 2; level++)
                {
                    GameObject go = new GameObject("Tile_" + x + "_" + y + "_" + level);
                    // Board x maps to world x and board y to world z. Each level sits 4 units
                    // higher, matching the 4-high block that carries the level 1 platform.
                    go.transform.position = new Vector3(x, level * 4, y);
                    go.AddComponent<BoxCollider>().size = new Vector3(1, 0.1f, 1);
                    go.AddComponent<Tile>();
                }
        // This floor spans world x -0.5..5.5 and z -0.5..3.5, which is rows y 0 to 3. The next two
        // cover x 0 and x 2..5 on rows 4 and 5, so column x 1 on those rows has no floor; that is
        // the gap.
        Piece<Environment>(new Vector3(2.5f, -0.25f, 1.5f), new Vector3(6, 0.5f, 4), 0).isFloor = true;
        Piece<Environment>(new Vector3(0, -0.25f, 4.5f), new Vector3(1, 0.5f, 2), 0).isFloor = true;
        Piece<Environment>(new Vector3(3.5f, -0.25f, 4.5f), new Vector3(4, 0.5f, 2), 0).isFloor = true;
        // The block covers x 4..5 on every row with height 4, and the slab on it tops out at 3.75
        // + 0.25 = 4, the height of the level 1 tiles.
        Piece<Environment>(new Vector3(4.5f, 2f, 2.5f), new Vector3(2, 4, 6), 4);
        Piece<Environment>(new Vector3(4.5f, 3.75f, 2.5f), new Vector3(2, 0.5f, 6), 0).isFloor = true;
        Piece<Environment>(new Vector3(1, 1, 1), new Vector3(1, 2, 1), 2);
        Piece<Environment>(new Vector3(2, 0.5f, 3), new Vector3(1, 1, 1), 1);
        Piece<Door>(new Vector3(0, 1.5f, 5), new Vector3(1, 3, 1), 0);
        Engine.Step();
    }

    /// <summary>
    /// Returns the added component so the constructor can mark floors in the same expression.
    /// </summary>
    static T Piece<T>(Vector3 position, Vector3 size, int height) where T : Environment
    {
        GameObject go = new GameObject(typeof(T).Name);
        go.transform.position = position;
        T piece = go.AddComponent<T>();
        piece.customSize = size;
        piece.height = height;
        return piece;
    }


    /// <summary>
    /// A null result prints as none, so a missing path fails with a readable message. Tiles print
    /// as x,y,level in the given order, so the asserts also check order.
    /// </summary>
    static string Names(IEnumerable<Tile> tiles) =>
        tiles == null ? "none" : string.Join(" ", tiles.Select(t => string.Join(",", t.coordinates)));

    [Fact]
    public void RangesAndRingsStopAtTheBoardsEdge()
    {
        int[] corner = { 0, 0, 0 };
        Assert.Equal((6, 6, 2), (Board.xSize, Board.ySize, Board.zSize));
        Assert.Null(At(-1, 0, 0));
        // Square ranges are rings without the centre. From the corner, range 1 gives 3 tiles and
        // range 2 only the 5 of its outer ring left on the board, while GetAllTilesInSquareRange2D
        // returns both rings: 3 + 5 = 8.
        Assert.Equal("0,1,0 1,0,0 1,1,0", Names(Board.GetTilesInSquareRange2D(corner, 1)));
        Assert.Equal("0,2,0 1,2,0 2,0,0 2,1,0 2,2,0", Names(Board.GetTilesInSquareRange2D(corner, 2)));
        Assert.Equal(8, Board.GetAllTilesInSquareRange2D(corner, 2).Count);
        // Cross ranges include the start tile, and the 3D cross repeats it on level 1.
        Assert.Equal("0,0,0 0,1,0 0,2,0 1,0,0 1,1,0 2,0,0", Names(Board.GetTilesInCrossRange2D(corner, 2)));
        Assert.Equal("0,0,0 0,1,0 1,0,0 0,0,1 0,1,1 1,0,1", Names(Board.GetTilesInCrossRange3D(corner, 1)));
    }

    [Fact]
    public void HeightsGiveCoverVantagesAndBlockedTiles()
    {
        Assert.Equal((2, 1, 3, 4), (At(1, 1, 0).Height, At(2, 3, 0).Height, At(0, 5, 0).Height, At(4, 2, 1).Height));
        Assert.Equal("1,1,0", Names(Board.GetAllCoversInNeighbours(new[] { 1, 2, 0 })));
        Assert.Equal("2,2,0#2 0,2,0#4", string.Join(" ", Board.GetVantages(new[] { 1, 2, 0 }).Select(v => Names(new[] { v.tile }) + "#" + v.relativePos)));

        At(0, 0, 0).unit = new GameObject("Unit").AddComponent<Unit>();
        // The unit's tile, both cover tiles and the gap tile at (1,4) are dropped, leaving only
        // (3,3).
        List<Tile> free = Board.FilterBlockedTiles(new List<Tile> { At(0, 0, 0), At(1, 1, 0), At(2, 3, 0), At(1, 4, 0), At(3, 3, 0) });
        Assert.Equal("3,3,0", Names(free));

        At(1, 4, 0).ShowAndEnable();
        Assert.True(At(1, 4, 0).isWalkable());
        At(1, 4, 0).HideAndDisable();
        Assert.False(At(1, 4, 0).isWalkable());
    }

    [Fact]
    public void PathsGoAroundCoverUpLiftsAndDownDrops()
    {
        // Paths leave out the start and include the end. From (0,1) to (2,1) the route steps
        // diagonally through (1,0) to pass the high cover at (1,1).
        Assert.Equal("1,0,0 2,1,0", Names(Pathfinding.GetPath(new[] { 0, 1, 0 }, new[] { 2, 1, 0 }, 20)));
        // Without a lift level 1 cannot be reached. Going down needs none: the path walks off the
        // platform at (3,2,1) and drops to (3,2,0).
        Assert.Null(Pathfinding.GetPath(new[] { 2, 2, 0 }, new[] { 5, 2, 1 }, 20));
        At(4, 2, 0).isLift = true;
        Assert.Equal("3,2,0 4,2,0 4,2,1 5,2,1", Names(Pathfinding.GetPath(new[] { 2, 2, 0 }, new[] { 5, 2, 1 }, 20)));
        Assert.Equal("4,2,1 3,2,1 3,2,0 2,2,0 1,2,0", Names(Pathfinding.GetPath(new[] { 5, 2, 1 }, new[] { 1, 2, 0 }, 20)));
        Assert.Null(Pathfinding.GetPath(new[] { 0, 0, 0 }, new[] { 1, 1, 0 }, 20));
        // Reaching (5,2,1) from (2,2,0) takes four steps, through (3,2,0), (4,2,0) and (4,2,1), so
        // range 3 leaves it out and range 4 takes it in.
        Assert.DoesNotContain(At(5, 2, 1), Pathfinding.GetAllReachableTiles(new[] { 2, 2, 0 }, 3));
        Assert.Contains(At(5, 2, 1), Pathfinding.GetAllReachableTiles(new[] { 2, 2, 0 }, 4));

        // One unit is set on two tiles only to mark both as occupied, and the path from (3,4)
        // avoids them.
        At(1, 0, 0).unit = At(2, 2, 0).unit = new GameObject("Unit").AddComponent<Unit>();
        Assert.Equal("2,4,0 1,3,0 0,2,0 0,1,0 0,0,0", Names(Pathfinding.GetPath(new[] { 3, 4, 0 }, new[] { 0, 0, 0 }, 20)));
    }

    [Fact]
    public void CameraPansToTilesStaysWithinTheLevelsAndReturnsToTopDown()
    {
        CameraController camera = new GameObject("Camera").AddComponent<CameraController>();
        // Panning to (5,3,1) puts the body at x 5, height 4 and z 3 on camera level 1.
        // MoveToHeight then keeps to the two levels: 7 stays at 1, and -2 goes to 0 with height 0.
        camera.PanToTile(At(5, 3, 1));
        Assert.Equal((new Vector3(5, 4, 3), 1), (camera.GetBody(), camera.currentCam));
        camera.MoveToHeight(7);
        Assert.Equal(1, camera.currentCam);
        camera.MoveToHeight(-2);
        Assert.Equal((0, 0f), (camera.currentCam, camera.GetBody().y));

        Unit unit = new GameObject("Gideon").AddComponent<Unit>();
        unit.type = UNIT_TYPE.GIDEON;
        Cinemachine.CinemachineVirtualCamera shoulder = new GameObject("Shoulder").AddComponent<Cinemachine.CinemachineVirtualCamera>();
        Inspector.Set(unit, "shoulderCam", shoulder);
        camera.SetupUnitCam(unit);
        camera.SwitchToUnitCam(UNIT_TYPE.GIDEON, At(0, 0, 0).transform, false);
        Assert.Equal((false, shoulder), (camera.IsTopDown(), camera.currentActionCam));
        // Going back to top-down also disables the unit's shoulder camera.
        camera.SwitchToTopDownCam();
        Assert.True(camera.IsTopDown());
        Assert.False(shoulder.enabled);
    }
}
