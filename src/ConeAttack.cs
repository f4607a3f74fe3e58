using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class ConeAttack : AimedAbilityTarget {
    private int damage;

    public void Setup(int[] pos, int range, int damage, int layer) {
        gameObject.SetActive(true);
        gameObject.layer = layer;
        if (!GetComponent<Collider>()) {
            Destroy(this.gameObject);
        }
        Cursor.visible = false;

        this.targetTiles = new List<Tile>();
        // Half a unit up; the range is not used, because the cone never moves.
        Vector3 gridPos = new Vector3(pos[0] , pos[2]*4 + 0.5f, pos[1]);

        GetComponent<Rigidbody>().MovePosition(gridPos) ;
        this.damage = damage;
    }

    public override void TakeEffect() {
        // Remove duplicate Environments first
        HashSet<Environment> envSet = new HashSet<Environment>();
        List<Tile> uniqueTargetTiles = new List<Tile>();
        foreach (Tile t in this.targetTiles) {
            if (t.environment != null) {
                if (envSet.Add(t.environment)) {
                    uniqueTargetTiles.Add(t); 
                }
                // Fix faulty highlight
                ResetHighlights(t); 
            }
        }
        foreach (Tile t in uniqueTargetTiles) { 
            UnitManager.instance.DamageEnvironment(t, this.damage);
        }
    }

    protected override void AimAt(Vector3 pos) {
        transform.LookAt(pos, Vector3.up);
        // Lock the rotation on the x and z axes to avoid the cone from tilting
        transform.rotation = new Quaternion(0, transform.rotation.y, 0, transform.rotation.w);
    }

    protected override void RayCastToMouse() {
        RaycastHit hit;

        if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit)) {
            // Ensure the ray hits something
            this.aimPos = hit.point;
            AimAt(hit.point);
        }
    }

    protected override void MoveTo(Vector3 pos) {
        // Prevent the ConeAttack from being moved by the mouse position
        return;
    }
}
