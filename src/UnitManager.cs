/*
 * Keeps the scene's units in three owner lists (owner 1, owner 2, and unitlistKI for every other
 * owner) and sends every change to them through Photon RPCs so that all clients apply it the same
 * way. Public wrappers take Unit and Tile objects and send a UnitPackage plus tile coordinates.
 * The matching Rpc handlers turn these back into objects with GetUnit and
 * Board.GetTileAtCoordinate, then call into the unit or its abilities. Spawned units take ids from
 * currentUnitID, which every client advances in RpcSpawnUnit. Level enemies register themselves
 * and get ids from currentEnemyID, which the master client hands out. Awake must run before
 * enemies register, because it sets the static instance and counts how many enemies to expect.
 */
using Photon.Pun;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// IPunObservable makes Photon call OnPhotonSerializeView on this view, which is how currentUnitID
/// is streamed between clients.
/// </summary>
public class UnitManager : MonoBehaviourPunCallbacks, IPunObservable
{

    //List for each team:

    [SerializeField]
    private List<Unit> unitlistP1;
    /// <summary>
    /// Units of owner 2. GetAllUnitsOfPlayer returns this list object itself, so callers that
    /// change the result change this list.
    /// </summary>
    [SerializeField]
    private List<Unit> unitlistP2;
    /// <summary>
    /// Holds every unit whose owner is neither 1 nor 2: level enemies from AddMeToKIList, summoned
    /// enemies, and units spawned for other player numbers. Its count is compared with totalEnemies
    /// to tell when all level enemies have registered.
    /// </summary>
    [SerializeField]
    private List<Unit> unitlistKI;
    /// <summary>
    /// Id for the next spawned unit. RpcSpawnUnit hands it to Setup and then increments it, so the
    /// first spawn gets 1 and the second gets 2.
    /// </summary>
    [SerializeField]
    private int currentUnitID = 1;
    /// <summary>
    /// Incremented before each use, so the first registered enemy gets id 9 and the next gets 10.
    /// </summary>
    private int currentEnemyID = 8;

    /// <summary>
    /// AddEnemyToSight keeps this free of duplicates. RpcRegisterSummondedEnemy adds to it without
    /// that check.
    /// </summary>
    private List<Unit> enemiesInSight = new List<Unit>();
    /// <summary>
    /// Awake assigns this only while it is still unset, so the first UnitManager to wake stays the
    /// instance.
    /// </summary>
    public static UnitManager instance;
    [SerializeField]
    private static Vector3 spawnOffset= new Vector3(0,1,0);
    /// <summary>
    /// Set in Awake from the number of direct child transforms. AddMeToKIList and
    /// SetupEnemyIDRoutine wait for unitlistKI to reach it.
    /// </summary>
    private int totalEnemies = 0;
    /// <summary>
    /// Makes sure ObjectiveKill.Setup runs only once, when unitlistKI first reaches totalEnemies.
    /// </summary>
    private bool enemiesInitialized;

    public List<Unit> GetEnemiesInSight()
    {
        // Returns the live list, not a copy.
        return enemiesInSight;
    }

    public int GetCurrentUnitID()
    {
        // This is the id the next RpcSpawnUnit will hand out on this client.
        return currentUnitID;
    }

    public static int GetUnitTargetId(UNIT_TYPE unitType)
    {
        // The four ally types map to 0 through 3. Any other type logs a warning and returns 0, the
        // same value as TYRONE.
        switch (unitType)
        {
            case UNIT_TYPE.TYRONE:
                return 0;
            case UNIT_TYPE.GIDEON:
                return 1;
            case UNIT_TYPE.LILITH:
                return 2;
            case UNIT_TYPE.NATHAN:
                return 3;
            default:
                Debug.LogWarning("Attention: only for alies, or u have wrong type");
                return 0;
        }
    }

    [PunRPC]
    void RpcSendCommand(UnitPackage unitpck, bool takingAction)
    {
        // Sets receivedCommand and then sets the Enemy component's acting flag to takingAction.
        // This is the handler that SendCommand reaches on every client.
        Unit unitAtCoord = GetUnit(unitpck.id, unitpck.owner);
        unitAtCoord.receivedCommand = true;
        if (takingAction)
        { 
            unitAtCoord.GetComponent<Enemy>().SetActing(true);
        }else {
            unitAtCoord.GetComponent<Enemy>().SetActing(false);
        }
    }

    /// <summary>
    /// Runs when a player ends their turn. Each unit of that player whose turn is still active
    /// calls SetInput on its third ability, with itself as both user and target.
    /// </summary>
    public void OnPlayerEndTurn(int playernumber)
    {
        //move idle unit to neutral position
        List<Unit> unitsToMove = GetAllUnitsOfPlayer(playernumber);
        foreach (Unit unit in unitsToMove)
        {
            // Enemy units and units that have already finished their turn are left untouched.
            if (unit is Enemy || !unit.IsTurnActive) continue;
            unit.abilities[2].SetInput(unit, unit);
        }
    }
    public void SendCommand(Unit unit, bool action)
    {
        // AllBufferedViaServer sends this to the caller as well, through the server, and keeps it
        // buffered so that clients joining later replay it.
        photonView.RPC("RpcSendCommand", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), action);
    }

    public void AddTileVision(Tile tile)
    {
        tile.SetVisibility(true);

    }

    /// <summary>
    /// Adds the enemy only if it is not listed yet.
    /// </summary>
    public void AddEnemyToSight(Unit enemy)
    {
        if (!enemiesInSight.Contains(enemy))
        {
            enemiesInSight.Add(enemy);
        }
    }

    /// <summary>
    /// Removes the unit and, once no enemy is left in sight, turns off the battle state and
    /// switches to the exploration music.
    /// </summary>
    public void RemoveEnemyFromSight(Unit unit)
    {
        enemiesInSight.Remove(unit);
        // The check also runs when the unit was not in the list, so a call while the list is
        // already empty still resets the battle state.
        if (enemiesInSight.Count <= 0)
        {
            GameManager.Instance.battleState = false;
            AudioManager.instance.PlayMusic(MUSIC_CUE.EXPLORE);
        }
    }

    public void UpdateSquadVision()
    {

        // Every unit of players 1 through PlayerCount re-runs its own visibility check.
        foreach (Unit unit in GetAllPlayerUnits())
        {
            unit.CheckVisibility();
        }
    }

    //Service for All Units In A Range Of One Unit (useful for attack range, or ability range!)
    List<Unit> GetAllUnitsInRange(int[] startCoords, int range)
    {
        List<Unit> visibleUnits = new List<Unit>();
        // Board provides every tile within a square 2D area around startCoords. Every occupant of
        // those tiles is collected, whatever team it is on.
        List<Tile> outsightTiles = Board.GetAllTilesInSquareRange2D(startCoords, range);
        foreach (Tile tile in outsightTiles)
        {
            if (!(tile.unit == null)) visibleUnits.Add(tile.unit);
        }
        return visibleUnits;
    }

    public List<Unit> GetAllPlayerUnits()
    {
        List<Unit> playerUnits = new List<Unit>();
        // Player numbers start at 1. With PlayerCount 2 the result is owner 1's units followed by
        // owner 2's, built as a new list on every call.
        for (int i = 1; i <= GameManager.PlayerCount; i++)
        {
            playerUnits.AddRange(GetAllUnitsOfPlayer(i));
        }
        return playerUnits;
    }

    public void CheckUnitTurns(Unit ownUnit)
    {
        int playerNumber = ownUnit.owner;
        // Only the local player's own non-enemy units go on. A unit that still has its turn active
        // stops here without changing the selection.
        if (ownUnit.type == UNIT_TYPE.ENEMY || ownUnit.owner != GameManager.GetLocalPlayerInstance().playerNumber) return;
        // The unit's turn is over, so all of the owner's units are deselected before a new one is
        // picked.
        if (!ownUnit.IsTurnActive) GameManager.GetPlayerInstance(playerNumber).DeselectAllOwnUnits();
        else return;
        List<Unit> ownUnits = GetAllUnitsOfPlayer(ownUnit.owner);
        foreach (Unit unit in ownUnits)
        {

            // The first unit in list order that still has its turn active gets selected, and the
            // method returns. If none is found, control falls through to tell TurnManager that
            // this owner is done.
            if (unit.IsTurnActive)
            {
                GameManager.GetPlayerInstance(ownUnit.owner).SelectUnit(unit);
                return;
            }
        }
        //Notify TurnManager that all units have ended their Turn!
        TurnManager.instance.CheckinToEndTurn(ownUnit.owner);
    }

    #region Networking
    public void Awake()
    {
        // The first UnitManager to wake becomes the instance, and later ones leave it alone.
        if (!instance) instance = this;
        // Counts only direct children, which is the number of enemies the level expects. Units
        // that RpcSpawnUnit later parents here are created after Awake and are not counted.
        foreach (Transform child in gameObject.transform)
        {
            totalEnemies++;
        }
    }

    /// <summary>
    /// Synchronize the UnitID Between the Clients ( only relevant for spawning )
    /// </summary>
    /// <param name="stream"></param>
    /// <param name="info"></param>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        // The owner of the view writes its counter, and other clients overwrite theirs with the
        // received value.
        if (stream.IsWriting)
        {
            stream.SendNext(currentUnitID);
        }
        else
        {
            currentUnitID = (int)stream.ReceiveNext();
        }
    }

    /// <summary>
    /// Spawns up to ammount units at random coordinates anywhere on the board for the given player.
    /// They are spawned as UNIT_TYPE.ENEMY, which RpcSpawnUnit maps to the Dummy prefab.
    /// </summary>
    public void SpawnDummys(int playernumber, int ammount)
    {

        int width = Board.xSize;
        int height = Board.ySize;
        int depth = Board.zSize;

        for (int i = 0; i < ammount; i++)
        {
            // The coordinates are rolled once, on the caller, and sent in the RPC so that all
            // clients spawn at the same spot. If the roll lands on an occupied tile, RpcSpawnUnit
            // skips that spawn, so fewer than ammount units can appear.
            int[] coords = { UnityEngine.Random.Range(0, width), UnityEngine.Random.Range(0, height), UnityEngine.Random.Range(0, depth) };
            photonView.RPC("RpcSpawnUnit", RpcTarget.AllBufferedViaServer, coords, playernumber, UNIT_TYPE.ENEMY);
        }
    }
    /// <summary>
    /// Only sends the request. The unit is created in RpcSpawnUnit on every client, the caller
    /// included.
    /// </summary>
    public void SpawnUnit(int[] coords, int playernumber, UNIT_TYPE type)
    {
        photonView.RPC("RpcSpawnUnit", RpcTarget.AllBufferedViaServer, coords, playernumber, type);
    }


    /// <summary>
    /// RPC Information: Move a unit on a Path 
    /// </summary>
    /// <param name="unit"></param>
    /// <param name="tile"></param>
    public void MoveUnitToTile(Unit unit, Tile tile)
    {

        // On a rejected move, an Enemy is still sent SendCommand with false, so every client marks
        // its command as received and clears its acting flag.
        if (unit == null || tile == null || unit.reachableTiles == null)
        {
            if (unit is Enemy)
            {
                SendCommand(unit, false);
            }
            return;
        }
        // A move is rejected if the unit is already moving, the tile cannot be walked on, or the
        // tile is not among the unit's reachable tiles.
        if (unit.isMoving || !tile.isWalkable() || !unit.reachableTiles.Contains(tile))
        {
            if (unit is Enemy)
            {
                SendCommand(unit, false);
            }
            return;
        }
        // Only the coordinates travel over the network. Each client looks up its own Tile and
        // works out the path in RpcMoveUnitToTile.
        photonView.RPC("RpcMoveUnitToTile", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), tile.coordinates);
    }
    /// <summary>
    /// RPC Intessesting: A Ability Button HAs BEEN PRESSED ( Attack == ability 1 )
    /// </summary>
    /// <param name="ownUnit"></param>
    /// <param name="index"></param>
    public void PrepareAbility(Unit ownUnit, int index)
    {
        // index is 1-based, so the valid range is 1 to abilities.Length. For example, index 1
        // prepares abilities[0], and 0 or any value above the length is rejected with a warning.
        if (ownUnit.abilities == null || index <= 0 || index > ownUnit.abilities.Length)
        {
            Debug.LogWarning("ability of the unit is null, or u trigger a wrong index");
            return;
        }
        else
        {
            // A single null entry in the array stops the whole call.
            foreach (CustomAbility ab in ownUnit.abilities)
            {
                if (ab == null)
                {
                    Debug.LogWarning("There are nullObjects in abilitys");
                    return;
                }
            }
            // Passive abilities cannot be prepared, and abilities that IsAvailable rejects for
            // this unit are skipped without a warning.
            if (!ownUnit.abilities[index - 1].isPassive)
            {
                if (ownUnit.abilities[index - 1].IsAvailable(ownUnit))
                {
                    // Only abilities with simple input are mirrored on other clients. The RPC goes
                    // to Others because this client runs Prepare itself just below.
                    if (ownUnit.abilities[index - 1].HasSimpleInput)
                    {
                        photonView.RPC("RpcPrepareAbility", RpcTarget.Others, ownUnit.GetUnitPackage(), index - 1);
                    }
                    ownUnit.abilities[index - 1].Prepare(ownUnit);
                    // Stored 0-based. SetAbilityInput, ResetAbility and the Rpc handlers all use
                    // this index to find the active ability.
                    ownUnit.lastActiveAbility = index - 1;
                    IngameHUD.instance.SelectAction(index - 1);
                    UpdateActionPanel(ownUnit, ownUnit.abilities[index - 1]);
                }
            }
        }
    }


    /// <summary>
    /// Visualize the Atack Path of the other player! if u dont have another view on ur screen, this function is pretty useless
    /// </summary>
    /// <param name="ownUnit"></param>
    /// <param name="targetUnit"></param>
    /// <param name="attackType"></param>
    public void SetTargetRelayed(Unit ownUnit, Unit targetUnit, int attackType)
    {
        // OthersBuffered draws the path only on the other clients, and later joiners replay it
        // too.
        photonView.RPC("RpcSetTargetRelayed", RpcTarget.OthersBuffered, ownUnit.GetUnitPackage(), targetUnit.GetUnitPackage(), attackType);
    }

    public void UpdateActionPanel(Unit unit, CustomAbility ability)
    {

        // Attack abilities show the attack stats panel. Every other ability shows the general
        // ability panel with its description.
        if (ability is AttackAbility)
        {
            IngameHUD.instance.ShowActionPanelAttack(unit.GetAttackStats(), unit);
        }
        else
        {
            IngameHUD.instance.ShowActionPanelAbility(unit);
            IngameHUD.instance.GetActionPanel().SetDescription(ability.description);
        }
    }



    /// <summary>
    /// Synchronize the Selecvtion of a Ability Aim 
    /// </summary>
    /// <param name="ownUnit"></param>
    /// <param name="tile"></param>
    public void SetAbilityInput(Unit ownUnit, Tile tile)
    {
        // Input only counts while the unit is waiting for it, as it does after its ability has
        // been prepared.
        if (!ownUnit.isWaitingForInput)
        {
            Debug.LogWarning("this unit dont wait for input!");
            return;
        }
        // The active ability is the one PrepareAbility or RpcPrepareAbility last recorded in
        // lastActiveAbility.
        CustomAbility activeAbility = ownUnit.abilities[ownUnit.lastActiveAbility];
        Tile targetTile = null;
        Unit targetUnit = null;
        // A self-targeting ability ignores the clicked tile and uses the unit's own tile and the
        // unit itself.
        if (activeAbility.TargetIsSelf)
        {
            targetTile = Board.GetTileAtCoordinate(ownUnit.coords);
            targetUnit = ownUnit;
        }
        else if (tile != null)
        {
            targetTile = tile;
            targetUnit = tile.unit;
        }
        else
        {
            // The ability does not target self and no tile was given, so nothing is applied.
            return;
        }
        switch (activeAbility.targetType)
        {
            case ABILITY_TARGET.TILE:
                if (activeAbility.HasSimpleInput)
                {
                    // AllViaServer delivers this to the sender as well, which is why the method
                    // returns here instead of also calling SetInput locally. The call is not
                    // buffered.
                    photonView.RPC("RpcSetAbilityInputTile", RpcTarget.AllViaServer, ownUnit.GetUnitPackage(), targetTile.coordinates);
                    return;
                }
                // The tile is looked up again by its coordinates, the same way the RPC handler
                // resolves it on other clients.
                activeAbility.SetInput(ownUnit, Board.GetTileAtCoordinate(targetTile.coordinates));
                break;
            case ABILITY_TARGET.UNIT:
                // A UNIT ability needs an occupant on the target tile. An empty tile ends the call
                // after printing a message.
                if (targetUnit == null)
                {
                    print("targetUnit was null");
                    return;
                }
                if (activeAbility.HasSimpleInput)
                {
                    photonView.RPC("RpcSetAbilityInputUnit", RpcTarget.AllViaServer, ownUnit.GetUnitPackage(), targetTile.coordinates, targetUnit.GetUnitPackage());
                    return;
                }
                activeAbility.SetInput(ownUnit, targetUnit);
                break;
            // ATTACK input is applied only on this client and is not sent over the network from
            // here. targetUnit may be null if the tile is empty.
            case ABILITY_TARGET.ATTACK:

                activeAbility.SetInput(ownUnit, targetUnit);
                break;

        }



    }

    public void ResetAbility(Unit ownUnit)
    {
        // A single null ability aborts the reset before any state is touched.
        foreach (CustomAbility ab in ownUnit.abilities)
        {
            if (ab == null)
            {
                Debug.LogWarning("There are nullObjects in abilitys");
                return;
            }
        }
        // Clearing sight, deselecting the HUD button and the waiting flag happen only on this
        // client. The ability's own Reset runs on every client through RpcResetAbility.
        ownUnit.ClearSight();
        IngameHUD.instance.DeselectAction(ownUnit.lastActiveAbility);
        ownUnit.isWaitingForInput = false;
        photonView.RPC("RpcResetAbility", RpcTarget.AllViaServer, ownUnit.GetUnitPackage());
    }

    public void ChangeAbilityTarget(Unit ownUnit)
    {
        foreach (CustomAbility ab in ownUnit.abilities)
        {
            if (ab == null)
            {
                Debug.LogWarning("There are nullObjects in abilitys");
                return;
            }
        }

        // Sent to all clients, the caller included, so each one calls ChangeTarget on the unit's
        // last active ability.
        photonView.RPC("RpcChangeAbilityTarget", RpcTarget.AllViaServer, ownUnit.GetUnitPackage());
    }

    public void TargetEnemy(Unit ownUnit, Unit targetUnit)
    {
        // Calls the handler directly instead of through photonView, so this runs only on the local
        // client.
        RpcTargetEnemy(ownUnit.GetUnitPackage(), targetUnit.GetUnitPackage());
    }

    internal void InitializeCombatCombo(Unit attacker, Unit defender)
    {
        // Only the other clients replay the combo start. The caller has already started it itself.
        photonView.RPC("RpcInitializeCombatCombo", RpcTarget.OthersBuffered, attacker.GetUnitPackage(), defender.GetUnitPackage());
    }

    public void EndTargetCombo(Unit defender)
    {
        // Buffered and sent to everyone, so each client, late joiners included, ends the
        // defender's current combo.
        photonView.RPC("RpcEndTargetCombo", RpcTarget.AllBufferedViaServer, defender.GetUnitPackage());
    }

    [PunRPC]
    private void RpcEndTargetCombo(UnitPackage unitpck)
    {
        Unit defender = GetUnit(unitpck.id, unitpck.owner);
        defender.EndCurrentComboRelayed();
    }

    //Update ALL Unit Panels on the Clients of the RpcTarget
    [PunRPC]
    private void RpcUpdateUnitPanels()
    {
        // Each client refreshes the attack stats of its own selected unit, and only while its
        // action panel is open.
        ActionPanel actionPanel = IngameHUD.instance.GetActionPanel();
        Unit selectedUnit = GameManager.GetLocalPlayerInstance().GetSelectedUnit();
        if (actionPanel.gameObject.activeSelf)
        {
            actionPanel.SetStateAttack(selectedUnit.GetAttackStats(), selectedUnit);
        }
    }

    public void UpdateUnitPanels()
    {
        // Triggers RpcUpdateUnitPanels on every client, the caller included.
        photonView.RPC("RpcUpdateUnitPanels", RpcTarget.AllBufferedViaServer);
    }

    /// <summary>
    /// Initiate the Attack, Combat matrix against the target unit!
    /// </summary>
    /// <param name="attacker"></param>
    /// <param name="defender"></param>
    /// <param name="attackHits"></param>
    /// <param name="attackCrits"></param>
    /// <param name="damageDone"></param>
    public void InitializeCombat(Unit attacker, Unit defender, bool attackHits, bool attackCrits, int damageDone)
    {
        // Hit, crit and damage are decided on the caller and sent as they are, so other clients
        // replay the same result instead of rolling their own.
        photonView.RPC("RpcInitializeCombat", RpcTarget.OthersBuffered, attacker.GetUnitPackage(), defender.GetUnitPackage(), attackHits, attackCrits, damageDone);
    }

    #endregion


    #region RPC METHODS

    [PunRPC]
    void RpcSetTargetRelayed(UnitPackage unitpck, UnitPackage targetUnitPck, int attackType)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        Unit targetUnit = GetUnit(targetUnitPck.id, targetUnitPck.owner);
        // Draws the path from the attacker's coordinates to the target's, styled by the unit type
        // and attackType.
        BoardHighlighting.instance.DrawAttackTargetPath(ownUnit.type, ownUnit.coords, targetUnit.coords, attackType);
    }

    /// <summary>
    /// sync the combat, but the combat need a engine for play back!
    /// </summary>
    /// <param name="unitpckAtck"></param>
    /// <param name="unitpckDef"></param>
    /// <param name="attackHits"></param>
    /// <param name="attackCrits"></param>
    /// <param name="damageDone"></param>
    [PunRPC]
    void RpcInitializeCombat(UnitPackage unitpckAtck, UnitPackage unitpckDef, bool attackHits, bool attackCrits, int damageDone)
    {
        Unit attacker = GetUnit(unitpckAtck.id, unitpckAtck.owner);
        Unit defender = GetUnit(unitpckDef.id, unitpckDef.owner);
        // The attacker plays the weapon attack using the outcome it received, not a newly computed
        // one.
        attacker.StartWeaponAttackRelayed(defender, attackHits, attackCrits, damageDone);
    }

    [PunRPC]
    void RpcInitializeCombatCombo(UnitPackage unitpckAtck, UnitPackage unitpckDef)
    {
        Unit attacker = GetUnit(unitpckAtck.id, unitpckAtck.owner);
        Unit defender = GetUnit(unitpckDef.id, unitpckDef.owner);
        // The combo starts on the relayed attacker against the relayed defender.
        attacker.InitializeComboRelayed(defender);
    }



    /// <summary>
    /// Target Enemy has removed from the To-Do-List! ;)
    /// </summary>
    /// <param name="unitpck"></param>
    /// <param name="unitpckDef"></param>
    private void RpcTargetEnemy(UnitPackage unitpck, UnitPackage unitpckDef)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        Unit TargetUnit = GetUnit(unitpckDef.id, unitpckDef.owner);
        // If the attack ability is already active (index 0) and waiting for input, the target is
        // set right away. Otherwise the current ability is reset first and the attack ability is
        // prepared before targeting.
        if (ownUnit.lastActiveAbility == 0 && ownUnit.isWaitingForInput)
        {
            ownUnit.GetAttackAbility().TargetEnemy(ownUnit, TargetUnit);
        }
        else
        {
            ResetAbility(ownUnit);
            ownUnit.GetAttackAbility().Prepare(ownUnit);
            ownUnit.GetAttackAbility().TargetEnemy(ownUnit, TargetUnit);
        }
        return;
    }


    /// <summary>
    /// RPC Intessesting: change target of ability inbetween different Players
    /// </summary>
    /// <param name="unitpck"></param>
    [PunRPC]
    void RpcChangeAbilityTarget(UnitPackage unitpck)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        // Works on whichever ability this client last recorded as active for the unit.
        ownUnit.abilities[ownUnit.lastActiveAbility].ChangeTarget(ownUnit);
    }
    /// <summary>
    /// RPC Intessesting: Prepare a Ability / View of other Players
    /// </summary>
    /// <param name="unitpck"></param>
    /// <param name="index"></param>
    [PunRPC]
    void RpcPrepareAbility(UnitPackage unitpck, int index)
    {
        // Unlike PrepareAbility, index arrives here already 0-based.
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        // The same passive and availability checks run again on the receiving client, against its
        // own state of the unit.
        if (!ownUnit.abilities[index].isPassive)
        {
            if (ownUnit.abilities[index].IsAvailable(ownUnit))
            {
                ownUnit.lastActiveAbility = index;
                ownUnit.abilities[index].Prepare(ownUnit);
            }
        }
    }
    /// <summary>
    /// RPC Intessesting: TargetInput for a Ability ( see SetAbilityInput )
    /// </summary>
    /// <param name="unitpck"></param>
    /// <param name="targetCoords"></param>
    /// <param name="targetpck"></param>
    [PunRPC]
    void RpcSetAbilityInputUnit(UnitPackage unitpck, int[] targetCoords, UnitPackage targetpck)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        Unit target = GetUnit(targetpck.id, targetpck.owner);
        // The target unit is resolved from its package, and the ability receives the unit, not a
        // tile.
        ownUnit.abilities[ownUnit.lastActiveAbility].SetInput(ownUnit, target);
    }

    /// <summary>
    /// RPC Intessesting: see SetAbilityInput
    /// </summary>
    /// <param name="unitpck"></param>
    /// <param name="targetCoords"></param>
    [PunRPC]
    void RpcSetAbilityInputTile(UnitPackage unitpck, int[] targetCoords)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        // The tile is resolved from the coordinates on this client before it is handed to the
        // ability.
        ownUnit.abilities[ownUnit.lastActiveAbility].SetInput(ownUnit, Board.GetTileAtCoordinate(targetCoords));
    }


    [PunRPC]
    void RpcResetAbility(UnitPackage unitpck)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        // Calls Reset on the ability that lastActiveAbility points to.
        ownUnit.abilities[ownUnit.lastActiveAbility].Reset(ownUnit);
        // If the scene has a Mission, its objectives are checked again after every ability reset.
        if (FindObjectOfType<Mission>())
        {
            FindObjectOfType<Mission>().CheckObjectives();
        }
    }

    [PunRPC]
    Unit RpcSpawnUnit(int[] coords, int playernumber, UNIT_TYPE type)
    {

        String path = "";
        // coords must hold three components: x, y and z.
        Tile tile = Board.GetTileAtCoordinate(coords[0], coords[1], coords[2]);
        // An occupied tile cancels the spawn and returns null before any id is used.
        if (tile.unit)
        {
            print("you try to spawn a unit on a occupy tile");
            return null;
        }

        // The four ally types have their own prefab paths, and every other type, ENEMY included,
        // uses the Dummy prefab.
        switch (type)
        {
            case UNIT_TYPE.TYRONE:
                path = "Units/Tyrone";
                break;
            case UNIT_TYPE.LILITH:
                path = "Units/Lilith";
                break;
            case UNIT_TYPE.GIDEON:
                path = "Units/Gideon";
                break;
            case UNIT_TYPE.NATHAN:
                path = "Units/Nathan";
                break;
            default:
                path = "Units/Dummy";
                break;
        }

        Vector3 pos = (tile.transform.position + spawnOffset);
        // The unit is parented to this object, so it appears among its children, but only after
        // Awake has already counted them.
        GameObject unit = Instantiate(Resources.Load(path) as GameObject, pos, new Quaternion(0f,0f,0f,0f), transform);
        Unit unitScript = unit.GetComponent<Unit>();
        // Setup receives the id before the counter is incremented, so the first spawn gets id 1.
        unitScript.Setup(currentUnitID, playernumber, type, coords);
        // Units that are not Enemy get an emissive tint in their player's colour on every child
        // renderer.
        if (!(unitScript is Enemy))
        {
            foreach (Renderer r in unitScript.GetComponentsInChildren<Renderer>())
            {
                r.material.SetColor("_EmissiveColor", BoardHighlighting.GetColor(playernumber));
            }
        }

        // Every client runs this RPC, so each one advances its own counter the same way.
        currentUnitID++;
        tile.unit = unitScript;

        // Owners 1 and 2 get their own lists, and any other player number goes to unitlistKI.
        switch (playernumber)
        {
            case 1:
                unitlistP1.Add(unitScript);
                break;
            case 2:
                unitlistP2.Add(unitScript);
                break;
            default:
                unitlistKI.Add(unitScript);
                break;
        }
        // A NATHAN unit also gets an ARIC object. It is placed at the unit's position plus the
        // ARIC's TargetOffset, linked to the unit, and set up to follow the unit's transform.
        if (type == UNIT_TYPE.NATHAN)
        {
            path = "Units/ARIC";
            GameObject aric = Instantiate(Resources.Load(path) as GameObject, transform);
            aric.transform.position = unit.transform.position + aric.GetComponent<ARIC>().TargetOffset;
            unit.GetComponent<NathanUnit>().SetARIC(aric.GetComponent<ARIC>());
            aric.GetComponent<ARIC>().Setup(unit.transform);
        }
        return unit.GetComponent<Unit>();
    }

    /// <summary>
    /// Public service: Get Ammount of DeadSquadMembers
    /// </summary>
    /// <returns></returns>
    public int GetDeadSquadMembers()
    {
        // A unit counts as dead when the first value of its resolve is zero or less. Only the
        // player units are counted.
        int deadSquadMembers = 0;
        foreach (Unit unit in GetAllPlayerUnits())
        {
            if (unit.GetResolve()[0] <= 0)
            {
                deadSquadMembers++;
            }
        }
        return deadSquadMembers;
    }

    [PunRPC]
    void RpcMoveUnitToTile(UnitPackage unitpck, int[] coords)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        // receivedCommand is set before the path check, so it stays set even when no path is
        // found.
        unit.receivedCommand = true;
        Tile targetTile = Board.GetTileAtCoordinate(coords);
        Tile currentTile = Board.GetTileAtCoordinate(unit.coords);
        // The path search is capped at mobility times six. For example, mobility 4 gives a limit
        // of 24.
        List<Tile> path = Pathfinding.GetPath(unit.coords, coords, unit.GetModifiedAttributes().mobility * 6);
        // Without a path, the method returns before any tile or coordinate changes, so the unit
        // stays where it was.
        if (path == null)
        {
            Debug.LogWarning("no path can be found!");
            return;
        }
        // Board occupancy is updated before the animation starts, so the target tile already
        // belongs to the unit while it moves. currentTile was looked up before coords is
        // overwritten.
        unit.OnStartMovement();
        targetTile.unit = unit;
        unit.coords = targetTile.coordinates;
        currentTile.unit = null;
        unit.StartMovement(path, currentTile);
    }


    #endregion

    #region ABILITY_RPC_CALLS

    [PunRPC]
    void RpcAbilityHackAccessPoint(UnitPackage unitpck, int[] coords)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        Tile tile = Board.GetTileAtCoordinate(coords);
        // Only a NathanUnit hacks, through its ARIC, using the AccessPoint component on the tile's
        // environment.
        if (unit is NathanUnit)
        {
            unit.PlayVocal(VOCAL_CUE.GATING);
            unit.GetComponent<NathanUnit>().GetARIC().HackAccessPoint(tile.environment.GetComponent<AccessPoint>());
        }
    }
    [PunRPC]
    void RpcAbilityReconnaissance(UnitPackage unitpck, int[] coords)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        Tile tile = Board.GetTileAtCoordinate(coords);
        if (unit is NathanUnit)
        {
            unit.PlayVocal(VOCAL_CUE.SELECT);
            unit.GetComponent<NathanUnit>().GetARIC().ScoutArea(tile);
            unit.GetComponent<NathanUnit>().CheckVisibilityAric(tile);
            // Sets the fourth ability's currentDuration back to its full duration each time the
            // scouting runs.
            unit.abilities[3].currentDuration = unit.abilities[3].duration;
        }
    }
    [PunRPC]
    void RpcReturnARIC(UnitPackage unitpck)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        if (unit is NathanUnit)
        {
            // Does nothing for a unit that is not a NathanUnit.
            unit.GetComponent<NathanUnit>().GetARIC().ReturnToNathan();
        }
    }

    [PunRPC]
    void RpcAbilityCreateCover(UnitPackage unitpck, int[] coords, int level)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        // The vocal plays before the tile check, so it is heard even when the cover is not placed.
        unit.PlayVocal(VOCAL_CUE.GATING);
        Tile tile = Board.GetTileAtCoordinate(coords);
        // Cover goes only on a tile with no environment or with a floor environment.
        if (tile.environment != null && !tile.environment.isFloor)
        {
            return;
        }

        // The tile is raised by level. For example, height 2 with level 1 becomes 3.
        tile.Height = tile.Height + level;
        // The cover prefab and its vertical offset come from the unit's LilithUnit component.
        Environment cover = Instantiate(unit.GetComponent<LilithUnit>().coverPrefab);
        cover.transform.position = tile.transform.position + new Vector3(0, unit.GetComponent<LilithUnit>().coverOffset, 0);
        cover.gameObject.SetActive(true);
        tile.environment = cover;
        unit.GetComponent<LilithUnit>().SetCover(tile);
    }

    [PunRPC]
    void RpcAbilityCreateBridgeTile(UnitPackage unitpck, int[] coords)
    {
        Unit unit = GetUnit(unitpck.id, unitpck.owner);
        Tile tile = Board.GetTileAtCoordinate(coords);
        // Only a LilithUnit can place a bridge, and only on a tile with no environment.
        if (!(unit is LilithUnit) || tile.environment != null)
        {
            return;
        }
        unit.PlayVocal(VOCAL_CUE.GATING);
        tile.ShowAndEnable();
        Environment bridgeTile = Instantiate(unit.GetComponent<LilithUnit>().bridgeTilePrefab, tile.transform.position, Quaternion.identity);
        tile.environment = bridgeTile;
        // After being shown and enabled, the tile gets its height set back to its BaseHeight.
        tile.Height = tile.BaseHeight;
    }

    [PunRPC]
    void RpcAbilityClearBridgeTile(int[] coords)
    {
        Tile tile = Board.GetTileAtCoordinate(coords);
        // The tile's environment object is destroyed and the reference is cleared before the tile
        // is hidden and disabled again.
        Destroy(tile.environment.gameObject);
        tile.environment = null;

        tile.HideAndDisable();
    }

    [PunRPC]
    void RpcRelayWeaponAttack(UnitPackage attackerpck, UnitPackage defenderpck, bool hit)
    {

    }


    [PunRPC]
    void RpcDamageEnvironment(int[] coords, int damage)
    {
        // If there is no tile at the coordinates or the tile has no environment, nothing happens.
        Board.GetTileAtCoordinate(coords)?.environment?.TakeDamage(damage);
    }

    #endregion
    /// <summary>
    /// Private Service: Get Unit Instance Via Unitpck
    /// </summary>
    /// <param name="id"></param>
    /// <param name="owner"></param>
    /// <returns></returns>
    public Unit GetUnit(int id, int owner)
    {
        // A linear search over owner 1, owner 2 and unitlistKI, in that order. Ids come from two
        // separate counters, so a unit is matched by both id and owner, and null is returned when
        // nothing matches.
        List<Unit> units = GetAllUnits();
        foreach (Unit unit in units)
        {
            if (unit.id == id && unit.owner == owner)
            {
                return unit;
            }
        }
        return null;
    }

    public Unit GetUnitOfType(UNIT_TYPE type)
    {
        // Searches only the two player lists and returns the first unit of the type. Enemies are
        // never returned.
        foreach (Unit u in unitlistP1)
        {
            if (u.type == type) return u;
        }
        foreach (Unit u in unitlistP2)
        {
            if (u.type == type) return u;
        }
        Debug.LogError("No Unit of Type: " + type + " was found in Playerlists");
        return null;
    }

    /// <summary>
    /// Useful function: Get all Units Of Team and the KI
    /// </summary>
    /// <param name="owner"></param>
    /// <returns></returns>
    public List<Unit> GetAllUnitsOfPlayer(int owner)
    {
        // Returns the stored list itself. Any owner other than 1 or 2 logs a warning and gets
        // unitlistKI.
        switch (owner)
        {
            case 1:
                return unitlistP1;
            case 2:
                return unitlistP2;
            default:
                Debug.LogWarning("You get wrong Units because u try to call a invalid index!");
                return unitlistKI;
        }
    }

    public List<Unit> GetAllEnemyUnits()
    {
        // The same list object that AddMeToKIList and AddSummonedToList add to.
        return unitlistKI;
    }
    /// <summary>
    /// Service: get the Units on a specific index pos!
    /// </summary>
    /// <param name="coords"></param>
    /// <returns></returns>
    public Unit GetUnitAtCoordinate(int[] coords)
    {
        List<Unit> units = GetAllUnits();
        foreach (Unit u in units)
        {
            // All three coordinates must match, and the first match in P1, P2, KI order is
            // returned.
            if (u.coords[0] == coords[0] && u.coords[1] == coords[1] && u.coords[2] == coords[2]) return u;
        }
        return null;
    }

    private List<Unit> GetAllUnits()
    {
        // A new combined list is built on every call, so adding to the result does not change the
        // stored lists.
        List<Unit> units = new List<Unit>();
        foreach (Unit u in unitlistP1)
        {
            units.Add(u);
        }
        foreach (Unit u in unitlistP2)
        {
            units.Add(u);
        }
        foreach (Unit u in unitlistKI)
        {
            units.Add(u);
        }
        return units;
    }
    /// <summary>
    /// Add Precont Unit to KIlIST
    /// </summary>
    /// <param name="unitToAdd"></param>
    /// <param name="coords"></param>
    /// 
    public void AddMeToKIList(Unit unitToAdd, int[] coords)
    {

        // Every client adds the enemy here, so unitlistKI grows the same way on each of them.
        unitlistKI.Add(unitToAdd);
        // Once the level's last enemy is registered, the kill objectives count them.
        if (!enemiesInitialized && unitlistKI.Count >= totalEnemies)
        {
            enemiesInitialized = true;
            foreach (ObjectiveKill objective in FindObjectsOfType<ObjectiveKill>())
                objective.Setup();
        }
        // Only the master client assigns the id. Other clients get it through RpcSetupEnemyID,
        // which finds the enemy by its coordinates.
        if (PhotonNetwork.IsMasterClient)
        {
            currentEnemyID++;
            unitToAdd.Setup(currentEnemyID, 0, UNIT_TYPE.ENEMY, coords);
            photonView.RPC("RpcSetupEnemyID", RpcTarget.OthersBuffered, currentEnemyID, coords);
        }
    }

    /// <summary>
    /// Add Precont Unit to KIlIST
    /// </summary>
    /// <param name="unitToAdd"></param>
    /// <param name="coords"></param>
    /// 
    public void AddSummonedToList(Unit unitToAdd, int[] coords)
    {
        // Unlike AddMeToKIList, there is no master check here, and kill objectives are told that
        // an enemy was summoned.
        unitlistKI.Add(unitToAdd);
        foreach (ObjectiveKill objective in FindObjectsOfType<ObjectiveKill>())
            objective.EnemySummoned();
        currentEnemyID++;
        unitToAdd.Setup(currentEnemyID, 0, UNIT_TYPE.ENEMY, coords);
    }

    [PunRPC]
    void RpcSetupEnemyID(int unitId, int[] coords)
    {
        // The counter never goes down. For example, a local value of 8 and a received id of 9
        // leave it at 9, so later ids start after 9.
        currentEnemyID = Mathf.Max(currentEnemyID, unitId);
        // The setup is delayed until all level enemies have registered, because the enemy at the
        // coordinates may not be in unitlistKI yet.
        StartCoroutine(SetupEnemyIDRoutine(unitId, coords));

    }

    IEnumerator SetupEnemyIDRoutine(int unitId, int[] coords)
    {
        yield return new WaitUntil(() => unitlistKI.Count >= totalEnemies);
        // The id is applied to whichever unit GetUnitAtCoordinate finds at the coordinates that
        // were sent.
        GetUnitAtCoordinate(coords).Setup(unitId, 0, UNIT_TYPE.ENEMY, coords);
    }
    #region Connect with Enemy Vision

    [PunRPC]
    void RpcSetSummonFeedback(UnitPackage unitpck, int[] targetTile)
    {

        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        Tile selectedTile = Board.GetTileAtCoordinate(targetTile);
        // The summon tile becomes visible on every client before the camera moves.
        instance.AddTileVision(selectedTile);
        // The camera pans to the midpoint between the target tile and the summoner's tile. For
        // example, x positions 0 and 10 give 5.
        CameraController.instance.PanToPosition(selectedTile.transform.position + (Board.GetTileAtCoordinate(ownUnit.coords).transform.position - selectedTile.transform.position) / 2);
        ownUnit.PlayVocal(VOCAL_CUE.ATTACK);
        GameObject summonFeedback = Instantiate(BoardHighlighting.instance.vfxContainerCombat.SummonEffect, selectedTile.transform.position + Vector3.up, Quaternion.identity);
        // Both effects are destroyed three seconds after they are spawned.
        Destroy(summonFeedback, 3);
        GameObject summonFeedback2 = Instantiate(BoardHighlighting.instance.vfxContainerCombat.SummonEffect, ownUnit.transform.position + Vector3.up * 3, Quaternion.identity);
        Destroy(summonFeedback2, 3);
        // Marks the summoner as having received its command and as acting, just as RpcSendCommand
        // does with true.
        ownUnit.receivedCommand = true;
        ownUnit.GetComponent<Enemy>().SetActing(true);
    }

    [PunRPC]
    void RpcRegisterSummondedEnemy(UnitPackage unitpck, int[] targetTile)
    {
        // The cast gives null if the unit is not an Enemy. The null-conditional call below then
        // skips engaging, but the entry is still added to the list.
        Enemy summondedEnemy = GetUnit(unitpck.id, unitpck.owner) as Enemy;
        Tile selectedTile = Board.GetTileAtCoordinate(targetTile);
        AddTileVision(selectedTile);
        enemiesInSight.Add(summondedEnemy);
        // The summoned enemy engages the first player unit, which is the first unit of owner 1
        // when that player has any.
        summondedEnemy?.EngageRefered(GetAllPlayerUnits()[0]);
    }

    [PunRPC]
    void RpcSetTargetMarker(UnitPackage unitpck, UnitPackage targetUnitpck)
    {
        Unit ownUnit = GetUnit(unitpck.id, unitpck.owner);
        Unit targetUnit = GetUnit(targetUnitpck.id, targetUnitpck.owner);
        // Only a GIDEON unit applies the effect, and only if its fourth ability is a
        // TargetMarkerAbility.
        if (ownUnit.type == UNIT_TYPE.GIDEON)
        {
            (ownUnit.abilities[3] as TargetMarkerAbility)?.TakeEffect(targetUnit);
        }
    }

    internal void SetTargetMarker(Unit ownUnit, Unit unit)
    {
        // Sent only to other clients and buffered, so the caller applies the effect itself.
        photonView.RPC("RpcSetTargetMarker", RpcTarget.OthersBuffered, ownUnit.GetUnitPackage(), unit.GetUnitPackage());
    }

    public void SetSummonFeedback(PriestEnemy priestEnemy, Tile abilityTile)
    {
        // Sent to all clients, the caller included, and buffered, so each one shows the summon
        // effects and sets the priest to acting.
        photonView.RPC("RpcSetSummonFeedback", RpcTarget.AllBufferedViaServer, priestEnemy.GetUnitPackage(), abilityTile.coordinates);
    }

    internal void RegisterSummondedEnemy(Unit enemy, Tile abilityTile)
    {
        photonView.RPC("RpcRegisterSummondedEnemy", RpcTarget.AllBufferedViaServer, enemy.GetUnitPackage(), abilityTile.coordinates);
    }
    #endregion


    #region Interaction with enviromental thingys
    /// <summary>
    /// Healing is applied on every client through RpcAidUnit.
    /// </summary>
    public void AidUnit(Unit unit, int healingAmount)
    {
        photonView.RPC("RpcAidUnit", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), healingAmount);
    }


    [PunRPC]
    public void RpcAidUnit(UnitPackage unitpck, int healingAmount)
    {
        Unit targetUnit = GetUnit(unitpck.id, unitpck.owner);
        // Resolve is added only when the unit's first resolve value is zero or less. Units that
        // are still up are not healed.
        if (targetUnit.GetResolve()[0] <= 0)
        {
            targetUnit.AddResolve(healingAmount);
        }
    }

    /// <summary>
    /// This wrapper and the ones below send the unit package and the tile coordinates to all
    /// clients, buffered. The Rpc handlers check the unit type and the tile state on each client.
    /// </summary>
    public void HackAccessPoint(Unit unit, Tile targetTile)
    {
        photonView.RPC("RpcAbilityHackAccessPoint", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), targetTile.coordinates);
    }
    public void AbilityReconnaissance(Unit unit, Tile targetTile)
    {
        photonView.RPC("RpcAbilityReconnaissance", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), targetTile.coordinates);
    }
    public void CreateCover(Unit unit, Tile targetTile, int level)
    {
        photonView.RPC("RpcAbilityCreateCover", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), targetTile.coordinates, level);
    }

    public void CreateBridgeTile(Unit unit, Tile targetTile)
    {
        photonView.RPC("RpcAbilityCreateBridgeTile", RpcTarget.AllBufferedViaServer, unit.GetUnitPackage(), targetTile.coordinates);
    }
    public void ClearBridgeTile(Tile targetTile)
    {
        photonView.RPC("RpcAbilityClearBridgeTile", RpcTarget.AllBufferedViaServer, targetTile.coordinates);
    }

    /// <summary>
    /// Relay Wepon Attack Effects
    /// </summary>
    public void RelayWeaponAttack(Unit attacker, Unit target, bool hit)
    {
        // Sent to other clients only and buffered.
        photonView.RPC("RpcRelayWeaponAttack", RpcTarget.OthersBuffered, attacker.GetUnitPackage(), target.GetUnitPackage(), hit);
    }

    /// <summary>
    /// Pump Damage through to the Clients
    /// </summary>
    /// <param name="tile"></param>
    /// <param name="damage"></param>
    public void DamageEnvironment(Tile tile, int damage)
    {
        // Every client applies the same damage to the environment on the tile at these
        // coordinates.
        photonView.RPC("RpcDamageEnvironment", RpcTarget.AllBufferedViaServer, tile.coordinates, damage);
    }


    #endregion

    /// <summary>
    /// if u keep the range of the team only in sync via client, if the AI move any unit, then u must Update the Range for the other Unit!
    /// </summary>
    /// <param name="coords"></param>
    internal void UpdateRangesOnAllyMove(int[] coords)
    {
        // The new tile is added to a player unit's reachable tiles only when all of its cross
        // neighbours are already reachable. If there are no neighbours at all, inRange stays true
        // and the tile is added.
        Tile newTile = Board.GetTileAtCoordinate(coords);
        List<Tile> neighbourTiles = Board.GetNeighbourTilesCross2D(coords);
        List<Unit> ownUnits = GetAllPlayerUnits();
        foreach (Unit unit in ownUnits)
        {
            bool inRange = true;
            foreach (Tile tile in neighbourTiles)
            {
                // One neighbour missing from the unit's reachable tiles is enough to leave the new
                // tile out for that unit.
                if (!unit.reachableTiles.Contains(tile)) inRange = false;
            }
            if (inRange)
                unit.reachableTiles.Add(newTile);

        }
    }
    /// <summary>
    /// check if the other Sqauadmember has Enemy in Sight, so then the other Squadmember can see them and attack them!
    /// </summary>
    internal void CheckUnitSights()
    {
        // Each player unit checks its own sight, and then the HUD updates which enemies it has in
        // range.
        List<Unit> ownUnits = GetAllPlayerUnits();
        foreach (Unit unit in ownUnits)
        {
            unit.CheckOwnSight();
            IngameHUD.instance.SetEnemiesInRange(unit);
        }

    }
}
