/*
 * Editor-created status effect asset with display data and flat attribute changes.
 * ModifyAttributes adds every change to a unit's attributes, and OnStartTurn runs the custom
 * effect each turn and counts down the duration set by SetDuration, reporting when the effect
 * expires.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "StatusEffect", menuName = "Resolve/StatusEffect")]
public class StatusEffect : ScriptableObject
{
    [SerializeField]
    private Sprite sprite;
    public Sprite Sprite { get { return sprite; } }

    [SerializeField]
    private string effectName;
    public string EffectName { get { return effectName; } }

    [SerializeField, TextArea]
    private string description;
    public string Description { get { return description; } }

    [SerializeField]
    private bool stackable;
    public bool IsStackable { get { return stackable; } }

    [SerializeField, Header("Offensive Attributes")]
    private int aimChange;
    [SerializeField]
    private int weaponDamageChange;
    [SerializeField]
    private int weaponRangeChange;
    [SerializeField]
    private int critChanceChange;
    public int CritChanceChange { get { return critChanceChange; } }
    [SerializeField]
    private float critDamageChange;

    [SerializeField, Header("Defensive Attributes")]
    private int maxResolveChange;
    [SerializeField]
    private int dodgeChange;

    [SerializeField, Header("Utility Attributes")]
    private int mobilityChange;
    [SerializeField]
    private int actionsChange;
    [SerializeField]
    private int visionRangeChange;

    private int duration;
    public void SetDuration(int duration)
    {
        this.duration = duration;
    }

    public virtual void customEffect() { }

    public UnitAttributes ModifyAttributes(UnitAttributes unitAttributes)
    {
        unitAttributes.aim += aimChange;
        // The weapon damage change shifts both ends of the damage range by the same amount.
        unitAttributes.weaponDamageMin += weaponDamageChange;
        unitAttributes.weaponDamageMax += weaponDamageChange;
        unitAttributes.weaponRange += weaponRangeChange;
        unitAttributes.critChance += critChanceChange;
        unitAttributes.critModifier += critDamageChange;
        unitAttributes.maxResolve += maxResolveChange;
        unitAttributes.dodge += dodgeChange;
        unitAttributes.mobility += mobilityChange;
        unitAttributes.actions += actionsChange;
        unitAttributes.visionRange += visionRangeChange;

        // The object passed in is changed in place and returned, since UnitAttributes is a class.
        return unitAttributes;
    }

    internal bool OnStartTurn()
    {
        customEffect();

        // Returns false on the turn the count reaches zero: a duration of 2 gives true, then
        // false. A duration of zero or less is never counted down, so it never expires this way.
        if (duration > 0)
        {
            duration--;

            if (duration == 0)
            {
                return false;
            }
        }

        return true;
    }
}
