/*
 * An environment piece that cannot be destroyed. When hacked, it unlocks and opens each linked
 * door, then asks the mission to check its objectives again.
 */
using UnityEngine;

public class AccessPoint : Environment
{
    [SerializeField] private Door[] targetDoors;

    private bool isHacked = false;
    public bool IsHacked => isHacked;

    void Start()
    {
        this.Destructible = false;
    }

    public void OpenDoors() {
        this.isHacked = true;
        foreach (Door door in targetDoors) {
            door.UnlockDoor();
            door.OpenDoor();
        }
        FindObjectOfType<Mission>().CheckObjectives();
    }
}
