using UnityEngine;

public class ObjectiveKill : Objective
{
    int enemies;

    /// <summary>
    /// Counts the enemies registered on the board; the UnitManager runs it once the level's
    /// enemies are all registered.
    /// </summary>
    public void Setup()
    {
        enemies = UnitManager.instance.GetAllEnemyUnits().Count;
    }

    public void EnemySummoned()
    {
        enemies++;
    }

    public void EnemyKilled()
    {
        enemies--;
    }

    public override void CheckObjective()
    {
        // Completes once every counted enemy is down.
        if (enemies <= 0)
            SetCompleted();
    }
}
