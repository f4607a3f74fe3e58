/*
 * An AI-controlled unit that places itself on the board at start, scales its stats by difficulty
 * and registers with UnitManager. Summoned units register as summoned and engage at once; others
 * join the AI list. Engage wakes this enemy and every idle enemy within enemyAlertOthersRange
 * tiles, turns each toward the player unit, and returns the group so the caller knows who joined
 * the fight.
 */
using UnityEngine;
using Photon.Pun;
using Photon.Realtime;
using System.Collections.Generic;

public class Enemy : Unit
{

    [SerializeField] private int enemyAlertOthersRange = 15;
    [SerializeField] private EncounterEvent encounterEvent;
    [SerializeField] private bool isSummoned = false;

    private bool isEngaged = false;
    private bool isActing = false;
    private bool isMoving = false;
    public bool IsEngaged
    {
        get { return isEngaged; }
    }
    public bool IsActing
    {
        get { return isActing; }
    }
    public void SetActing(bool acting)
    {
        this.isActing = acting;
    }
    public bool IsMoving
    {
        get { return isMoving; }
    }
    public void SetMoving(bool moving)
    {
        this.isMoving  = moving;
    }
    /// <summary>
    /// Start keeps rescheduling itself every half second until BoardHighlighting and GameManager
    /// both exist, because Init depends on them.
    /// </summary>
    private void Start()
    {
        if (BoardHighlighting.instance == null || GameManager.Instance == null)
        {
            Invoke("Start", 0.5f);
            return;
        }
        Init();
    }

    public void Init()
    {
        //set unit on start at board position
        // World height is rounded up and bucketed into a board level before registering the start
        // tile.
        int height = TranslateHeight((int)Mathf.Ceil(transform.position.y));
        int[] startCoords = { (int)transform.position.x, (int)transform.position.z, height };

        turnStartPos = startCoords;
        Board.GetTileAtCoordinate(startCoords).unit = this;

        currentMobility = mobility;

        // The two difficulty blocks stack. At difficulty 2 both run: resolve and max resolve +2,
        // vision +4, aim +10. At 1 nothing changes. At 0 resolve and max resolve drop by 1 and aim
        // by 10.
        if (GameManager.GetDifficulty() > 1)
        {
            currentResolve++;
            maxResolve++;
            visionRange += 2;
        }

        if (GameManager.GetDifficulty() >= 2)
        {
            currentResolve++;
            maxResolve++;
            visionRange += 2;
            aim += 10;
        }
        else if (GameManager.GetDifficulty() < 1)
        {
            currentResolve += -1;
            maxResolve += -1;
            aim -= 10;
        }

        animator = GetComponentInChildren<Animator>();
        animator.SetFloat("cycleOffset", Random.Range(0f, 1f));
        animator.SetBool("isEnemy", true);



        // Each ability asset is replaced by its own copy, so cooldowns and other ability state
        // stay separate for each enemy.
        for (int i = 0; i < abilities.Length; i++)
        {
            abilities[i] = Instantiate(abilities[i]);
        }

        if (isSummoned)
        {
            UnitManager.instance.AddSummonedToList(this, startCoords);
            UnitManager.instance.AddTileVision(Board.GetTileAtCoordinate(coords));
            UnitManager.instance.AddEnemyToSight(this);
            // A summoned enemy engages right away, facing the first player unit in the list.
            EngageRefered(UnitManager.instance.GetAllPlayerUnits()[0]);
        }
        else
        {
            UnitManager.instance.AddMeToKIList(this, startCoords);
        }
    }


    /// <summary>
    /// The engaged check and the Enemy type test keep this enemy and already engaged enemies out of
    /// the list. Alerted enemies go through EngageRefered, which gives no encounter event and
    /// alerts no one further.
    /// </summary>
    public List<Enemy> Engage(Unit playerUnit)
    {
        isEngaged = true;
        
        if (encounterEvent)
        {
            EncounterEvent instance = Instantiate(encounterEvent, this.transform);
            // Board coordinates are stored as x, z, height, so coords[2] becomes the vector's y.
            instance.panToPosition = new Vector3(coords[0], coords[2], coords[1]);
            instance.TriggerEvent();
        }

        RotateToTile(playerUnit.coords);


        List<Enemy> engagedEnemies = new List<Enemy>();
        engagedEnemies.Add(this);

        foreach (Tile tile in Board.GetAllTilesInSquareRange2D(coords, enemyAlertOthersRange))
        {
            if (tile.unit != null && tile.unit is Enemy && !tile.unit.GetComponent<Enemy>().IsEngaged)
            {
                engagedEnemies.Add(tile.unit.GetComponent<Enemy>());
                tile.unit.GetComponent<Enemy>().EngageRefered(playerUnit);
            }
        }

        

        return engagedEnemies;
    }

    public void EngageRefered(Unit playerUnit)
    {
        isEngaged = true;
        RotateToTile(playerUnit.coords);
    }

    /// <summary>
    /// Levels: up to 3 is 0, 4 to 6 is 1, 7 to 10 is 2, 11 and above is 3. For example, a y of 5.2
    /// rounds up to 6, which is level 1.
    /// </summary>
    protected int TranslateHeight( int objectHeight)
    {
        
        int height = objectHeight;

        if (height <= 3)
            height = 0;
        else if (height >= 4 && height < 7)
            height = 1;
        else if (height >= 7 && height < 11)
            height = 2;
        else if (height >= 11)
            height = 3;

        return height;
        
    }

    internal void ResetComboTargetState()
    {
        comboUnits = null;
        comboStack = 0;
    }
}
