/*
 * Completes once at least numberRequired of its access points report hacked.
 */
using UnityEngine;

public class ObjectiveHack : Objective
{
    [SerializeField]
    private AccessPoint[] targets;

    [SerializeField]
    private int numberRequired;

    public override void CheckObjective()
    {
        int found = 0;
        if(targets != null && targets.Length != 0)
        {
            foreach (AccessPoint environment in targets)
            {
                if (environment.IsHacked)
                {
                    found++;
                }
            }
        }
        // With 3 targets, 2 hacked and 2 required, the objective completes; with no targets, only
        // a requirement of 0 or less completes it.
        if(found >= numberRequired)
            SetCompleted();
    }
}
