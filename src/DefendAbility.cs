/*
 * A defensive stance that spends all of the unit's remaining action points, restarts the cooldown
 * and applies a fresh copy of the configured status effect with the ability's duration to the
 * caster, then ends the ability at once.
 */
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "DefendAbility", menuName = "Custom Abilities/DefendAbility")]
public class DefendAbility : CustomAbility, IAbility
{
    [SerializeField] private int defenseAmount = 0;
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
        if (ownUnit.GetActionPoints() < 1)
        {
            return false;
        }

        ownUnit.UseAllActionPoints();

        currentCooldown = cooldown;
        IngameHUD.instance.UpdateUnitActionPoints(ownUnit, ownUnit.GetActionPoints());

        // The effect asset is copied, so each use has its own duration and does not change the
        // shared asset.
        StatusEffect effect = Instantiate(statusEffect);
        effect.SetDuration(duration);
        ownUnit.SetEffect(effect);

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
