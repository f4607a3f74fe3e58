/*
 * An asset of public, writable prefab references for tile effects. They cover the active-unit
 * marker, the pieces of the movement-range outline, movement, jump and cover markers, hover and
 * click feedback, attack range, tile lifting, four kinds of ping, and the cover preview.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "New TileVFXContainer", menuName = "Resolve/Containers/TileVFXContainer")]
public class TileVFXContainer : ScriptableObject
{
    public GameObject ActiveUnitVFX;

    public GameObject MovementRangeCornerSingle;
    public GameObject MovementRangeCornerDouble;
    public GameObject MovementRangeCurve;
    public GameObject MovementRangeLine;
    public GameObject MovementRangeSingle;

    public GameObject MovementTargetVFX;
    public GameObject MovementLineVFX;
    public GameObject JumpUpVFX;
    public GameObject JumpDownVFX;
    public GameObject LowCoverVFX;
    public GameObject HighCoverVFX;

    public GameObject UnitHoverVFX;
    public GameObject TargetHoverVFX;
    public GameObject MouseClickVFX;

    public GameObject AttackRangeVFX;
    public GameObject LiftingTileVFX;

    public GameObject PingDanger;
    public GameObject PingGo;
    public GameObject PingCoop;
    public GameObject PingAttack;

    public GameObject CoverPreviewVFX;
}
