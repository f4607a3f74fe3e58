/*
 * Clears the lift flag on visible cross-neighbour tiles when this unit starts moving, and sets it
 * again on those the board accepts once it stops, resetting highlighting at its position after
 * each change.
 */
using UnityEngine;

public class TyroneUnit : Unit
{
    [SerializeField]
    public GameObject shield;

    public sealed override void OnStartMovement()
    {
        base.OnStartMovement();
        var neighbours = Board.GetNeighbourTilesCross2D(coords);
        foreach (Tile tile in neighbours)
        {
            if (!tile.isHidden)
                tile.isLift = false;
        }
        BoardHighlighting.ResetTileHighlight(coords, 1);
    }

    public sealed override void OnEndMovement()
    {
        base.OnEndMovement();
        var neighbours = Board.GetNeighbourTilesCross2D(coords);
        foreach (Tile tile in neighbours)
        {
            // Hidden tiles keep whatever flag they had.
            if (!tile.isHidden && Board.IsTileValidLift(tile.coordinates))
                tile.isLift = true;
        }
        BoardHighlighting.ResetTileHighlight(coords, 1);
    }
    public readonly UNIT_TYPE type;

}
