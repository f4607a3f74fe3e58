/*
 * Networked visuals for units. It sits on the same object as the UnitManager it uses to look up
 * units. Each public static method sends an RPC to every client through Photon, buffered via the
 * server so that players who join later replay it. The matching private method finds the unit by
 * id and owner and shows a selection highlight or the disruptive-shot effect. SetFrenzyEffect and
 * SetInspireEffect run only on the local client and spawn effects with a TimedDestruct component
 * attached.
 */
using Photon.Pun;
using UnityEngine;

public class UnitHighlighting : MonoBehaviourPunCallbacks {

    [SerializeField] private UnitVFXContainer unitVFX;
    [SerializeField] private Color colorP1 = new Color(20, 200, 20);
    [SerializeField] private Color colorP2 = new Color(20, 20, 200);
    [SerializeField] private Color colorDefault = new Color(200, 20, 20);

    public static UnitHighlighting instance;
    private UnitManager unitManager;

    public void Awake() {
        if (!instance) {
            instance = this;
        }
        unitManager = GetComponent<UnitManager>();
    }

    [PunRPC]
    private void RpcSetSelectHighlight(UnitPackage unitpck, int playerNumber) {
        Unit unit = unitManager.GetUnit(unitpck.id, unitpck.owner);
        unit.ShowSelectionHighlight(true);
        IngameHUD.instance.SelectUnit(unit);
    }

    [PunRPC]
    private void RpcResetSelectHighlights(int playerNumber) {
        foreach (Unit u in unitManager.GetAllUnitsOfPlayer(playerNumber)) {
            // Units in a combo keep their board target; every unit's selection highlight is turned
            // off either way.
            if (!u.IsPerformingCombo) {
                BoardHighlighting.instance.DeleteTarget(u.type);
            }
            u.ShowSelectionHighlight(false);
        }
    }

    public static void SetSelectHighlight(UnitPackage unitpck, int playerNumber) {
        instance.photonView.RPC("RpcSetSelectHighlight", RpcTarget.AllBufferedViaServer, unitpck, playerNumber);
    }

    public static void ResetSelectHighlights(int playerNumber) {
        instance.photonView.RPC("RpcResetSelectHighlights", RpcTarget.AllBufferedViaServer, playerNumber);
    }

    [PunRPC]
    private void RpcSetDisruptiveShot(UnitPackage unitpck, float targetX, float targetZ) {
        Unit unit = unitManager.GetUnit(unitpck.id, unitpck.owner);
        unit.PlayVocal(VOCAL_CUE.GATING);
        // The unit turns toward the aimed point on the ground plane. The effect is placed at the
        // unit and faced toward that point at the unit's own height, so it never tilts.
        unit.SetLookRotation(new Vector2(targetX, targetZ));
        GameObject disruptiveShot = Instantiate(this.unitVFX.DisruptiveShot);
        disruptiveShot.transform.position = unit.transform.position;
        disruptiveShot.transform.LookAt(new Vector3(targetX, unit.transform.position.y, targetZ));
    }

    public static void SetDisruptiveShot(UnitPackage unitpck, float targetX, float targetZ) {
        instance.photonView.RPC("RpcSetDisruptiveShot", RpcTarget.AllBufferedViaServer, unitpck, targetX, targetZ);
    }

    public void SetFrenzyEffect(Unit ownUnit) {
        ownUnit.PlayVocal(VOCAL_CUE.ABILITY_01);
        GameObject frenzy = Instantiate(this.unitVFX.Buff_01);
        frenzy.transform.position = ownUnit.transform.position;
        frenzy.AddComponent<TimedDestruct>();
    }

    public void SetInspireEffect(Unit ownUnit, Unit[] targetUnits) {
        GameObject inspire = Instantiate(this.unitVFX.BuffInspire);
        inspire.transform.position = ownUnit.transform.position;
        inspire.AddComponent<TimedDestruct>();
        // A null target array is allowed; in that case only the caster's effect is spawned.
        if(targetUnits != null) {
            foreach (Unit targetUnit in targetUnits) {
                GameObject inspireSingle = Instantiate(this.unitVFX.BuffInspireSingle);
                inspireSingle.transform.position = targetUnit.transform.position;
                inspireSingle.AddComponent<TimedDestruct>();
            }
        }
        ownUnit.Cheer();
    }
}
