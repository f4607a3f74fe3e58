/*
 * An enemy that can summon a helper. TurnStart counts the cooldown down. RollSummon decides
 * whether to try, and InitSummonAbility picks a tile and starts the delayed spawn.
 */
using Photon.Pun;
using UnityEngine;
using Photon.Realtime;
using System.Collections;

public class PriestEnemy : Enemy
{

    [SerializeField] private int abilityCooldown = 2;
    [SerializeField] private int abilityPercentage = 25;
    private int currentCooldown = 0;
    [SerializeField] private Enemy summonPrefab;


    public int GetCooldown
    {
        get { return currentCooldown; }
    }

    public void TurnStart()
    {
        if (currentCooldown > 0)
        {
            currentCooldown--;
        }
    }

    internal bool RollSummon()
    {
        // Random.Range with ints excludes the upper bound, giving 1 to 99. With the default 25, a
        // roll of 1 to 25 succeeds.
        int rand = Random.Range(1, 100);

        if (rand <= abilityPercentage)
        {
            return true;
        }
        else return false;

    }

    internal bool InitSummonAbility()
    {
        Tile nextFreeTile = null;

        // Keeps the last tile in the 5-tile square range that is walkable and visible, so
        // iteration order decides the choice.
        foreach (Tile tile in Board.GetAllTilesInSquareRange2D(coords, 5))
        {
            if (tile.isWalkable() && CheckTileVisibility(tile))
            {
                nextFreeTile = tile;
            }
        }

        if (nextFreeTile == null)
            return false;
        else
        {
            StartCoroutine(SummonAlly(nextFreeTile));
            currentCooldown = abilityCooldown;
            return true;
        }
    }

    /// <summary>
    /// Shows feedback, waits a second, spawns the summoned enemy through Photon as a scene object,
    /// and clears the acting flag only after two more seconds.
    /// </summary>
    private IEnumerator SummonAlly(Tile abilityTile)
    {
        UnitManager.instance.SetSummonFeedback(this, abilityTile);

        yield return new WaitForSeconds(1f);


        PhotonNetwork.InstantiateSceneObject("Units/Enemy_01_Summoned", abilityTile.transform.position, Quaternion.identity, 0);

        yield return new WaitForSeconds(2f);
        SetActing(false);

    }
}
