/*
 * Heals and buffs every non-Enemy unit found on the base class's range tiles. Each one gains
 * healingAmount resolve (4 unless changed) and its own copy of the status effect. The affected
 * units are passed on for the inspire feedback.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "InspireAbility", menuName = "Custom Abilities/InspireAbility")]
public class InspireAbility : CustomAbility, IAbility
{
    [SerializeField] private int healingAmount = 4;
    [SerializeField] private StatusEffect statusEffect;
    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }
        ownUnit.isWaitingForInput = true;
        return true;
    }
    
    public override bool SetInput(Unit ownUnit, Unit targetUnit)
    {
        if (!base.SetInput(ownUnit, targetUnit))
        {
            return false;
        }


        List<Unit> affected = new List<Unit>();

        foreach (Tile tile in this.rangeTiles)
        {
            if (tile.unit != null && !(tile.unit is Enemy))
            {
                affected.Add(tile.unit);
                tile.unit.AddResolve(healingAmount);
                
                // A new copy is made for each unit, so durations run down separately.
                StatusEffect effect = Instantiate(statusEffect);
                effect.SetDuration(duration);

                tile.unit.SetEffect(effect);
            }
            
        }

        UnitHighlighting.instance.SetInspireEffect(targetUnit, affected.ToArray());
        Reset(ownUnit);
        return true;
    }

    public override void Reset(Unit ownUnit)
    {
        base.Reset(ownUnit);

        ownUnit.isWaitingForInput = false;
        ownUnit.SetMoveRange();
        BoardHighlighting.DrawMovementRangeLine(ownUnit);
    }
}
