/*
 * Shows a networked board's tile highlights, target markers and movement lines. Public static
 * wrappers send Photon RPCs through the singleton's photonView, so every client runs the matching
 * Rpc method and shows the same effect. Awake builds fixed per-unit slots, indexed by
 * UnitManager.GetUnitTargetId: four target markers, plus eight LineDrawers where slots 0–3 hold
 * path or attack lines and 4–7 hold range lines. Range outlines are instead built from LineDrawer
 * components added one by one to a separate holder object, and RpcResetMoveRange destroys them.
 * The static methods need Awake to have set instance first.
 */
using Photon.Pun;
using System;
using System.Collections.Generic;
using UnityEngine;

public class BoardHighlighting : MonoBehaviourPunCallbacks
{

    /// <summary>
    /// Seconds a ping effect lives before it is destroyed.
    /// </summary>
    [SerializeField] float pingDuration = 3;

    /// <summary>
    /// Slots 0–3 are per-unit path or attack lines, and slots 4–7 are per-unit range lines at
    /// target id plus 4.
    /// </summary>
    private LineDrawer[] lineDrawers;
    /// <summary>
    /// One pooled target marker per unit target id 0–3, hidden until used.
    /// </summary>
    private GameObject[] targetEffects;
    public TileVFXContainer vfxContainerTile;
    public CombatVFXContainer vfxContainerCombat;

    public static BoardHighlighting instance;
    private static Tile currentSelectedTile = null;

    /// <summary>
    /// Tiles that currently show a cover effect, so ResetEnvironmentHighlights can hide them. A
    /// tile is added once for each neighbour that gives it cover.
    /// </summary>
    List<Tile> highlightedTiles = new List<Tile>();

    private GameObject currentMoveRange;
    private GameObject movementLineHolder;

    [SerializeField] private static Color colorP1 = Color.cyan;
    [SerializeField] private static Color colorP2 = Color.green;
    [SerializeField] private static Color colorEnemy = Color.red;
    [SerializeField] private static Color colorDefault = Color.yellow;
    [SerializeField] private static Color colorCombatTargeting = Color.red;
    [SerializeField] private static Color colorCombatTargetingCoop = Color.yellow;

    public void Awake()
    {
		// The first instance wins, and later BoardHighlighting objects do not replace it. Unity's
		// bool conversion also treats a destroyed instance as unset.
		if (!instance)
		{
			instance = this;
		}

        if (vfxContainerTile == null)
        {
            // The containers must exist at these Resources paths, because the pooling below
            // dereferences them at once.
            vfxContainerTile = Resources.Load("Containers/TileVFXContainer") as TileVFXContainer;
        }
        if(vfxContainerCombat == null)
        {
            vfxContainerCombat = Resources.Load("Containers/CombatVFXContainer") as CombatVFXContainer;
        }


        // Four markers, one per unit target id, are created inactive under this object and are
        // only moved and recoloured later.
        targetEffects = new GameObject[4];
        targetEffects[0] = Instantiate(vfxContainerTile.MovementTargetVFX, this.gameObject.transform);
        targetEffects[0].SetActive(false);
        targetEffects[1] = Instantiate(vfxContainerTile.MovementTargetVFX, this.gameObject.transform);
        targetEffects[1].SetActive(false);
        targetEffects[2] = Instantiate(vfxContainerTile.MovementTargetVFX, this.gameObject.transform);
        targetEffects[2].SetActive(false);
        targetEffects[3] = Instantiate(vfxContainerTile.MovementTargetVFX, this.gameObject.transform);
        targetEffects[3].SetActive(false);



        // Eight drawers sit on this object: the first four for path and attack lines, the last
        // four for range lines.
        lineDrawers = new LineDrawer[2 * 4];

        lineDrawers[0] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[0].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[1] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[1].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[2] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[2].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[3] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[3].linePrefab = vfxContainerTile.MovementLineVFX;

        lineDrawers[4] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[4].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[5] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[5].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[6] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[6].linePrefab = vfxContainerTile.MovementLineVFX;
        lineDrawers[7] = this.gameObject.AddComponent<LineDrawer>();
        lineDrawers[7].linePrefab = vfxContainerTile.MovementLineVFX;

        // Range outline segments are added as components on this root-level holder, so they can be
        // destroyed together.
        movementLineHolder = new GameObject("movementLineHolder");
    }

    /// <summary>
    /// Restores a tile's lift state after other highlights: lift tiles show the jump-up effect, any
    /// other tile hides it, and null tiles are skipped.
    /// </summary>
    void CheckColorConditions(Tile tile)
    {
        if(tile == null)
        {
            return;
        }

        if (tile.isLift)
        {
            tile.SetLiftEffect(vfxContainerTile.JumpUpVFX);
            return;
        }

        tile.HideLiftEffect();
    }



    int GetUnitTargetId(UNIT_TYPE unitType)
    {
        switch(unitType) 
        { 
            case UNIT_TYPE.TYRONE:
                return 0;
            case UNIT_TYPE.GIDEON:
                return 1;
            case UNIT_TYPE.LILITH:
                return 2;
            case UNIT_TYPE.NATHAN:
                return 3;
            default:
                Debug.LogWarning("invalid unit target Id, mybe u try find a KI-Unit");
                return 0;
        }
    }

    public void SetEnvironmentHighlights(Tile tile, HashSet<Tile> reachableTiles, Color col)
    {
        // Clears the previous hover's cover effects before any new ones are drawn, including when
        // tile is null.
        ResetEnvironmentHighlights();

        if (tile == null)
        {
            return;
        }

        // Looks at the 3x3 square around the hovered tile, with the tile itself added to it.
        List<Tile> surroundingTiles = Board.GetAllTilesInSquareRange2D(tile.coordinates, 1);
        surroundingTiles.Add(tile);

        foreach (Tile surroundingTile in surroundingTiles )
        {
            if(reachableTiles.Contains(surroundingTile))
            {
                List<Tile> neighbourTiles = Board.GetNeighbourTilesCross2D(surroundingTile.coordinates);

                foreach(Tile neighbour in neighbourTiles)
                {
                    // Cover comes from a cross neighbour higher than the tile. A difference above
                    // 1 is high cover, for example height 1 beside height 3. A difference between
                    // 0 and 2 exclusive, such as 1 beside 2, is low cover. Lower or equal
                    // neighbours add nothing.
                    if (neighbour != surroundingTile && neighbour.Height - surroundingTile.Height > 1)
                    {
                        surroundingTile.SetCoverEffect(vfxContainerTile.HighCoverVFX, col, neighbour);
                        highlightedTiles.Add(surroundingTile);
                    }
                    else if(neighbour != surroundingTile && (neighbour.Height - surroundingTile.Height > 0 && neighbour.Height - surroundingTile.Height < 2 ))
                    {
                        // low cover
                        surroundingTile.SetCoverEffect(vfxContainerTile.LowCoverVFX, col, neighbour);
                        highlightedTiles.Add(surroundingTile);
                    }
                }
            }
        }
    }
    public void ResetEnvironmentHighlights()
    {
        foreach (Tile tile in highlightedTiles)
        {
            tile.HideCoverEffects();
        }
		highlightedTiles.Clear();
	}

	/// <summary>
	/// Maps player numbers to colours: 0 is enemy red, 1 is cyan, 2 is green, and any other number
	/// is default yellow.
	/// </summary>
	public static Color GetColor(int playernumber)
    {
        switch (playernumber)
        {
            case 0:
                return colorEnemy;
            case 1:
                return colorP1;
            case 2:
                return colorP2;
            default:
                return colorDefault;
        }
    }

    [PunRPC]
    void RpcSetTargetToTile(int[] tileCoord, UnitPackage unitPackage)
    {
        Tile tile = Board.GetTileAtCoordinate(tileCoord[0], tileCoord[1], tileCoord[2]);
        Unit targetingUnit = UnitManager.instance.GetUnit(unitPackage.id, unitPackage.owner);
        GameObject effect = targetEffects[UnitManager.GetUnitTargetId(targetingUnit.type)];
        effect.SetActive(true);
        // Board coordinates map to world space as x = c[0], y = c[2]*4 + 0.2 and z = c[1]. For
        // example, [3,5,1] places the marker at (3, 4.2, 5).
        effect.transform.position = new Vector3(tileCoord[0], (tileCoord[2] * 4) + 0.2f, tileCoord[1]);

        foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>())
        {
            // Tints every child renderer in the owner's colour. Accessing renderer.material gives
            // that renderer its own material instance.
            renderer.material.SetColor("_Color", GetColor(targetingUnit.owner));
        }
        // Stored in a static field so ResetCurrentSelection can later clear this tile on all
        // clients.
        currentSelectedTile = tile;

    }

    [PunRPC]
    void RpcResetTileHighlight(int[] tileCoord)
    {
        Tile tile = Board.GetTileAtCoordinate(tileCoord[0], tileCoord[1], tileCoord[2]);
        tile.HideAllEffects();
    }

    [PunRPC]
    void RpcPingTile(int[] tileCoord, int pingType)
    {
        GameObject effectPrefab = null;
        // Ping types 1–4 pick attack, danger, coop or go. Any other value returns without an
        // effect or sound.
        switch(pingType)
        {
            case 1:
                effectPrefab = vfxContainerTile?.PingAttack;
                break;
            case 2:
                effectPrefab = vfxContainerTile?.PingDanger;
                break;
            case 3:
                effectPrefab = vfxContainerTile?.PingCoop;
                break;
            case 4:
                effectPrefab = vfxContainerTile?.PingGo;
                break;
            default:
                return;
        }
        
        // With no container, the null-conditional leaves the prefab null, so nothing is spawned.
        if (effectPrefab)
        {
            Tile tile = Board.GetTileAtCoordinate(tileCoord[0], tileCoord[1], tileCoord[2]);
            GameObject effectClone = Instantiate(effectPrefab, tile.transform.position, Quaternion.identity);
            effectClone.transform.Rotate(0, 0, 0);
            // Lifts the clone 2 units up along its own axes, which with identity rotation is
            // straight up.
            effectClone.transform.Translate(0,2,0);
            AudioManager.instance.PlayPingSound();

            // The clone removes itself after pingDuration seconds, so pings do not pile up.
            Destroy(effectClone, pingDuration);
        }

    }

    public void SetHoverHighlights(Unit selectedUnit, Tile tile, int playerNumber, Color playerColor)
    {
        // A reachable hovered tile gets a networked path line and local cover highlights. The path
        // range is mobility*6, so mobility 2 gives 12. Otherwise the path and cover highlights are
        // cleared.
        if (selectedUnit.reachableTiles.Contains(tile))
        {
            DrawMovementLine(selectedUnit.GetUnitPackage(), selectedUnit.coords, tile.coordinates, playerNumber, selectedUnit.mobility * 6);
            SetEnvironmentHighlights(tile, selectedUnit.reachableTiles, playerColor);
        }
        else
        {
            ResetMovePath(selectedUnit.GetUnitPackage());
            ResetEnvironmentHighlights();
        }

        // The target marker moves to the hovered tile whether or not it is reachable.
        SetTargetToTile(tile.coordinates, selectedUnit.GetUnitPackage());
    }

    public void SetEnvironmentHitEffect(Vector3 pos)
    {
        // The spawned hit effect is not destroyed here.
        Instantiate(vfxContainerCombat.EnvironmentHit01).transform.position = pos;
    }

    public void DrawAbilityRangeLine(Unit unit,HashSet<Tile> rangeTiles)
    {
        // Clears every outline segment on the holder before the yellow ability outline is drawn.
        RpcResetMoveRange(UnitManager.GetUnitTargetId(unit.type));
        DrawUnitRangeLine(rangeTiles, unit, Color.yellow);
    }

    /// <summary>
    /// Draws the outline of a tile set. For each tile, it checks its four neighbours at the same
    /// third coordinate. Any neighbour that is missing or outside the set gets a segment along the
    /// shared edge, 0.5 units out and 0.1 above the tile. A lone tile gets four segments forming a
    /// 1x1 square. Each segment becomes its own LineDrawer, so each tile can add up to four
    /// components.
    /// </summary>
    public static void DrawUnitRangeLine(HashSet<Tile> reachableTiles, Unit unit, Color? color = null)
    {
        // The colour defaults to the owner's player colour unless the caller passes one.
        Color32 playerColor = color ?? GetColor(unit.owner);

        foreach (Tile tile in reachableTiles)
        {
            // +x tile
            Tile neighbourTile = Board.GetTileAtCoordinate(tile.coordinates[0]-1, tile.coordinates[1], tile.coordinates[2]);
            if (neighbourTile == null || !reachableTiles.Contains(neighbourTile))
            {
                List<Vector3> edgePoints = new List<Vector3>();
                edgePoints.Add(new Vector3(tile.transform.position.x - 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z - 0.5f));
                edgePoints.Add(new Vector3(tile.transform.position.x - 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z + 0.5f));
                instance.DrawAndAddLine(edgePoints, unit, playerColor);

            }

            // +y tile
            neighbourTile = Board.GetTileAtCoordinate(tile.coordinates[0], tile.coordinates[1] + 1, tile.coordinates[2]);
            if(neighbourTile == null || !reachableTiles.Contains(neighbourTile))
            {
                List<Vector3> edgePoints = new List<Vector3>();
                edgePoints.Add(new Vector3(tile.transform.position.x - 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z + 0.5f));
                edgePoints.Add(new Vector3(tile.transform.position.x + 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z +0.5f));
                instance.DrawAndAddLine(edgePoints, unit, playerColor);

            }

            // -x tile
            neighbourTile = Board.GetTileAtCoordinate(tile.coordinates[0] + 1, tile.coordinates[1], tile.coordinates[2]);
            if(neighbourTile == null || !reachableTiles.Contains(neighbourTile))
            {
                List<Vector3> edgePoints = new List<Vector3>();
                edgePoints.Add(new Vector3(tile.transform.position.x + 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z + 0.5f));
                edgePoints.Add(new Vector3(tile.transform.position.x + 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z - 0.5f));
                instance.DrawAndAddLine(edgePoints, unit, playerColor);
            }

            // -y tile
            neighbourTile = Board.GetTileAtCoordinate(tile.coordinates[0], tile.coordinates[1] - 1, tile.coordinates[2]);
            if (neighbourTile == null || !reachableTiles.Contains(neighbourTile))
            {
                List<Vector3> edgePoints = new List<Vector3>();
                edgePoints.Add(new Vector3(tile.transform.position.x + 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z - 0.5f));
                edgePoints.Add(new Vector3(tile.transform.position.x - 0.5f, tile.transform.position.y + 0.1f, tile.transform.position.z - 0.5f));
                instance.DrawAndAddLine(edgePoints, unit, playerColor);

            }
        }
    }

    void DrawAndAddLine(List<Vector3> edgePoints, Unit unit, Color lineColor)
    {
        if(edgePoints == null) { return; }

        UnitManager.GetUnitTargetId(unit.type);

        // Each call adds a new component to the holder. Segments pile up until RpcResetMoveRange
        // destroys them.
        LineDrawer lineRenderer = movementLineHolder.AddComponent<LineDrawer>();
        lineRenderer.linePrefab = vfxContainerTile.MovementLineVFX;
        lineRenderer.SetupLine(edgePoints.Count, lineColor);
        for(int i = 0; i < edgePoints.Count; i++)
        {
            lineRenderer.AddLinePosition(i, edgePoints[i]);
        }
    }

    public void DrawMovementRangeLine(List<Vector3> edgePoints, Unit unit)
    {
        if (edgePoints == null) { return; }

        // Sorts the caller's list in place. If a's z is at or beyond the unit's coords[1], points
        // are ordered by ascending x, then z. If both points are below that row, the order is
        // descending x, then z. Any other pair falls back to ascending x.
        edgePoints.Sort(delegate (Vector3 a, Vector3 b) {
            int s = a.x.CompareTo(b.x);
            if (a.z >= unit.coords[1])
            {
                s = a.x.CompareTo(b.x);
                if (a.x == b.x)
                {
                    s = a.z.CompareTo(b.z);
                }
            }
            else if (b.z < unit.coords[1])
            {
                s = b.x.CompareTo(a.x);
                if (a.x == b.x)
                {
                    s = b.z.CompareTo(a.z);
                }
            }
            return s;
            });

        // Range lines use the second half of the drawer array, at target id plus 4.
        LineDrawer lineRenderer = lineDrawers[(UnitManager.GetUnitTargetId(unit.type) + 4)];
        lineRenderer.SetupLine(edgePoints.Count, GetColor(unit.owner));
        for (int i = 0; i < edgePoints.Count; i++)
        {
            lineRenderer.AddLinePosition(i, edgePoints[i]);
        }

    }

    public void DrawAttackTargetPath(UNIT_TYPE unitType, int[] startCoord, int[] endCoord, int attackType)
    {
        // set the effects
        GameObject effect = targetEffects[UnitManager.GetUnitTargetId(unitType)];
        effect.SetActive(true);
        // Places the unit's marker on the end tile, using the same coordinate-to-world mapping as
        // RpcSetTargetToTile.
        effect.transform.position = new Vector3(endCoord[0], (endCoord[2] * 4) + 0.2f, endCoord[1]);

        List<Tile> path = new List<Tile>();
        if (path == null) { return; }

        path.Add(Board.GetTileAtCoordinate(startCoord));
        path.Add(Board.GetTileAtCoordinate(endCoord));

        // Shares the unit's path slot, so an attack line replaces that unit's movement path line.
        LineDrawer lineRenderer = lineDrawers[UnitManager.GetUnitTargetId(unitType)];
        Color lineColor = new Color(0,0,0);
        // set the color
        if (attackType == 1)
        {
            lineColor = colorCombatTargeting;
            foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor("_Color", colorCombatTargeting);
            }
        }
        else
        {
            lineColor = colorCombatTargetingCoop;
            foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>())
            {
                renderer.material.SetColor("_Color", colorCombatTargetingCoop);
            }
        }

        // add the unit pos to the tile
        path.Insert(0, Board.GetTileAtCoordinate(startCoord));
        // The line runs through tile centres with no height offset.
        lineRenderer.SetupLine(path.Count,lineColor);
        for (int i = 0; i < path.Count; i++)
        {
            Vector3 tilePos = path[i].transform.position;

            lineRenderer.AddLinePosition(i, tilePos);
        }
    }

    [PunRPC]
    void RpcDrawMovementRangeLine(UnitPackage unitpck)
    {
        Unit unit = UnitManager.instance.GetUnit(unitpck.id, unitpck.owner);
        // Runs on each receiving client, drawing the unit's reachable-tile outline in its owner
        // colour.
        DrawUnitRangeLine(unit.reachableTiles, unit);
    }

    /// <summary>
    /// Called locally, not as an RPC. It destroys the outline segments of all units together, then
    /// removes their components from the holder.
    /// </summary>
    public void RpcResetMoveRange(int type)
    {
        if (movementLineHolder != null)
        {
            foreach(LineDrawer drawer in movementLineHolder.GetComponents<LineDrawer>())
            {
                drawer.DestroyLine();
                Destroy(drawer);
            }
        }
    }

    /// <summary>
    /// Hides the unit's marker and clears its path or attack line. Range lines in slots 4–7 are
    /// left untouched.
    /// </summary>
    public void DeleteTarget(UNIT_TYPE unitType)
    {
        targetEffects[UnitManager.GetUnitTargetId(unitType)].SetActive(false);
        lineDrawers[UnitManager.GetUnitTargetId(unitType)].DestroyLine();
    }

    [PunRPC]
    void RpcResetMovePath(UnitPackage unitpck)
    {
        Unit unit = UnitManager.instance.GetUnit(unitpck.id, unitpck.owner);
        // Units performing a combo keep their target marker and line.
        if(!unit.IsPerformingCombo)
        {
            DeleteTarget(unit.type);
        }
    }

    [PunRPC]
    void RpcDrawMovePath(int[] startCoord, int[] endCoord, UnitPackage unitpck, int playerNumber, int range)
    {
        // A null path means nothing is drawn and the previous line is kept.
        List<Tile> path = Pathfinding.GetPath(startCoord, endCoord, range);
        if (path == null) { return; }

        Unit unit = UnitManager.instance.GetUnit(unitpck.id, unitpck.owner);

        LineDrawer lineRenderer = lineDrawers[UnitManager.GetUnitTargetId(unit.type)];
        Color playerColor;
        // Player 1 gets cyan and any other number gets green, so 0 does not map to the enemy
        // colour here.
        if (playerNumber == 1)
        {
            playerColor = colorP1;
        }
        else
        {
            playerColor = colorP2;
        }
        // add the unit pos to the tile
        path.Insert(0, Board.GetTileAtCoordinate(startCoord));
        lineRenderer.SetupLine(path.Count, playerColor);
        for (int i = 0; i < path.Count; i++)
        {
            Vector3 tilePos = path[i].transform.position;
            // The first and last points are pulled to the midpoint between their tile and the
            // adjacent one. For tiles [A,B,C], the points are mid(A,B), B and mid(B,C). A single
            // tile keeps its own centre.
            if( i == 0 && path.Count > 1)
            {
                tilePos = (path[i].transform.position + path[i + 1].transform.position) / 2;
            }
            if (i+1 == path.Count && path.Count > 1)
            {
                tilePos = (path[i-1].transform.position + path[i].transform.position) / 2;
            }
            lineRenderer.AddLinePosition(i, tilePos);
        }

    }

    [PunRPC]
    void RpcSetMoveRange(UnitPackage unitpck)
    {
        Unit unit = UnitManager.instance.GetUnit(unitpck.id, unitpck.owner);
        Color playerColor = GetColor(unitpck.owner);
        foreach(Tile tile in unit.reachableTiles)
        {
            // Each reachable tile gets an ActiveUnitVFX child, and none of them are removed here.
            Instantiate(vfxContainerTile.ActiveUnitVFX, tile.transform);
        }

    }

    [PunRPC]
    void RpcResetTileHighlightRange(int[] startCoord, int range)
    {
        // Reapplies lift effects on every tile within the square range.
        List<Tile> neighbourTiles = Board.GetAllTilesInSquareRange2D(startCoord, range);

        foreach (Tile tile in neighbourTiles)
        {
            CheckColorConditions(tile);
        }
    }

    [PunRPC] void RpcCheckForCover(int[] startCoord, int range, int playernumber)
    {
        List<Tile> neighbourTiles = Board.GetAllTilesInSquareRange2D(startCoord, range);

        foreach (Tile neighbourTile in neighbourTiles)
        {
        }
    }

    [PunRPC]
    void RpcSetSelectHighlight(int[] startCoord, int playernumber)
    {
        // Shows the active-unit effect on the start tile in the player's colour.
        Board.GetTileAtCoordinate(startCoord).SetActiveUnitEffect(vfxContainerTile.ActiveUnitVFX, GetColor(playernumber));
    }




    public static void ResetTileHighlight(int[] tileCoord)
    {
        // Hides all effects on one tile for every client.
        instance.photonView.RPC("RpcResetTileHighlight", RpcTarget.All, new object[] { tileCoord });
    }

    public static void ResetTileHighlight(int[] startCoord, int range)
    {
        // Resets lift effects in a square around startCoord for every client.
        instance.photonView.RPC("RpcResetTileHighlightRange", RpcTarget.All, new object[] { startCoord, range });
    }
    public static void SetMoveRange(UnitPackage unitPackage)
    {
        // Buffered via the server, so players who join later also replay it.
        instance.photonView.RPC("RpcSetMoveRange", RpcTarget.AllBufferedViaServer, new object[] { unitPackage });
    }

    public static void DrawMovementRangeLine(Unit unit)
    {
        // Clears every unit's outline locally, then redraws only for units the local player owns.
        // Each client therefore sees just its own ranges.
        ResetMoveRange((int)unit.type);

        if (unit.owner == GameManager.GetLocalPlayerInstance().playerNumber)
        {
            DrawUnitRangeLine(unit.reachableTiles, unit);
        }
    }

    public static void ResetMoveRange(int unitType)
    {
        instance.RpcResetMoveRange(unitType);
    }
    public static void SetTargetToTile(int[] tileCoord, UnitPackage unitPackage)
    {
        // The marker lands on every client, coloured by the unit's owner.
        instance.photonView.RPC("RpcSetTargetToTile", RpcTarget.All, new object[] { tileCoord, unitPackage });
    }

    public static void SetCover(int[] startCoord, int range, int playernumber)
    {
        instance.photonView.RPC("RpcCheckForCover", RpcTarget.All, new object[] { startCoord, range, playernumber});
    }
    public static void SetSelectHighlight(int[] startCoord, int playernumber)
    {
        // Broadcasts the selection effect to every client.
        instance.photonView.RPC("RpcSetSelectHighlight", RpcTarget.All, new object[] { startCoord, playernumber });
    }

    public static void ResetCurrentSelection()
    {
        // Uses the tile last set by RpcSetTargetToTile. The field is not cleared afterwards, so
        // repeated calls resend the same reset.
        if (currentSelectedTile != null)
        {
            instance.photonView.RPC("RpcResetTileHighlight", RpcTarget.All, new object[] { currentSelectedTile.coordinates});
        }
    }

    public static void DrawMovementLine(UnitPackage unitPackage, int[] startCoord, int[] endCoord, int playerNumber, int range)
    {
        // Each client computes the path itself from the given coordinates and range.
        instance.photonView.RPC("RpcDrawMovePath", RpcTarget.All, new object[] { startCoord, endCoord, unitPackage, playerNumber, range });
    }

    public static void ResetMovePath(UnitPackage unitPackage)
    {
        // Each client clears the unit's marker and path unless the unit is in a combo.
        instance.photonView.RPC("RpcResetMovePath", RpcTarget.All, new object[] { unitPackage });
    }

    public static void PingTile(int[] tileCoord, int pingType)
    {
        // Each client spawns its own temporary ping effect.
        instance.photonView.RPC("RpcPingTile", RpcTarget.All, new object[] { tileCoord, pingType });
    }


    // COVER PREVIEW

    public void SetCoverPreview(Tile targetTile)
    {
        // Buffered, like the reset below, so late joiners replay set and reset calls in order and
        // end on the latest state.
        photonView.RPC("RpcSetCoverPreview", RpcTarget.AllBufferedViaServer, new object[] { targetTile.coordinates });
    }

    public void ResetCoverPreview()
    {
        photonView.RPC("RpcResetCoverPreview", RpcTarget.AllBufferedViaServer);
    }

    /// <summary>
    /// A single preview object is reused. It is created lazily as a child of the first previewed
    /// tile and repositioned afterwards, keeping that first parent.
    /// </summary>
    GameObject coverTileHoverEffect;
    [PunRPC]
    internal void RpcSetCoverPreview(int[] tileCoords)
    {
        Tile tile = Board.GetTileAtCoordinate(tileCoords);
        if (coverTileHoverEffect == null)
        {
            coverTileHoverEffect = Instantiate(vfxContainerTile.CoverPreviewVFX, tile.transform);
        }
        coverTileHoverEffect.transform.position = tile.transform.position;
        // Raised half a unit above the tile along its own up axis.
        coverTileHoverEffect.transform.Translate(0, 0.5f, 0);
        coverTileHoverEffect.SetActive(true);
    }

    [PunRPC]
    internal void RpcResetCoverPreview()
    {
        // Hides the preview without destroying it, so the next preview reuses it. Before any
        // preview, nothing happens.
        coverTileHoverEffect?.SetActive(false);
    }
}
