/*
 * Nathan's unit holds a reference to his companion ARIC and adds ARIC-based vision.
 */
using System.Collections.Generic;
using UnityEngine;

public class NathanUnit : Unit
{
	public readonly UNIT_TYPE type = UNIT_TYPE.NATHAN;

    [SerializeField] private ARIC aric;

        public void SetARIC(ARIC aric_p)
    {
        aric = aric_p;
    }

    /// <summary>
    /// Registers ARIC's transform for fog of war and reveals tiles in a 3D cross of visionRange + 5
    /// around the given tile. Each tile is tested with the general CheckTileVisibility, not the
    /// ARIC variant below.
    /// </summary>
    public void CheckVisibilityAric(Tile tile)
    {
        CameraController.instance.RegisterUnitInFogOfWar(aric.transform);

        List<Tile> tiles = Board.GetTilesInCrossRange3D(tile.coordinates, visionRange + 5);

        foreach (Tile t in tiles)
        {
            if (CheckTileVisibility(t))
            {
                UnitManager.instance.AddTileVision(t);
            }
        }
    }

    /// <summary>
    /// Casts a line from one unit above ARIC to one unit above the tile, including triggers. A hit
    /// on anything other than the tile blocks sight unless the tile's Height minus BaseHeight is
    /// exactly 1; for example, Height 3 over BaseHeight 2 stays visible.
    /// </summary>
    public bool CheckTileVisibilityAric(Tile tile)
    {
        bool visibility = true;

        if (tile == null)
            return false;

        Vector3 aricPosition = aric.transform.position + Vector3.up;
        Vector3 tilePosition = tile.transform.position + Vector3.up;

        RaycastHit hit;

        if (Physics.Linecast(aricPosition, tilePosition, out hit, environmentMask, QueryTriggerInteraction.Collide) && hit.collider != null && hit.collider.gameObject != null && tile.gameObject != hit.collider.gameObject)
        {
            if (tile.Height - tile.BaseHeight != 1)
                visibility = false;
        }

        return visibility;
    }

    public sealed override void OnStartMovement()
    {
        base.OnStartMovement();
    }

    public sealed override void OnEndMovement()
    {
        base.OnEndMovement();
    }

    internal ARIC GetARIC()
    {
       return this.aric;
    }
}
