/*
 * Level event started when a unit enters its trigger collider; enemies never start it, and with
 * hasToBeOwnUnit only units owned by the local player do. Later entries do nothing once it has
 * started.
 */
using UnityEngine;

public class LevelEventTriggered : LevelEvent
{
    public bool hasToBeOwnUnit;

    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.GetComponent<Unit>())
        {
            if (hasToBeOwnUnit && other.gameObject.GetComponent<Unit>().owner != GameManager.GetLocalPlayerInstance().playerNumber)
                return;

            if (other.gameObject.GetComponent<Enemy>())
                return;

            TriggerEvent();
        }
    }
}
