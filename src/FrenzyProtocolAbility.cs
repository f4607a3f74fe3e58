/*
 * Puts a fresh copy of the configured status effect on the caster for the ability's duration. It
 * shows the frenzy feedback on the unit passed as targetUnit, then ends at once. Reset refreshes
 * the caster's move range and its on-board line.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "FrenzyProtocolAbility", menuName = "Custom Abilities/FrenzyProtocolAbility")]
public class FrenzyProtocolAbility : CustomAbility, IAbility
{
    [SerializeField] private StatusEffect statusEffect;
    private HashSet<Tile> reachableTiles;

    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }

        return true;
    }
    
    public override bool SetInput(Unit ownUnit, Unit targetUnit)
    {
        if (!base.SetInput(ownUnit, targetUnit))
        {
            return false;
        }

        StatusEffect effect = Instantiate(statusEffect);
        effect.SetDuration(duration);

        ownUnit.SetEffect(effect);
        UnitHighlighting.instance.SetFrenzyEffect(targetUnit);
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
