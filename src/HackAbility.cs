/*
 * Waits for a tile input after Prepare. Only a tile whose environment is an AccessPoint gets
 * hacked through UnitManager. Any other tile still resets the ability and returns false, so a
 * wrong pick cancels the ability rather than leaving it armed.
 */
using UnityEngine;
using TMPro;

[CreateAssetMenu(fileName = "HackAbility", menuName = "Custom Abilities/HackAbility")]
public class HackAbility : CustomAbility, IAbility
{
    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }
        ownUnit.isWaitingForInput = true;
        Debug.Log("preparing hack");
        return true;
    }

    public override void Reset(Unit ownUnit)
    {
        base.Reset(ownUnit);
        ownUnit.isWaitingForInput = false;
    }

    public override bool SetInput(Unit ownUnit, Tile tile)
    {

        if (!base.SetInput(ownUnit, tile))
        {
            return false;
        }

        if (tile.environment is AccessPoint)
        {
            Debug.Log("hacking access point!");
            UnitManager.instance.HackAccessPoint(ownUnit, tile);
            Reset(ownUnit);
            return true;
        }
        else
        {
            Reset(ownUnit);
            return false;
        }
    }
}
