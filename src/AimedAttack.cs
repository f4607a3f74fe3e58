/*
 * The damage widget for the destruction ability. When activated, it hits each distinct environment
 * under its trigger once. Setup works like the base version but also stores the damage and leaves
 * the cursor visible.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class AimedAttack : AimedAbilityTarget {
    private int damage;

    public void Setup(int[] pos, int range, int damage, int layer) {
        gameObject.SetActive(true);
        gameObject.layer = layer;
        if (!GetComponent<Collider>()) {
            Destroy(this.gameObject);
        }

        this.targetTiles = new List<Tile>();
        Vector3Int gridPos = new Vector3Int(pos[0], pos[2]*4, pos[1]);
        this.parentBounds = new Bounds();
        this.parentBounds.center = gridPos;
        this.parentBounds.size = new Vector3(range, 1, range);
        MoveTo(gridPos);
        this.damage = damage;
    }

    public override void TakeEffect() {
        // Remove duplicate Environments first
        HashSet<Environment> envSet = new HashSet<Environment>();
        List<Tile> uniqueTargetTiles = new List<Tile>();
        foreach (Tile t in this.targetTiles) {
            // An environment that covers several tiles is damaged only once. HashSet.Add returns
            // false for an environment already seen, so only its first tile is kept. Tiles without
            // an environment are skipped.
            if (t.environment != null && envSet.Add(t.environment)) {
                uniqueTargetTiles.Add(t);
            }
        }
        foreach (Tile t in uniqueTargetTiles) {
            UnitManager.instance.DamageEnvironment(t, this.damage);
        }
    }

    protected override void AimAt(Vector3 pos) {
        transform.LookAt(pos);
    }

    protected override void MoveTo(Vector3 pos) {
        if (parentBounds.Contains(pos)) {
            GetComponent<Rigidbody>().MovePosition(pos);
        }
    }
}
