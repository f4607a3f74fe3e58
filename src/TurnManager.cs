using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Photon.Pun;

/// <summary>
/// Player check-ins for the end of the turn, the enemy turn and the start of the next player turn.
/// </summary>
public class TurnManager : MonoBehaviourPunCallbacks
{
    public static TurnManager instance;

    private List<int> checkedInPlayers = new List<int>();
    private bool isCheckingIn;

    private void Awake()
    {
        instance = this;
    }

    public bool PlayerHasCheckedIn(int playerNumber)
    {
        return checkedInPlayers.Contains(playerNumber);
    }

    public void CheckinToEndTurn(int playerNumber)
    {
        if (PlayerHasCheckedIn(playerNumber) || isCheckingIn)
        {
            return;
        }
        photonView.RPC("RpcCheckinToEndTurn", RpcTarget.AllViaServer, playerNumber);
    }

    [PunRPC]
    private void RpcCheckinToEndTurn(int playerNumber)
    {
        if (PlayerHasCheckedIn(playerNumber) || isCheckingIn)
        {
            return;
        }
        if (GameManager.isLocalPlayer(playerNumber))
        {
            IngameHUD.instance.ShowTurnEndFeedback(true);
        }

        // Idle units are handed over while the player is not yet checked in, so they still count
        // as turn-active; the last one finishing would check in again, which the flag stops.
        isCheckingIn = true;
        UnitManager.instance.OnPlayerEndTurn(playerNumber);
        isCheckingIn = false;
        checkedInPlayers.Add(playerNumber);

        if (checkedInPlayers.Count < GameManager.PlayerCount)
        {
            return;
        }

        StartCoroutine(EnemyTurn());
    }

    [PunRPC]
    private void RpcStartPlayerTurn()
    {
        checkedInPlayers.Clear();
        IngameHUD.instance.ShowTurnChangeEffect(TEAM_TYPE.PLAYER);
        IngameHUD.instance.LockControls(false);
        GameManager.GetLocalPlayerInstance().OnStartTurn();
    }

    /// <summary>
    /// Engaged enemies with resolve act one after another: a priest may summon, the others shoot
    /// at a squad unit in sight or move toward the nearest one and shoot if they can.
    /// </summary>
    private IEnumerator EnemyTurn()
    {
        // One frame later, so whatever checked the player in finishes before the controls lock.
        yield return null;
        IngameHUD.instance.LockControls(true);
        IngameHUD.instance.ShowTurnChangeEffect(TEAM_TYPE.KI);
        // The master client runs the enemies; the others follow through the unit RPCs.
        if (!PhotonNetwork.IsMasterClient)
        {
            yield break;
        }

        // A copy, since summoned enemies join the list during the turn; they act from the next one.
        List<Unit> enemies = new List<Unit>(UnitManager.instance.GetAllEnemyUnits());
        foreach (Unit unit in enemies)
        {
            Enemy enemy = unit as Enemy;
            if (enemy == null || !enemy.IsEngaged || enemy.GetResolve()[0] <= 0)
            {
                continue;
            }

            enemy.OnStartTurn();

            PriestEnemy priest = enemy as PriestEnemy;
            if (priest != null)
            {
                priest.TurnStart();
                if (priest.GetCooldown <= 0 && priest.RollSummon())
                {
                    priest.receivedCommand = false;
                    if (priest.InitSummonAbility())
                    {
                        yield return new WaitUntil(() => priest.receivedCommand && !priest.IsActing && !priest.IsMoving);
                        continue;
                    }
                }
            }

            Unit target = GetTargetInSight(enemy);
            if (target == null)
            {
                enemy.receivedCommand = false;
                MoveTowardSquad(enemy);
                yield return new WaitUntil(() => enemy.receivedCommand && !enemy.IsActing && !enemy.IsMoving);
                target = GetTargetInSight(enemy);
            }
            if (target != null)
            {
                enemy.receivedCommand = false;
                UnitManager.instance.SendCommand(enemy, true);
                enemy.InitializeCombat(target);
                yield return new WaitUntil(() => enemy.receivedCommand && !enemy.IsActing && !enemy.IsMoving);
            }
        }

        photonView.RPC("RpcStartPlayerTurn", RpcTarget.AllViaServer);
    }

    /// <summary>
    /// The nearest squad unit with resolve within the enemy's vision range whose tile it can see.
    /// </summary>
    private Unit GetTargetInSight(Enemy enemy)
    {
        Unit target = null;
        int targetDistance = int.MaxValue;
        int visionRange = enemy.GetModifiedAttributes().visionRange;
        Tile enemyTile = Board.GetTileAtCoordinate(enemy.coords);
        foreach (Unit unit in UnitManager.instance.GetAllPlayerUnits())
        {
            if (unit.GetResolve()[0] <= 0)
            {
                continue;
            }
            Tile unitTile = Board.GetTileAtCoordinate(unit.coords);
            int range = Mathf.Max(Mathf.Abs(unit.coords[0] - enemy.coords[0]), Mathf.Abs(unit.coords[1] - enemy.coords[1]));
            if (range > visionRange || !enemy.CheckTileVisibility(unitTile))
            {
                continue;
            }
            int distance = Pathfinding.GetDistance(enemyTile, unitTile);
            if (distance < targetDistance)
            {
                target = unit;
                targetDistance = distance;
            }
        }
        return target;
    }

    /// <summary>
    /// Moves to the reachable tile closest to the nearest squad unit; with no closer tile the
    /// move is refused, which still answers the command.
    /// </summary>
    private void MoveTowardSquad(Enemy enemy)
    {
        Tile enemyTile = Board.GetTileAtCoordinate(enemy.coords);
        Tile nearestTile = null;
        int nearestDistance = int.MaxValue;
        foreach (Unit unit in UnitManager.instance.GetAllPlayerUnits())
        {
            if (unit.GetResolve()[0] <= 0)
            {
                continue;
            }
            Tile unitTile = Board.GetTileAtCoordinate(unit.coords);
            int distance = Pathfinding.GetDistance(enemyTile, unitTile);
            if (distance < nearestDistance)
            {
                nearestTile = unitTile;
                nearestDistance = distance;
            }
        }

        Tile moveTile = null;
        if (nearestTile != null)
        {
            enemy.SetMoveRange();
            foreach (Tile tile in enemy.reachableTiles)
            {
                if (!tile.isWalkable())
                {
                    continue;
                }
                int distance = Pathfinding.GetDistance(tile, nearestTile);
                if (distance < nearestDistance)
                {
                    moveTile = tile;
                    nearestDistance = distance;
                }
            }
        }
        UnitManager.instance.MoveUnitToTile(enemy, moveTile);
    }
}
