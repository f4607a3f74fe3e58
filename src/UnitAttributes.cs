/// <summary>
/// Mutable set of a unit's combat and movement stats that StatusEffect.ModifyAttributes adds its
/// changes to.
/// </summary>
public class UnitAttributes
{
    public int aim;
    public int weaponDamageMin;
    public int weaponDamageMax;
    public int weaponRange;
    public int critChance;
    public float critModifier;
    public int currentResolve;
    public int maxResolve;
    public int dodge;
    public int mobility;
    public int actions;
    public int visionRange;

    /// <summary>
    /// weaponRange has no constructor parameter, so it starts at 0 until assigned; the other
    /// arguments follow the field order.
    /// </summary>
    public UnitAttributes(int aim, int weaponDamageMin, int weaponDamageMax, int critChance, float critModifier, int currentResolve, int maxResolve, int dodge, int mobility, int actions, int visionRange)
    {
        this.aim = aim;
        this.weaponDamageMin = weaponDamageMin;
        this.weaponDamageMax = weaponDamageMax;
        this.critChance = critChance;
        this.critModifier = critModifier;
        this.currentResolve = currentResolve;
        this.maxResolve = maxResolve;
        this.dodge = dodge;
        this.mobility = mobility;
        this.actions = actions;
        this.visionRange = visionRange;
    }
}
