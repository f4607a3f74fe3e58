/*
 * A base ability asset that runs one ability use from start to finish. Prepare checks
 * availability, clears highlights, builds rangeTiles from a cross-shaped range around the unit and
 * marks the unit as waiting for input. SetInput, for a tile or a unit, then checks the target
 * against rangeTiles, spends action points and starts the cooldown. OnTurnStart counts the timers
 * down and calls OnDurationEnd when a duration runs out. Reset refreshes the HUD and, unless a
 * combo is running, the turn state and movement range. Subclasses override these virtual steps.
 */
using UnityEngine;
using System.Collections.Generic;
public class CustomAbility : ScriptableObject, IAbility
{
    public string name;
    public string description;
    public Sprite sprite;

    [Header("Propertys of the Ability")]
    public bool isPassive;
    public bool TargetIsSelf;
    public bool HasSimpleInput;
    public bool TileTargetEffect;
    public ABILITY_TARGET targetType;
    public int range;
    public int actionCost;

    public int duration;
    public int cooldown;
    /// <summary>
    /// These are runtime counters that the inspector does not show. A cooldown above zero blocks
    /// IsAvailable.
    /// </summary>
    [HideInInspector] public int currentCooldown;
    [HideInInspector] public int currentDuration;

    /// <summary>
    /// Prepare fills this set and SetInput reads it. When range is not 0, Prepare must run before
    /// SetInput, or the set is still unfilled.
    /// </summary>
    protected HashSet<Tile> rangeTiles;

    public virtual bool IsAvailable(Unit owner)
    {
        // The ability is unavailable if it is on cooldown, if the unit has fewer action points
        // than the cost, or if the first Resolve value is zero or less.
        if (currentCooldown > 0 || owner.GetActionPoints() < actionCost || owner.GetResolve()[0] <= 0)
            return false;

        if (this is AttackAbility)
        {
            // Attack abilities also need at least one enemy in sight, and a null list counts as
            // empty.
            if (owner.GetEnemiesInSight() == null || owner.GetEnemiesInSight().Count == 0)
                return false;
        }

        return true;
    }

    public virtual void Reset(Unit ownUnit)
    {
        IngameHUD.instance.SetActionBar(ownUnit);
        IngameHUD.instance.ShowActionPanel(false);

        // During a combo, Reset returns after the HUD refresh and skips the turn check and the
        // movement-range reset.
        if (ownUnit.IsPerformingCombo)
            return;

        UnitManager.instance.CheckUnitTurns(ownUnit);

        BoardHighlighting.instance.RpcResetMoveRange(UnitManager.GetUnitTargetId(ownUnit.type));
        BoardHighlighting.DrawMovementRangeLine(ownUnit);
    }

    public virtual bool Prepare(Unit ownUnit)
    {
        // While a combo is running, Prepare resumes the attack ability's combo instead of
        // preparing this ability, and reports false.
        if (ownUnit.IsPerformingCombo)
        {
            ownUnit.GetAttackAbility().ResumeCombo(ownUnit);
            return false;
        }

        if (!IsAvailable(ownUnit))
            return false;

        BoardHighlighting.instance.RpcResetMoveRange(UnitManager.GetUnitTargetId(ownUnit.type));

        // Any ability that is already waiting for input is reset first, so that only one ability
        // is pending at a time.
        if (ownUnit.isWaitingForInput)
            UnitManager.instance.ResetAbility(ownUnit);

        // A range of 0 means there is no range limit. The set is left untouched, and SetInput
        // skips its range check.
        if (range != 0)
        {
            // The set is reused and cleared, so tiles from an earlier Prepare do not stay valid.
            if (rangeTiles == null)
                rangeTiles = new HashSet<Tile>();
            else
                rangeTiles.Clear();

            foreach (Tile tile in Board.GetTilesInCrossRange2D(ownUnit.coords, range))
                rangeTiles.Add(tile);

            BoardHighlighting.instance.DrawAbilityRangeLine(ownUnit, rangeTiles);
        }

        ownUnit.isWaitingForInput = true;
        return true;
    }

    public virtual bool SetInput(Unit ownUnit, Tile targetTile)
    {
        if (!IsAvailable(ownUnit))
            return false;

        if (range != 0 && !rangeTiles.Contains(targetTile))
        {
            return false;
        }

        // Action points are spent before the cooldown starts. If spending fails, the cooldown and
        // the HUD are left unchanged.
        if (!ownUnit.UseActionPoint(actionCost))
            return false;

        // The tile-target variant starts only the cooldown. The unit-target variant below also
        // starts the duration.
        currentCooldown = cooldown;
        IngameHUD.instance.UpdateUnitActionPoints(ownUnit, ownUnit.GetActionPoints());
        return true;
    }

    public virtual bool SetInput(Unit ownUnit, Unit targetUnit)
    {
        if (!IsAvailable(ownUnit))
            return false;

        if (range != 0 && !rangeTiles.Contains(Board.GetTileAtCoordinate(targetUnit.coords)))
        {
            return false;
        }

        if (!ownUnit.UseActionPoint(actionCost))
            return false;

        currentDuration = duration;
        currentCooldown = cooldown;
        IngameHUD.instance.UpdateUnitActionPoints(ownUnit, ownUnit.GetActionPoints());
        return true;
    }

    /// <summary>
    /// For example, with a duration of 2, the first turn start drops it to 1 and the next drops it
    /// to 0, which calls OnDurationEnd once. The cooldown stops at 0.
    /// </summary>
    public virtual void OnTurnStart()
    {
        if (currentCooldown > 0)
            currentCooldown--;
        if (currentDuration > 0)
        {
            currentDuration--;
            if (currentDuration == 0)
                OnDurationEnd();
        }
    }

    public virtual void OnDurationEnd() { }

    public virtual void ChangeTarget(Unit ownUnit) { }

    public virtual void SetHover(Tile tile, Unit ownUnit)
    {
        // Only abilities flagged with TileTargetEffect mark the hovered tile as a target.
        if (TileTargetEffect)
        {
            BoardHighlighting.SetTargetToTile(tile.coordinates, ownUnit.GetUnitPackage());
        }
    }
}
