/*
 * Completes when every unit of every player stands inside the world-space bounds of this object's
 * box collider, which is cached in Start.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveZone : Objective
{

    BoxCollider objectiveZone;

    void Start()
    {
        if (GetComponent<BoxCollider>())
        {
            objectiveZone = GetComponent<BoxCollider>();
        }
        else
        {
            Debug.Log("Error: objectiveZone not found!");
        }
    }

    public override void CheckObjective()
    {
        List<Unit> unitsOfAllPlayers = new List<Unit>();
        // Players are numbered 1 to PlayerCount. One unit outside ends the check, and with no
        // units at all the objective completes.
        for (int i = 1; i <= GameManager.PlayerCount; i++)
        { 
            unitsOfAllPlayers.AddRange(UnitManager.instance.GetAllUnitsOfPlayer(i));
        }

        foreach (Unit unit in unitsOfAllPlayers)
        {
            if (!objectiveZone.bounds.Contains(unit.gameObject.transform.position))
                return;
        }

        SetCompleted();
    }


}
