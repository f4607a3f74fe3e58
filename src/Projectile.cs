/*
 * Moves an object toward a fixed point and tells the firing unit when it arrives; nothing moves
 * until Setup is called.
 */
using UnityEngine;

public class Projectile : MonoBehaviour
{

    [SerializeField] private float speed = 10f;
    private bool flying = false;
    private Unit owner;
    private Vector3 targetPos;

    public void Setup(Vector3 targetPos, Unit owner)
    {
        this.targetPos = targetPos;
        this.owner = owner;
        flying = true;
        // The object is removed after six seconds even if it never arrives.
        Destroy(gameObject, 6f);
    }

    void Update()
    {
        if (flying)
        {
            // The step is scaled by frame time, so speed is in units per second.
            transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
            // MoveTowards lands exactly on the target, so this equality holds on arrival.
            if (transform.position == targetPos)
            {
                flying = false;
                owner.ProjectileHit();
            }
        }
    }

}
