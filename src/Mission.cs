/*
 * Holds a level's objectives and four squad starting positions. CheckObjectives lets each
 * objective test itself, marks fulfilled ones on the HUD, and shows the end screen once every
 * objective is fulfilled. Additions and removals go through this class so the HUD is told as well.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Mission : MonoBehaviour
{
    [SerializeField]
    private List<Objective> objectives;

    [SerializeField]
    private Vector3Int[] squadStartingPoses = new Vector3Int[4];

    const int size = 4;

    public List<Objective> GetObjectives()
    {
        return objectives;
    }

    public Vector3Int[] GetStartingPoses()
    {
        return squadStartingPoses;
    }

    void OnValidate() // array size changes
    {
        // Editor validation: any other length is resized back to four, keeping the first entries
        // and padding with zero vectors.
        if (squadStartingPoses.Length != size)
        {
            Debug.LogWarning("Don't change the field's array size!");
            Array.Resize(ref squadStartingPoses, size);
        }
    }

    private void Awake()
    {
        if (objectives == null)
        {
            objectives = new List<Objective>();
            Debug.LogWarning("No Objectives found in Mission List");
        }
    }

    public bool CheckObjectives()
    {
        for (int i = 0; i < objectives.Count; i++)
        {
            objectives[i].CheckObjective();

            if (objectives[i].Fulfilled)
            {
                // The HUD receives the objective's position in this list.
                IngameHUD.instance.UpdateObjective(i, true);
            }
        }

        // An empty list passes this loop, so a mission with no objectives shows the end screen on
        // the first check.
        foreach (Objective objective in objectives)
        {
            if (objective.Fulfilled == false)
            {
                return false;
            }
        }
        IngameHUD.instance.ShowEndScreen(true);

        return true;
    }

    public void AddObjective(Objective newObjective)
    {
        objectives.Add(newObjective);
        IngameHUD.instance.AddObjective(newObjective);
    }

    public void RemoveObjective(Objective objective)
    {
        objectives.Remove(objective);
        IngameHUD.instance.RemoveObjective(objective);
    }
}
