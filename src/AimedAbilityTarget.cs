/*
 * Base targeting widget for aimed abilities: a trigger collider that follows the mouse within a
 * square around the caster and collects the board tiles it overlaps. Setup places it on the
 * caster's grid position and fixes the bounds. FixedUpdate raycasts from the mouse and moves it
 * there. Trigger enter and exit add and remove tiles and tint their environment. Activate calls
 * TakeEffect, which subclasses override to act on the collected tiles. When the widget is
 * destroyed, the cursor comes back and the highlights it left are cleared.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AimedAbilityTarget : MonoBehaviour {
    [SerializeField] protected bool environmentHighlights;

    protected List<Tile> targetTiles;
    protected Bounds parentBounds;
    protected Vector3 aimPos;
    public Vector3 AimPos => aimPos;

    public virtual void Setup(int[] pos, int range, int layer) {
        gameObject.SetActive(true);
        gameObject.layer = layer;
        if (!GetComponent<Collider>()) {
            Destroy(this.gameObject);
        }
        Cursor.visible = false;

        this.targetTiles = new List<Tile>();
        // The third coordinate is scaled by 4 for height.
        Vector3Int gridPos = new Vector3Int(pos[0], pos[2]*4, pos[1]);
        print(gridPos);
        this.parentBounds = new Bounds();
        this.parentBounds.center = gridPos;
        // The bounds are range units wide in x and z but only one unit tall, so MoveTo ignores
        // hits more than half a unit above or below the caster's level. With range 5, the widget
        // can move 2.5 units to either side.
        this.parentBounds.size = new Vector3(range, 1, range);
        MoveTo(gridPos);
    }

    public virtual void Activate() {
        TakeEffect();
    }

    public virtual void TakeEffect() {

    }

    protected virtual void AimAt(Vector3 pos) {
        transform.LookAt(pos);
    }

    protected virtual void MoveTo(Vector3 pos) {
        // Positions outside the bounds are ignored, not clamped, so the widget stays at its last
        // valid spot.
        if (parentBounds.Contains(pos)) {
            GetComponent<Rigidbody>().MovePosition(pos);
        }
    }

    protected virtual void TargetTile(Tile tile) {
        this.targetTiles.Add(tile);
    }

    protected virtual void UntargetTile(Tile tile) {
        this.targetTiles.Remove(tile);
    }

    protected virtual void HighlightTile(Tile tile) {
        if (environmentHighlights) {
            if(tile.environment != null) {
                if (!tile.environment.isFloor) {
                    Renderer[] renderers = tile.environment.GetComponentsInChildren<Renderer>();
                    foreach (var m in renderers) {
                        // Red marks a targeted non-floor environment; the overload of
                        // ResetHighlights that takes a tile sets it back to black.
                        m.material.SetColor("_HighlightColor", Color.red);
                    }
                }
            }
        }
    }

    protected virtual void ResetHighlights() {

    }

    protected virtual void ResetHighlights(Tile tile) {
        if (environmentHighlights) {
            if (tile.environment != null) {
                if (!tile.environment.isFloor) {
                    Renderer[] renderers = tile.environment.GetComponentsInChildren<Renderer>();
                    foreach (var m in renderers) {
                        m.material.SetColor("_HighlightColor", Color.black);
                    }
                }
            }
        }
    }

    protected virtual void RayCastToMouse() {
        RaycastHit hit;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
            this.aimPos = hit.point;
            MoveTo(hit.point);
        }
    }

    protected void FixedUpdate() {
        RayCastToMouse();
    }

    /// <summary>
    /// Each tile still in the list gets both its environment tint and its board highlight cleared.
    /// </summary>
    protected void OnDestroy() {
        Cursor.visible = true;
        foreach (Tile t in this.targetTiles) {
            ResetHighlights(t);
            BoardHighlighting.ResetTileHighlight(t.coordinates);
        }
    }

    // References the tile underneath and calls TargetTile as well as HighlightTile.
    protected void OnTriggerEnter(Collider other) {
        if (other.gameObject.GetComponent<Tile>()) {
            Tile t = other.gameObject.GetComponent<Tile>();
            TargetTile(t);
            HighlightTile(t);
        }
    }

    // Analogue to the above method.
    protected void OnTriggerExit(Collider other) {
        if (other.gameObject.GetComponent<Tile>()) {
            Tile t = other.gameObject.GetComponent<Tile>();
            UntargetTile(t);
            ResetHighlights(t);
        }
    }
}
