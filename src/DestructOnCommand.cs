/*
 * Removes its whole GameObject from the scene whenever Destruct is called.
 */
using UnityEngine;

public class DestructOnCommand : MonoBehaviour
{

    public void Destruct()
    {
        Destroy(gameObject);
    }
}
