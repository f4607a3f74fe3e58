/*
 * Board scenery piece that can be rotated a quarter turn, report its bounds, move its whole
 * hierarchy between two layers, and take damage when destructible. When health reaches zero it
 * spawns an optional rubble prefab under the same parent, has each of its tiles update, and
 * destroys itself. The rotated flag links RotateEnvironment to GetBounds, which swaps the custom
 * size's x and z while rotated.
 */
using System;
using UnityEngine;

public class Environment : MonoBehaviour
{
    [SerializeField]
    private GameObject destroyedEnvironmentPrefab;

    public Tile[] tiles;

    [SerializeField]
    private bool destructible;

    public bool Destructible { get { return destructible; } set { destructible = value; } }

    [SerializeField]
    public int height;
    [SerializeField]
    public Vector3 customSize = Vector3.one;

    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField, HideInInspector]
    public bool rotated;

    [SerializeField]
    private int health;

    [SerializeField]
    public bool isFloor;

    public int Health()
    {
        return health;
    }
    /// <summary>
    /// Layer the object starts on, captured in Awake; SetVisibility puts the hierarchy four layers
    /// above it when visible and back on it otherwise.
    /// </summary>
    int baseLayer;

    void Awake()
    {
        if (meshRenderer == null && GetComponent<MeshRenderer>())
            meshRenderer = GetComponent<MeshRenderer>();

        baseLayer = gameObject.layer;

    }

    void SetVisibilityRecursively(GameObject obj, bool isVisible)
    {
        if (null == obj)
        {
            return;
        }

        if (isVisible)
            obj.layer = baseLayer + 4;
        else
            obj.layer = baseLayer;


        // Every child at any depth gets the layer derived from this object's base layer, not from
        // its own.
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            SetVisibilityRecursively(child.gameObject, isVisible);
        }
    }

    void SetRenderColors(GameObject obj, bool isVisible)
    {
        if (obj.GetComponent<Renderer>())
        {
            if (!isVisible)
            {
                obj.GetComponent<Renderer>().material.SetColor("_Color", Color.gray);
                obj.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.gray);
            }
            else if (isVisible)
            {
                obj.GetComponent<Renderer>().material.SetColor("_Color", Color.white);
                obj.GetComponent<Renderer>().material.SetColor("_EmissionColor", Color.white);
            }
        }
    }

    public void SetVisibility(bool isVisible)
    {
        SetVisibilityRecursively(gameObject, isVisible);
    }

    public void RotateEnvironment()
    {
        if (rotated)
        {
            gameObject.transform.rotation = Quaternion.identity;
            rotated = false;
        }
        else
        {
            gameObject.transform.rotation = Quaternion.Euler(0, 90, 0);
            rotated = true;
        }
    }

    public Bounds GetBounds()
    {
        if (meshRenderer == null && GetComponent<MeshRenderer>())
            meshRenderer = GetComponent<MeshRenderer>();

        Bounds meshBounds = new Bounds();

        if (meshRenderer != null)
        {
            meshBounds = meshRenderer.bounds;
        }
        else
        {
            meshBounds.center = transform.position;
            // Without a mesh renderer the box comes from customSize centred on the transform, with
            // x and z swapped while rotated by 90 degrees.
            if (!rotated)
                meshBounds.size = new Vector3(customSize.x, customSize.y, customSize.z);
            else
                meshBounds.size = new Vector3(customSize.z, customSize.y, customSize.x);

        }

        // Shrinks each axis by one and clamps at zero: a rotated customSize of (3,1,2) becomes
        // (2,1,3) and then (1,0,2), and the default (1,1,1) gives a zero-size box.
        meshBounds.size -= Vector3.one;
        meshBounds.size = new Vector3(Mathf.Max(meshBounds.size.x, 0), Mathf.Max(meshBounds.size.y, 0), Mathf.Max(meshBounds.size.z, 0));

        return meshBounds;

    }

    /// <summary>
    /// Non-destructible pieces ignore damage with no hit effect; the result is true only on the hit
    /// that destroys the piece. Health 5 hit for 3 leaves 2 and returns false; a further hit for 2
    /// destroys it and returns true.
    /// </summary>
    public bool TakeDamage(int damage)
    {
        if (!destructible) return false;
        BoardHighlighting.instance.SetEnvironmentHitEffect(transform.position);
        health -= damage;
        if (health <= 0)
        {
            SpawnRubble();

            // Destroy takes effect after the current frame's update, so the object still exists
            // while its tiles update.
            foreach (Tile tile in tiles)
                tile.UpdateTile();

            Destroy(gameObject);
            return true;
        }
        return false;
    }

    public void SpawnRubble()
    {
        if (destroyedEnvironmentPrefab != null)
        {
            Instantiate(destroyedEnvironmentPrefab, transform.position, Quaternion.identity, transform.parent);
        }
    }
}
