/*
 * Completes once every target environment reads as null, as destroyed Unity objects do; an empty
 * target list completes on the first check.
 */
using UnityEngine;

public class ObjectiveDestroy : Objective
{
    [SerializeField]
    private Environment[] targets;

    public override void CheckObjective()
    {
        foreach(Environment environment in targets)
        {
            if (environment != null)
                return;
        }

        SetCompleted();
    }
}
