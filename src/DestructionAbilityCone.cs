/*
 * A cone version of the destruction ability. The cone widget is spawned at the caster and only
 * turns toward the mouse. On input, if the cone still exists, the cooldown starts, the shot effect
 * is sent to every client through UnitHighlighting with the aimed x and z, and the cone damages
 * the environments it covers. Reset then destroys the cone.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "DestructionAbilityCone", menuName = "Custom Abilities/Destruction Ability Cone")]
public class DestructionAbilityCone : CustomAbility, IAbility {
    [SerializeField] private ConeAttack coneAttackPrefab;
    [SerializeField] private float offsetY = 0.5f;

    [SerializeField] private int level = 1;
    [SerializeField] private int damage = 9;

    private ConeAttack coneAttack;

    public override bool Prepare(Unit ownUnit) {
        if (!base.Prepare(ownUnit)) {
            return false;
        }
        if (currentCooldown <= 0) {
            this.coneAttack = Instantiate(this.coneAttackPrefab, ownUnit.transform.position, Quaternion.identity);
            this.coneAttack.Setup(ownUnit.coords, range, this.damage, ownUnit.gameObject.layer);
            ownUnit.isWaitingForInput = true;
            Debug.Log("preparing cover");
        }
        return true;
    }

    public override void Reset(Unit ownUnit) {
        base.Reset(ownUnit);
        // Destroy the Targeting-Widget if it still exists
        if (this.coneAttack != null) {
            Destroy(this.coneAttack.gameObject);
        }
        ownUnit.isWaitingForInput = false;
    }

    public override bool SetInput(Unit ownUnit, Tile tile) {
        if (!base.SetInput(ownUnit, tile)) {
            return false;
        }

        // If there is no cone, nothing is fired and no cooldown is set, but the method still
        // resets and returns true.
        if (this.coneAttack != null) {
            currentCooldown = cooldown;
            UnitHighlighting.SetDisruptiveShot(ownUnit.GetUnitPackage(), this.coneAttack.AimPos.x, this.coneAttack.AimPos.z);
            this.coneAttack.Activate();

        }
        Reset(ownUnit);
        return true;
    }
}
