/*
 * A bridge-building version of the targeting widget. It snaps to the tile under the mouse and only
 * collects empty tiles inside its bounds. Whenever a tile enters or leaves, all preview pieces are
 * destroyed and one preview is spawned for each collected tile. TakeEffect passes the list to the
 * unit and creates bridge tiles only if the unit accepts it. Destruct removes the previews and the
 * widget together.
 */
using System.Collections.Generic;
using UnityEngine;

public class AimedAbilityTargetBridge : AimedAbilityTarget {
    [SerializeField] private List<GameObject> highlights = new List<GameObject>();
    public GameObject BridgePreviewPrefab;

    protected override void TargetTile(Tile tile) {
       // Tiles that have an environment or lie outside the bounds are not collected, but the
       // previews are still rebuilt.
       if(tile.environment == null && parentBounds.Contains(tile.transform.position)) {
            this.targetTiles.Add(tile);
       }  
       HighlightTile(tile);
    }

    // The previews are rebuilt without the tile left, so its piece goes with it.
    protected override void UntargetTile(Tile tile) {
        base.UntargetTile(tile);
        HighlightTile(tile);
    }


    protected void MoveTo(Tile tile) {
        if (parentBounds.Contains(tile.transform.position) && tile.environment == null) {
            GetComponent<Rigidbody>().MovePosition(tile.transform.position);
        }
    }

    public void TakeEffect(LilithUnit unit) {
        if (unit.AddBridge(this.targetTiles)) {
            foreach (Tile t in this.targetTiles) {
                UnitManager.instance.CreateBridgeTile(unit, t);
            }
        }
    }

    protected override void HighlightTile(Tile tile) {
        if (BridgePreviewPrefab == null) {
            return;
        }
        ResetHighlights();
        // ResetHighlights destroys the old previews before the list is replaced, so no preview
        // piece is left behind.
        this.highlights = new List<GameObject>();

        foreach (Tile t in this.targetTiles) {
            Vector3 pos = t.transform.position;
            this.highlights.Add(Instantiate(BridgePreviewPrefab, pos, Quaternion.identity));
        }
    }

    protected override void ResetHighlights() {
        foreach(GameObject g in this.highlights) {
            Destroy(g);
        }
    }

    public void Destruct() {
        ResetHighlights();
        Destroy(this.gameObject);
    }

    protected override void RayCastToMouse() {
        RaycastHit hit;

        // Only a hit on a tile moves the widget; a hit on anything else leaves the widget and
        // aimPos unchanged.
        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit) && hit.collider.gameObject.GetComponent<Tile>()) {
            this.aimPos = hit.point;
            MoveTo(hit.collider.gameObject.GetComponent<Tile>());
        }
    }
}
