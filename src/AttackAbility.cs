/*
 * Runs a unit's basic shot from choosing a target to firing it. Prepare aims at the first enemy in
 * sight, or resumes a combo. ChangeTarget cycles through the enemies in sight, TargetEnemy aims at
 * a given unit, and SetInput commits the shot by starting combat against the current target. For
 * the local owner, each aiming step switches to the unit camera, locks board and camera control
 * and shows a hit-chance marker. Reset reverses this and returns to the top-down view.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "AttackAbility", menuName = "Custom Abilities/AttackAbility")]
public class AttackAbility : CustomAbility, IAbility
{
    [SerializeField] private GameObject targetCrossPrefab;
    /// <summary>
    /// Created from targetCrossPrefab on the first SetTargetCross call and only moved, shown or
    /// hidden after that; Reset and SetInput hide it if it exists.
    /// </summary>
    private GameObject targetCross;

    public override void Reset(Unit ownUnit)
    {
        ResetToTopDown(ownUnit);
    }

    /// <summary>
    /// Enemy units only get their input flag cleared, and the method returns before the base reset,
    /// the aiming and cover updates and the camera handling. The local owner gets back the HUD, the
    /// unit flag, board and camera control and the top-down camera, and the move range is redrawn.
    /// Other owners only have their selection highlights and move range reset.
    /// </summary>
    private void ResetToTopDown(Unit ownUnit)
    {
        ownUnit.isWaitingForInput = false;
        if (ownUnit.type == UNIT_TYPE.ENEMY) return;
        
        base.Reset(ownUnit);

        ownUnit.SetAimingState(false);
        ownUnit.UpdateCoverState();

        if (targetCross != null)
        {
            targetCross.SetActive(false);
        }

        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            IngameHUD.instance.ShowTopDownElements(true);

            ownUnit.GetUnitFlag().gameObject.SetActive(true);

            IngamePlayer p = GameManager.GetPlayerInstance(ownUnit.owner);
            p.LockBoardControl(false);
            p.LockCameraControl(false);
            p.focusedTile = null;
            CameraController.instance.SwitchToTopDownCam();
            BoardHighlighting.ResetMoveRange((int)ownUnit.type);
            BoardHighlighting.DrawMovementRangeLine(ownUnit);
            
            
        }
        else
        {
            UnitHighlighting.ResetSelectHighlights(ownUnit.owner);
            BoardHighlighting.ResetMoveRange((int)ownUnit.type);
        }
    }

    /// <summary>
    /// Aims again at the unit's existing current target instead of picking a new one. The guard
    /// returns when there is no current target or when that target's combo starter is another unit.
    /// Unlike Prepare, the local branch also reopens the action panel.
    /// </summary>
    internal void ResumeCombo(Unit ownUnit)
    {
        //leave early if not waiting for the shot of the owning unit
        if (ownUnit != ownUnit?.GetCurrentTarget()?.GetComboStarter) { return; }

        ownUnit.isWaitingForInput = true;

        ownUnit.SetAimingState(true);

        Unit target = ownUnit.GetCurrentTarget();

        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            IngameHUD.instance.ShowActionPanel(true);

            UnitManager.instance.SetTargetRelayed(ownUnit, target, 1);

            IngameHUD.instance.ShowTopDownElements(false);

            ownUnit.GetUnitFlag().gameObject.SetActive(false);

            CameraController.instance.SwitchToUnitCam(ownUnit.type, target.transform, !ownUnit.CheckTileVisibility(Board.GetTileAtCoordinate(target.coords)));

            ownUnit.TakeAim(target);

            IngamePlayer p = GameManager.GetPlayerInstance(ownUnit.owner);
            p.LockCameraControl(true);
            p.LockBoardControl(true);
            p.focusedTile = Board.GetTileAtCoordinate(target.coords);

            SetTargetCross(ownUnit.transform.position, target.transform.position + Vector3.up, ownUnit.GetTargetHitChance(target));
        }
    }

    public override bool Prepare(Unit ownUnit)
    {
        // During a combo no new aim starts: the combo is resumed, a move-range reset is relayed,
        // and false is returned.
        if (ownUnit.IsPerformingCombo) 
        { 
            ownUnit.GetAttackAbility().ResumeCombo(ownUnit);
            BoardHighlighting.instance.RpcResetMoveRange(UnitManager.GetUnitTargetId(ownUnit.type));
            return false; 
        }

        if (!base.Prepare(ownUnit))
        {
            return false;
        }

        if (ownUnit.GetEnemiesInSight() == null || ownUnit.GetEnemiesInSight().Count <= 0)
        {
            Debug.LogError("focused tile has no unit to check");
            return false;
        }

        // The first aim always goes to index 0 of the enemies-in-sight list, and ChangeTarget
        // moves on from there.
        Unit target = ownUnit.GetEnemiesInSight()[0];

        ownUnit.isWaitingForInput = true;
        ownUnit.SetCurrentTarget(target);

        ownUnit.SetAimingState(true);

        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            UnitManager.instance.SetTargetRelayed(ownUnit, target, 1);

            IngameHUD.instance.ShowTopDownElements(false);

            ownUnit.GetUnitFlag().gameObject.SetActive(false);

            CameraController.instance.SwitchToUnitCam(ownUnit.type, target.transform, !ownUnit.CheckTileVisibility(Board.GetTileAtCoordinate(target.coords)));

            ownUnit.TakeAim(target);

            IngamePlayer p = GameManager.GetPlayerInstance(ownUnit.owner);
            p.LockCameraControl(true);
            p.LockBoardControl(true);
            p.focusedTile = Board.GetTileAtCoordinate(target.coords);

            SetTargetCross(ownUnit.transform.position, target.transform.position + Vector3.up, ownUnit.GetTargetHitChance(target));
        }
        else
        {
            // For other owners there is no camera or marker change; only the attack path from
            // attacker to target is drawn.
            BoardHighlighting.instance.DrawAttackTargetPath(ownUnit.type, ownUnit.coords, target.coords, ownUnit.owner);
        }

        return true;
    }

    /// <summary>
    /// targetPos arrives one unit above the target. ownPos is overwritten with the action camera's
    /// x and z at the marker's height, so LookAt turns the marker only about the vertical axis to
    /// face that camera. A hit chance of 75 shows as "75%".
    /// </summary>
    private void SetTargetCross(Vector3 ownPos, Vector3 targetPos, int hitChance)
    {
        if (targetCross == null)
            targetCross = Instantiate(targetCrossPrefab, targetPos, Quaternion.identity);
        else
            targetCross.transform.position = targetPos;

        targetCross.SetActive(true);

        ownPos = new Vector3(CameraController.instance.currentActionCam.transform.position.x, targetPos.y, CameraController.instance.currentActionCam.transform.position.z);
        targetCross.GetComponentInChildren<TextMeshPro>().text = hitChance.ToString() + "%";
        targetCross.transform.LookAt(ownPos);
    }

    /// <summary>
    /// Tile input is not handled here: it logs a warning and still returns true.
    /// </summary>
    public override bool SetInput(Unit ownUnit, Tile targetTile)
    {
            Debug.LogWarning("this function cant handle this input -> check Ability-Properties");
            return true;
    }

    /// <summary>
    /// Needs at least one action point and a target. If targetUnit is null, the current target left
    /// by Prepare, ChangeTarget or TargetEnemy is used. The cooldown restarts before combat starts.
    /// </summary>
    public override bool SetInput(Unit ownUnit, Unit targetUnit)
    {

            if (ownUnit.GetActionPoints() < 1)
            {
                return false;
            }

            if (targetUnit == null && ownUnit.GetCurrentTarget() == null)
            {
                return false;
            }

            currentCooldown = cooldown;

            if (targetUnit == null)
            {
                ownUnit.InitializeCombatCurrent();
            }
            else
            {
                ownUnit.SetCurrentTarget(targetUnit);
                 ownUnit.InitializeCombatCurrent();
            }

            if (GameManager.isLocalPlayer(ownUnit.owner))
            {
                
                
                if (targetCross != null)
                {
                    
                    targetCross.SetActive(false);
                }
            }
            else
            {
                UnitHighlighting.ResetSelectHighlights(ownUnit.owner);
            }

            return true;
    }

    /// <summary>
    /// Only requires that some enemy is in sight; targetUnit itself is not checked against that
    /// list. The HUD, unit flag and control locks stay as they are.
    /// </summary>
    public void TargetEnemy(Unit ownUnit, Unit targetUnit)
    {
        IngamePlayer p = GameManager.GetPlayerInstance(ownUnit.owner);

        if (ownUnit.GetEnemiesInSight() == null || ownUnit.GetEnemiesInSight().Count <= 0)
        {
            Debug.LogError("focused tile has no unit to check");
            return;
        }


        ownUnit.isWaitingForInput = true;
        ownUnit.SetCurrentTarget(targetUnit);
 

        if (GameManager.isLocalPlayer(ownUnit.owner))
        {

            UnitManager.instance.SetTargetRelayed(ownUnit, targetUnit, 1);

            ownUnit.TakeAim(targetUnit);

            CameraController.instance.SwitchToUnitCam(ownUnit.type, targetUnit.transform, !ownUnit.CheckTileVisibility(Board.GetTileAtCoordinate(targetUnit.coords)));

            p.focusedTile = Board.GetTileAtCoordinate(targetUnit.coords);

            SetTargetCross(ownUnit.transform.position, targetUnit.transform.position + Vector3.up, ownUnit.GetTargetHitChance(targetUnit));
        }
    }

    /// <summary>
    /// Moves to the next enemy in sight and wraps around. With three enemies, index 2 goes to 0 and
    /// index 0 goes to 1. If the current target is not in the list, IndexOf gives -1, so the first
    /// enemy is chosen.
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
        
        ownUnit.isWaitingForInput = true;
        ownUnit.SetCurrentTarget(nextTarget);


        if (GameManager.isLocalPlayer(ownUnit.owner))
        {
            UnitManager.instance.UpdateActionPanel(ownUnit, this);
            
            UnitManager.instance.SetTargetRelayed(ownUnit, nextTarget, 1);

            ownUnit.TakeAim(nextTarget);

            CameraController.instance.SwitchToUnitCam(ownUnit.type, nextTarget.transform, !ownUnit.CheckTileVisibility(Board.GetTileAtCoordinate(nextTarget.coords)));

            GameManager.GetPlayerInstance(ownUnit.owner).focusedTile = Board.GetTileAtCoordinate(nextTarget.coords);

            SetTargetCross(ownUnit.transform.position, nextTarget.transform.position + Vector3.up, ownUnit.GetTargetHitChance(nextTarget));
        }
    }
}
