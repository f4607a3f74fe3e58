using UnityEngine;

public class TimedDestruct : MonoBehaviour
{
    [SerializeField]
    private float lifetime = 3f;

    /// <summary>
    /// Destroys the whole object this is on once the lifetime has passed.
    /// </summary>
    private void Start()
    {
        Destroy(gameObject, lifetime);
    }
}
