/*
 * A Lilith-only ability that removes every bridge she has built, offered only while she has at
 * least one bridge and no unit stands on any bridge tile.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "DematerializeAbility", menuName = "Custom Abilities/DematerializeAbility")]
public class DematerializeAbility : CustomAbility, IAbility
{
    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }
        // Prepare only arms the ability; the clearing happens when a tile input arrives.
        ownUnit.isWaitingForInput = true;

        return true;
    }

    public override void Reset(Unit ownUnit)
    {
        base.Reset(ownUnit);
        ownUnit.isWaitingForInput = false;
    }

    public override bool IsAvailable(Unit owner)
    {
        // Besides the base checks, only Lilith with free bridges can use it.
        if (!base.IsAvailable(owner))
            return false;

        if (!owner.GetComponent<LilithUnit>())
            return false;

        if (!owner.GetComponent<LilithUnit>().CheckBridgesFree())
            return false;

        return true;


    }

    /// <summary>
    /// The Lilith and free-bridge checks run again at input time, since units may have moved onto a
    /// bridge since IsAvailable was checked.
    /// </summary>
    public override bool SetInput(Unit ownUnit, Tile targetTile)
    {
        if (!base.SetInput(ownUnit, targetTile))
        {
            return false;
        }

        if (!ownUnit.GetComponent<LilithUnit>())
            return false;

        if (!ownUnit.GetComponent<LilithUnit>().CheckBridgesFree())
            return false;

        ownUnit.GetComponent<LilithUnit>().ClearBridges();
        Reset(ownUnit);
        return true;
    }
}
