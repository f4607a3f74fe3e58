/*
 * A Nathan ability that, on tile input, sends a reconnaissance request for that tile to
 * UnitManager. It counts its cooldown and duration down each turn and calls ARIC back when the
 * duration runs out.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ReconnaissanceAbility", menuName = "Custom Abilities/ReconnaissanceAbility")]
public class ReconnaissanceAbility : CustomAbility, IAbility
{
    private ARIC aric;

    public override bool Prepare(Unit ownUnit)
    {
        if (!base.Prepare(ownUnit))
        {
            return false;
        }
        ownUnit.isWaitingForInput = true;
        // Requires a NathanUnit component on the caster to get ARIC.
        aric = ownUnit?.GetComponent<NathanUnit>().GetARIC();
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
        else
        {
            UnitManager.instance.AbilityReconnaissance(ownUnit, tile);
            Reset(ownUnit);
            return true;
        }
    }

    public override void OnTurnStart()
    {
        if (currentCooldown > 0)
        {
            currentCooldown--;
        }

        // OnDurationEnd fires only on the turn the duration drops from 1 to 0. It locates ARIC
        // with a scene search, not through the cached field.
        if (currentDuration > 0)
        {
            currentDuration--;
            if (currentDuration == 0)
            {
                OnDurationEnd();
            }
        }
    }

    public override void OnDurationEnd()
    {
        FindObjectOfType<ARIC>().ReturnToNathan();
    }
}
