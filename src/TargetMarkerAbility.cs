/*
 * Marks one enemy in sight with a status effect. Prepare aims at the first enemy and ChangeTarget
 * cycles through the rest. SetInput places the marker, applies a fresh copy of the effect to the
 * current target and ends the ability. For the local owner each step pans the camera, draws the
 * attack path, focuses the target tile and turns the unit toward it.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "TargetMarkerAbility", menuName = "Custom Abilities/TargetMarkerAbility")]
public class TargetMarkerAbility : CustomAbility, IAbility
{
    [SerializeField] private StatusEffect statusEffect;

    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }

        if (ownUnit.GetEnemiesInSight() == null || ownUnit.GetEnemiesInSight().Count <= 0)
        {
            Debug.LogError("focused tile has no unit to check");
            return false;
        }

        Unit target = ownUnit.GetEnemiesInSight()[0];

        ownUnit.isWaitingForInput = true;
        ownUnit.SetCurrentTarget(target);

        // The target is relayed for every owner, not only the local one.
        UnitManager.instance.SetTargetRelayed(ownUnit, target, 1);

        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            IngamePlayer p = GameManager.GetPlayerInstance(ownUnit.owner);
            CameraController.instance.PanToPosition(ownUnit.GetCurrentTarget().transform.position);

            BoardHighlighting.instance.DrawAttackTargetPath(ownUnit.type, ownUnit.coords, target.coords, 1);
            p.focusedTile = Board.GetTileAtCoordinate(target.coords);

            ownUnit.RotateToTile(target.coords);
        }
        
        return true;
    }

    /// <summary>
    /// Besides the base reset, this clears the owner's selection highlights left by targeting.
    /// </summary>
    public override void Reset(Unit ownUnit)
    {
        base.Reset(ownUnit);
        UnitHighlighting.ResetSelectHighlights(ownUnit.owner);
        ownUnit.isWaitingForInput = false;
    }

    /// <summary>
    /// Targets must be units; tile input is always rejected.
    /// </summary>
    public override bool SetInput(Unit ownUnit, Tile tile)
    {
        return false;
    }

    /// <summary>
    /// targetUnit is only handed to the base checks. The marker and effect go to the current target
    /// chosen by Prepare or ChangeTarget.
    /// </summary>
    public override bool SetInput(Unit ownUnit, Unit targetUnit)
    {
        if (!base.SetInput(ownUnit, targetUnit))
        {
            return false;
        }
        
        UnitManager.instance.SetTargetMarker(ownUnit, ownUnit.GetCurrentTarget());
        TakeEffect(ownUnit.GetCurrentTarget());
        
        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            CameraController.instance.PanToPosition(ownUnit.GetCurrentTarget().transform.position);
        }
        else
        {
            UnitHighlighting.ResetSelectHighlights(ownUnit.owner);
        }

        Reset(ownUnit);

        return true;
    }

    /// <summary>
    /// Applies a new copy of the effect asset with this ability's duration, so several marks never
    /// share one instance.
    /// </summary>
    public void TakeEffect(Unit targetUnit)
    {
        StatusEffect effect = Instantiate(statusEffect);
        effect.SetDuration(duration);

        targetUnit.SetEffect(effect);
    }

    /// <summary>
    /// Wraps like the attack version: with three enemies, index 2 goes to 0 and index 1 goes to 2.
    /// A current target missing from the list gives IndexOf -1, which selects the first enemy. The
    /// new target is relayed before it becomes the unit's current target.
    /// </summary>
    public override void ChangeTarget(Unit ownUnit)
    {
        
        Unit target = ownUnit.GetCurrentTarget();

        if (target == null || ownUnit.GetEnemiesInSight() == null || ownUnit.GetEnemiesInSight().Count <= 0)
        {
            Debug.LogError("focused tile has no unit to check");
            return;
        }


        int idx = ownUnit.GetEnemiesInSight().IndexOf(target);

        if (idx == ownUnit.GetEnemiesInSight().Count - 1)
        {
            idx = -1;
        }

        Unit nextTarget = ownUnit.GetEnemiesInSight()[idx + 1];

        UnitManager.instance.SetTargetRelayed(ownUnit, nextTarget, 1);

        ownUnit.isWaitingForInput = true;
        ownUnit.SetCurrentTarget(nextTarget);


        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            UnitManager.instance.UpdateActionPanel(ownUnit, this);
            BoardHighlighting.instance.DrawAttackTargetPath(ownUnit.type, ownUnit.coords, nextTarget.coords, 1);

            ownUnit.RotateToTile(nextTarget.coords);

            CameraController.instance.PanToPosition(nextTarget.transform.position);
            GameManager.GetPlayerInstance(ownUnit.owner).focusedTile = Board.GetTileAtCoordinate(nextTarget.coords);
        }
        
    }

    /// <summary>
    /// Overridden with an empty body, so hovering a tile does nothing while this ability is active.
    /// </summary>
    public override void SetHover(Tile tile, Unit ownUnit)
    {

    }
}
