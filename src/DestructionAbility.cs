/*
 * A destruction ability stored as an asset. When the ability is off cooldown, Prepare spawns an
 * aimed damage widget around the caster. SetInput activates the widget to damage the environments
 * under it, starts the cooldown and resets. Reset destroys any widget that is left and stops the
 * unit from waiting for input.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "DestructionAbility", menuName = "Custom Abilities/Destruction Ability")]
public class DestructionAbility : CustomAbility , IAbility {
    [SerializeField] private AimedAttack aimedAttackPrefab;
    [SerializeField] private int damage = 9;
    private AimedAttack aimedAttack;

    public override bool Prepare(Unit ownUnit) {
        if (!base.Prepare(ownUnit)) {
            return false;
        }
        if (this.currentCooldown <= 0) {
            this.aimedAttack = Instantiate(this.aimedAttackPrefab);
            this.aimedAttack.Setup(ownUnit.coords, range, this.damage, ownUnit.gameObject.layer);
            ownUnit.isWaitingForInput = true;
            Debug.Log("preparing cover");
        }
        return true;
    }

    public override void Reset(Unit ownUnit) {
        base.Reset(ownUnit);
        // Destroy the Targeting-Widget if it still exists
        if (this.aimedAttack != null) {
            Destroy(this.aimedAttack.gameObject);
        }
        ownUnit.isWaitingForInput = false;
    }

    public override bool SetInput(Unit ownUnit, Tile tile) {
        if (!base.SetInput(ownUnit, tile)) {
            return false;
        }
        Debug.Log("destruction activated");
        // This needs the widget that Prepare created; the damage happens before Reset destroys it.
        this.aimedAttack.Activate();
        currentCooldown = cooldown;
        Reset(ownUnit);
        return true;
    }
}
