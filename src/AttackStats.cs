/*
 * A plain data holder for the inputs of one attack roll. Every field except highGround is set once
 * through the constructor. The fields are grouped into base roll values, hit-chance inputs, damage
 * inputs and crit inputs, which are split between attacker and target.
 */
using UnityEngine;

public class AttackStats
{
    public bool isFlanked;
    /// <summary>
    /// highGround is not a constructor parameter, so it stays false until it is assigned directly.
    /// highGroundBonus is passed in separately.
    /// </summary>
    public bool highGround;
    public int currentComboOnEnemy;

    #region Attack Statistic
    /// <summary>
    /// These are the damage bounds of the roll, together with the base hit and crit chances and the
    /// multiplier applied on a crit.
    /// </summary>
    public int minDamage;
    public int maxDamage;

    public int hitChance;
    public int critChance;
    public float critModifier;
    #endregion

    #region Attacker Variables
    // COMBO
    public int comboHitBonus; // the hitchance bonus from the combo system (green markers)

    // AIM
    public int aim;

    // AIMING RANGE
    public int weaponRange;

    // FLANKING
    // bonuses
    public int flankingHitBonus;
    public int highGroundBonus;

    // buffs
    public int hitBuffBoni;
    #endregion

    #region Target Variables
    /// <summary>
    /// These are the target-side values that belong with the hit-chance inputs above.
    /// </summary>
    public int targetDodge;
    public int targetCover;
    public int targetDodgeDebuffs;
    #endregion

    #region Attacker Variables
    /// <summary>
    /// These are the attacker-side damage inputs. targetDamageDebuffs below is their target-side
    /// counterpart.
    /// </summary>
    public int comboDamageBonus;

    public int damageBuffBoni;
    #endregion

    #region Target Variables
    public int targetDamageDebuffs;
    #endregion

    #region Attacker Variables
    public int critChanceBonus; // crit bonus by skills and debuffs of the target
    public int flankingCritBonus; // bonus for flanking
    #endregion

    /// <summary>
    /// The parameter order follows the field order but not the region layout. Callers must pass the
    /// values positionally in this exact order, because many neighbouring parameters share the type
    /// int and a swapped argument would still compile.
    /// </summary>
    public AttackStats(bool isFlanked,
        int minDamage,
        int maxDamage,
        int hitChance,
        int critChance,
        float critModifier,
        int currentComboOnEnemy,
        int comboHitBonus,
        int aim,
        int weaponRange,
        int flankingHitBonus,
        int highGroundBonus,
        int hitBuffBoni,
        int targetDodge,
        int targetCover,
        int targetDodgeDebuffs,
        int comboDamageBonus,
        int damageBuffBoni,
        int targetDamageDebuffs,
        int critChanceBonus,
        int flankingCritBonus)
    {
        this.isFlanked = isFlanked;
        this.minDamage = minDamage;
        this.maxDamage = maxDamage;
        this.hitChance = hitChance;
        this.critChance = critChance;
        this.critModifier = critModifier;
        this.currentComboOnEnemy = currentComboOnEnemy;
        this.comboHitBonus = comboHitBonus;
        this.aim = aim;
        this.weaponRange = weaponRange;
        this.flankingHitBonus = flankingHitBonus;
        this.highGroundBonus = highGroundBonus;
        this.hitBuffBoni = hitBuffBoni;
        this.targetDodge = targetDodge;
        this.targetCover = targetCover;
        this.targetDodgeDebuffs = targetDodgeDebuffs;
        this.comboDamageBonus = comboDamageBonus;
        this.damageBuffBoni = damageBuffBoni;
        this.targetDamageDebuffs = targetDamageDebuffs;
        this.critChanceBonus = critChanceBonus;
        this.flankingCritBonus = flankingCritBonus;
    }
}
