/*
 * A cover ability stored as an asset. Hovering over an empty floor tile shows a cover preview.
 * Clicking creates cover there at the configured level, starts both the cooldown and the duration,
 * refreshes the action bar and resets. When the duration ends, the tile's height is set to the
 * level value.
 */
using UnityEngine;


[CreateAssetMenu(fileName = "CreateCoverAbility", menuName = "Custom Abilities/CreateCoverAbility")]
public class CreateCoverAbility : CustomAbility, IAbility {
    [SerializeField] private GameObject coverPrefab;
    [SerializeField] private GameObject coverPreviewPrefab;
    [SerializeField] private float offsetY = 0.5f;

    [SerializeField] private int level = 2;
    private Tile coverTile;

    public override bool Prepare(Unit ownUnit) {
        if (!base.Prepare(ownUnit)) {
            return false;
        }
        if (currentCooldown <= 0) {
            ownUnit.isWaitingForInput = true;
            Debug.Log("preparing cover");
        }
        return true;
    }

    public override void Reset(Unit ownUnit) {
        base.Reset(ownUnit);
        ownUnit.isWaitingForInput = false;
        BoardHighlighting.instance.ResetCoverPreview();
    }

    public override void SetHover(Tile tile, Unit ownUnit) {
        // The preview appears only on floor tiles with no unit on them; any other tile clears it.
        if (tile.unit == null && tile.environment != null && tile.environment.isFloor) {
            BoardHighlighting.instance.SetCoverPreview(tile);
        }
        else {
            BoardHighlighting.instance.ResetCoverPreview();
        }
    }

    public override bool SetInput(Unit ownUnit, Tile tile) {
        if (!base.SetInput(ownUnit, tile)) {
            return false;
        }
        UnitManager.instance.CreateCover(ownUnit, tile, this.level);
        this.coverTile = tile;
        currentCooldown = cooldown;
        currentDuration = duration;
        IngameHUD.instance.SetActionBar(ownUnit);
        Reset(ownUnit);
        return true;
    }

    public override void OnDurationEnd() {
        if (this.coverTile != null) {
            // The tile is stored in SetInput. If the ability was never used, it is null and
            // nothing changes.
            this.coverTile.Height = this.level;
        }
    }
}
