/*
 * Heals a friendly unit within range as a limited-use ability asset. Prepare puts the caster into
 * input mode and builds reachableTiles, and SetInput checks that set before anything else, so
 * Prepare must run first. SetInput turns down targets outside the set, enemies, and casters with
 * no action points. On success it spends every action point, uses one charge, starts the cooldown
 * and passes the heal to UnitManager before resetting.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "AidAbility", menuName = "Custom Abilities/AidAbility")]
public class AidAbility : CustomAbility, IAbility
{
    [SerializeField]
    private int uses = 999;
    [SerializeField]
    private int healingAmount;
    private HashSet<Tile> reachableTiles;

    public void SetUses(int uses)
    {
        this.uses = uses;
    }

    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }
        ownUnit.isWaitingForInput = true;
        
        SetAbilityRange(ownUnit);
        return true;
    }

    public override bool SetInput(Unit ownUnit, Unit targetUnit)
    {
        if (!reachableTiles.Contains(Board.GetTileAtCoordinate(targetUnit.coords)))
        {
            return false;
        }
        // Running out of uses also ends input mode. The other rejections leave the caster waiting
        // for another target.
        if (uses <= 0)
        {
            Reset(ownUnit);
            return false;
        }
        if(targetUnit is Enemy)
        {
            return false;
        }
        if(ownUnit.GetActionPoints() < 1)
        {
            return false;
        }
        ownUnit.UseAllActionPoints();
        uses--;
        currentCooldown = cooldown;
        IngameHUD.instance.UpdateUnitActionPoints(ownUnit, ownUnit.GetActionPoints());
        UnitManager.instance.AidUnit(targetUnit,healingAmount);
        Reset(ownUnit);

        return true;
    }

    public override void Reset(Unit ownUnit)
    {
        base.Reset(ownUnit);
        ownUnit.isWaitingForInput = false;
        BoardHighlighting.ResetMoveRange((int)ownUnit.type);
        BoardHighlighting.DrawMovementRangeLine(ownUnit);
    }

    private void SetAbilityRange(Unit unit)
    {
        reachableTiles = new HashSet<Tile>();
        foreach (Tile t in Board.GetAllTilesInSquareRange2D(unit.coords, range))
        {
            if (!t.isHidden)
            {
                // Only tiles that aren't hidden and whose Height is exactly 0, 4 or 8 count, so a
                // tile at height 3 is skipped.
                if (t.Height == 0 || t.Height == 4 || t.Height == 8)
                    reachableTiles.Add(t);
            }
        }

        BoardHighlighting.instance.DrawAbilityRangeLine(unit, reachableTiles);
    }
}
