using UnityEngine;

public class ObjectiveKill : Objective
{
    int enemies;

    void Setup()
    {

    }

    public void EnemyKilled()
    {
        enemies--;
    }

    public override void CheckObjective()
    {
        // Starts at zero, so it completes on the first check unless set elsewhere.
        if (enemies <= 0)
            SetCompleted();
    }
}
