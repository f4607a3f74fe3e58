/*
 * A bridge ability for the Lilith unit, stored as an asset. Prepare reveals every tile in a square
 * around the caster and spawns the bridge widget there. SetInput lets the widget build bridge
 * tiles, starts the cooldown and calls Reset. Reset destroys the widget and hides again the
 * revealed tiles that still have no environment, so tiles that became bridges stay visible.
 */
using System.Collections.Generic;
using UnityEngine;


[CreateAssetMenu(fileName = "CreateBridgeAbility", menuName = "Custom Abilities/CreateBridgeAbility")]
public class CreateBridgeAbility : CustomAbility, IAbility {
    [SerializeField] private GameObject bridgeTilePrefab;
    [SerializeField] private AimedAbilityTargetBridge aimedAbilityRangePrefab;
    [SerializeField] private float offsetY = 0.5f;

    [SerializeField] private int level = 1;
    private AimedAbilityTargetBridge aimedAbilityRange;
    private List<Tile> activatedInvisibleTiles = new List<Tile>();

    public override bool Prepare(Unit ownUnit) {
        if (!base.Prepare(ownUnit)) {
            return false;
        }
        // IsAvailable already refuses during cooldown, so the widget opens whenever Prepare
        // succeeds.
        if (this.currentCooldown <= 0) {
            EnableInvisibleTiles(ownUnit);
            // A new widget is created each time and kept in a field, so Reset and SetInput can act
            // on it.
            this.aimedAbilityRange = Instantiate(this.aimedAbilityRangePrefab);
            this.aimedAbilityRange.Setup(ownUnit.coords, range, ownUnit.gameObject.layer);
            ownUnit.isWaitingForInput = true;
            Debug.Log("preparing cover");
        }
        return true;
    }

    public override bool IsAvailable(Unit owner) {
        // Besides the base checks, only Lilith with remaining bridge capacity can use it.
        if (!base.IsAvailable(owner)) {
            return false;
        }
        if (!owner.GetComponent<LilithUnit>()) {
            return false;
        }
        // A capacity of zero or less blocks the ability once Lilith has no bridges left.
        if (owner.GetComponent<LilithUnit>().GetBridgeCapacity() <= 0) {
            return false;
        }
        return true;
    }

    private void EnableInvisibleTiles(Unit ownUnit) {
        // The list is replaced rather than cleared, so it holds only the tiles revealed by this
        // preparation.
        this.activatedInvisibleTiles = new List<Tile>();
        List<Tile> inRange = Board.GetAllTilesInSquareRange2D(ownUnit.coords, range);

        foreach (Tile t in inRange) {
            t.ShowAndEnable();
            this.activatedInvisibleTiles.Add(t);
        }
    }


    public override void Reset(Unit ownUnit) {
        base.Reset(ownUnit);
        if (this.aimedAbilityRange != null) {
            this.aimedAbilityRange.Destruct();
        }
        foreach (Tile t in this.activatedInvisibleTiles) {
            if (t.environment == null) {
                t.HideAndDisable();
            }
        }
        this.activatedInvisibleTiles.Clear();
        ownUnit.isWaitingForInput = false;
    }

    public override bool SetInput(Unit ownUnit, Tile tile) {
        if (!base.SetInput(ownUnit, tile)) {
            return false;
        }
        if (!(ownUnit is LilithUnit)) {
            return false;
        }

        // TakeEffect builds only if AddBridge accepts the tiles, but the cooldown below starts
        // either way.
        this.aimedAbilityRange.TakeEffect(ownUnit.GetComponent<LilithUnit>());
        currentCooldown = cooldown;
        Reset(ownUnit);
        return true;
    }
}
