using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One board cell at (x, y, level), placed at world (x, level * 4, y). Holds what stands on it,
/// its height for cover and walking, the pathfinding costs and the highlight effects shown on it.
/// </summary>
[RequireComponent(typeof(BoxCollider))]
public class Tile : MonoBehaviour
{
    // Seen tiles move to this layer or above; Unit.CheckVisibility tests for it.
    public const int visibleLayer = 13;

    public int[] coordinates;
    public Unit unit;
    public Environment environment;
    public bool isLift;
    public bool isHidden;

    [System.NonSerialized] public int gCost;
    [System.NonSerialized] public int hCost;
    [System.NonSerialized] public Tile parent;

    public int fCost
    {
        get { return gCost + hCost; }
    }

    private int height;
    public int Height
    {
        get { return height; }
        set { height = value; }
    }

    public int BaseHeight
    {
        get { return coordinates[2] * 4; }
    }

    // The floor piece under the tile, kept so the tile falls back to it when what stood on it is
    // destroyed.
    private Environment floor;
    private int baseLayer;

    private GameObject liftEffect;
    private GameObject activeUnitEffect;
    private List<GameObject> coverEffects = new List<GameObject>();

    void Awake()
    {
        baseLayer = gameObject.layer;
    }

    /// <summary>
    /// Free of units, not hidden and with nothing raised on it.
    /// </summary>
    public bool isWalkable()
    {
        return unit == null && !isHidden && Height == BaseHeight;
    }

    /// <summary>
    /// Called by Board when it links an Environment under whose bounds the tile lies. A floor piece
    /// gives the tile ground; anything else stands on it and raises it (a closed door by 3).
    /// </summary>
    internal void LinkEnvironment(Environment env)
    {
        if (env.isFloor)
        {
            floor = env;
            if (environment == null)
                environment = env;
        }
        else
        {
            environment = env;
        }
        Height = BaseHeight + GetRaise(environment);
    }

    /// <summary>
    /// Refreshes the tile after an environment on it was destroyed: it falls back to its floor and
    /// its base height.
    /// </summary>
    public void UpdateTile()
    {
        if (environment != null && environment.Destructible && environment.Health() <= 0)
            environment = null;
        if (floor != null && floor.Destructible && floor.Health() <= 0)
            floor = null;
        if (environment == null)
            environment = floor;

        Height = BaseHeight + GetRaise(environment);
    }

    private static int GetRaise(Environment env)
    {
        if (env == null || env.isFloor)
            return 0;
        if (env is Door)
            return 3;
        return env.height;
    }

    /// <summary>
    /// Fog of war: a seen tile moves to the visible layer, an unseen one back to its own layer.
    /// </summary>
    public void SetVisibility(bool isVisible)
    {
        if (isVisible)
            gameObject.layer = Mathf.Max(baseLayer, visibleLayer);
        else
            gameObject.layer = baseLayer;
    }

    public void ShowAndEnable()
    {
        isHidden = false;
        SetShown(true);
    }

    public void HideAndDisable()
    {
        isHidden = true;
        SetShown(false);
    }

    private void SetShown(bool shown)
    {
        if (GetComponent<Renderer>())
            GetComponent<Renderer>().enabled = shown;
        if (GetComponent<Collider>())
            GetComponent<Collider>().enabled = shown;
    }

    #region Effects
    public void SetLiftEffect(GameObject effectPrefab)
    {
        if (liftEffect != null || effectPrefab == null)
            return;

        // The marker sits on top of whatever the lift tile holds.
        liftEffect = Instantiate(effectPrefab, transform);
        liftEffect.transform.position = transform.position + new Vector3(0, Height - BaseHeight, 0);
    }

    public void HideLiftEffect()
    {
        if (liftEffect != null)
            Destroy(liftEffect);
        liftEffect = null;
    }

    /// <summary>
    /// Shows a cover marker on the edge towards the covering neighbour, facing it.
    /// </summary>
    public void SetCoverEffect(GameObject effectPrefab, Color color, Tile neighbour)
    {
        if (effectPrefab == null || neighbour == null)
            return;

        GameObject effect = Instantiate(effectPrefab, transform);
        Vector3 toNeighbour = neighbour.transform.position - transform.position;
        toNeighbour.y = 0;
        effect.transform.position = transform.position + toNeighbour / 2;
        effect.transform.LookAt(new Vector3(neighbour.transform.position.x, effect.transform.position.y, neighbour.transform.position.z));
        SetEffectColor(effect, color);
        coverEffects.Add(effect);
    }

    public void HideCoverEffects()
    {
        foreach (GameObject effect in coverEffects)
        {
            if (effect != null)
                Destroy(effect);
        }
        coverEffects.Clear();
    }

    public void SetActiveUnitEffect(GameObject effectPrefab, Color color)
    {
        if (effectPrefab == null)
            return;

        if (activeUnitEffect != null)
            Destroy(activeUnitEffect);

        activeUnitEffect = Instantiate(effectPrefab, transform);
        activeUnitEffect.transform.position = transform.position;
        SetEffectColor(activeUnitEffect, color);
    }

    public void HideAllEffects()
    {
        HideCoverEffects();
        HideLiftEffect();
        if (activeUnitEffect != null)
            Destroy(activeUnitEffect);
        activeUnitEffect = null;
    }

    private void SetEffectColor(GameObject effect, Color color)
    {
        foreach (Renderer renderer in effect.GetComponentsInChildren<Renderer>())
        {
            renderer.material.SetColor("_Color", color);
        }
    }
    #endregion

    #region Mouse
    void OnMouseEnter()
    {
        IngamePlayer player = GameManager.GetLocalPlayerInstance();
        if (player != null)
            player.EnterHoverTile(this);
    }

    void OnMouseExit()
    {
        IngamePlayer player = GameManager.GetLocalPlayerInstance();
        if (player != null)
            player.ExitHoverTile(this);
    }

    void OnMouseOver()
    {
        IngamePlayer player = GameManager.GetLocalPlayerInstance();
        if (player == null)
            return;

        // Left click moves or selects, right click confirms an ability target.
        if (Input.GetMouseButtonDown(0))
            player.ClickTile(this);
        else if (Input.GetMouseButtonDown(1))
            player.ClickTileSecondary(this);
    }
    #endregion
}
