/*
 * Lilith keeps up to three bridges, each a list of tiles, in fixed slots. currentBridge counts the
 * slots used.
 */
using Photon.Pun;
using System.Collections.Generic;
using UnityEngine;

public class LilithUnit : Unit
{
	public readonly UNIT_TYPE type = UNIT_TYPE.LILITH;
    public Environment coverPrefab;
    public Environment bridgeTilePrefab;
    private Tile coverTile;
    public float coverOffset = 0.5f;
    private static int bridgeLimit = 3;
    private int currentBridge = 0;
    /// <summary>
    /// Sized by bridgeLimit, so slots 0 to 2; empty slots stay null until AddBridge fills them.
    /// </summary>
    private List<Tile>[] bridges = new List<Tile>[bridgeLimit];

	public Material hairMat;


	public void SetCover(Tile tile)
    {
        coverTile = tile;
    }

    /// <summary>
    /// Returns the free slots; e.g. with no bridges built this is 3.
    /// </summary>
    public int GetBridgeCapacity()
    {
        return bridgeLimit - currentBridge;
    }

    /// <summary>
    /// Copies the tiles into a new list in the next slot; it returns false without storing anything
    /// once all three slots are used.
    /// </summary>
    public bool AddBridge(List<Tile> tiles)
    {
        if(currentBridge + 1 > bridgeLimit)
            return false;
        
        bridges[currentBridge] = new List<Tile>();
        bridges[currentBridge].AddRange(tiles);

        currentBridge++;

        return true;
    }

    /// <summary>
    /// With no tiles in the first slot, this returns false, so having no bridge counts as not free.
    /// Otherwise any occupied tile in any bridge returns false.
    /// </summary>
    public bool CheckBridgesFree()
    {
        if (bridges[0] == null || bridges[0].Count == 0)
            return false;

        foreach (List<Tile> tiles in bridges)
        {
            if (tiles != null)
            {
                foreach (Tile tile in tiles)
                {
                    if (tile.unit != null)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// The list objects stay in their slots but are emptied. Resetting currentBridge to 0 makes
    /// AddBridge replace them from slot 0 onward.
    /// </summary>
    public void ClearBridges()
    {
        foreach (List<Tile> tiles in bridges)
        {
            if (tiles != null)
            {
                foreach (Tile tile in tiles)
                {
                    UnitManager.instance.ClearBridgeTile(tile);
                }
                tiles.Clear();
            }
        }
       

        currentBridge = 0;
    }

    public sealed override void OnStartMovement()
    {
        base.OnStartMovement();
    }

    public sealed override void OnEndMovement()
    {
        base.OnEndMovement();
    }
}
