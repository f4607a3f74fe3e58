/*
 * Drives one unit on a tile board: its stats, turn resets, path movement, vision, cover and a
 * weapon attack that can be chained by several attackers into a combo. Setup places the unit and
 * must run first; OnStartTurn refills actions and mobility; StartMovement runs the Movement
 * coroutine, which checks vision on each tile and ends in OnEndMovement to refresh cover and
 * sight. An attack runs InitializeCombat (rolls) or StartWeaponAttackRelayed (pre-rolled values),
 * then StartWeaponAttack, ChargeAttack and LaunchProjectile on timers; ProjectileHit applies the
 * stored result, and AttackDone and ResetAttack follow. Combo state lives on the target: its
 * comboUnits queue orders the attackers and its comboStack feeds their bonuses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
/// <summary>
/// Shared base for player units and enemies; enemy-only paths are picked by type ==
/// UNIT_TYPE.ENEMY, by `this is Enemy` or by fetching an Enemy component.
/// </summary>
public class Unit : MonoBehaviourPunCallbacks
{

    // Combat vars
    #region combatvars

    [HeaderAttribute("ONLY FOR ENGINEER, DONT DO STUFF HERE")]
    [SerializeField] public int[] coords;

    [Space]
    [HeaderAttribute("Defensive Attributes")]
    [SerializeField] protected int currentResolve = 8;
    [SerializeField] protected int maxResolve = 12;
    [SerializeField] public int dodge = 15;

    [HeaderAttribute("Offensive Attributes")]
    [SerializeField] public int aim = 5;
    /// <summary>
    /// Each combo bonus applies once per combo member beyond the first, as bonus * (comboStack - 1)
    /// when comboStack &gt; 1. With comboStack 3 the damage bonus adds 2 to max damage.
    /// </summary>
    [SerializeField] int comboDamageBonus = 1;
    /// <summary>
    /// Hit bonus per extra combo member; with comboStack 3 it adds 20 in CalculateHitChance.
    /// </summary>
    [SerializeField] int comboHitBonus = 10;
    [SerializeField] int comboCritBonus = 15;
    /// <summary>
    /// Added to crit chance in GetCurrentCritChance when the target is flanked from the unit's own
    /// tile.
    /// </summary>
    [SerializeField] int flankingCritBonus = 20;
    [SerializeField] public WEAPON_RANGE weaponRange = WEAPON_RANGE.MEDIUM;
    [SerializeField] public int weaponDamageMin = 2;
    [SerializeField] public int weaponDamageMax = 4;
    [SerializeField] public int critChance = 15;
    /// <summary>
    /// Multiplies rolled damage on a crit, rounded up: 3 * 1.5 = 4.5 becomes 5.
    /// </summary>
    [SerializeField] public float critModifier = 1.5f;

    [HeaderAttribute("Utility Attributes")]
    [SerializeField] public int mobility = 5;
    [SerializeField] int maxActions = 1;
    /// <summary>
    /// Refilled to maxActions in OnStartTurn and zeroed by UseAllActionPoints after every non-enemy
    /// attack.
    /// </summary>
    [SerializeField] int currentActions = 1;
    [SerializeField] public int visionRange = 12;

    [HeaderAttribute("Movement vars")]
    [SerializeField] public float unitSpeed = 5f;
    [SerializeField] public float rotationSpeed = 40f;

    [HeaderAttribute("Effects")]
    [SerializeField] protected List<StatusEffect> effects = new List<StatusEffect>();

    public bool isWaitingForInput;
    public int lastActiveAbility = 0;

    [SerializeField] COVER_STATE coverState = COVER_STATE.NONE;

    /// <summary>
    /// Replaced wholesale by Pathfinding in SetMoveRange, so callers must not keep an older set and
    /// expect it to stay current.
    /// </summary>
    public HashSet<Tile> reachableTiles = new HashSet<Tile>();
    /// <summary>
    /// Origin of the movement flood fill for this turn. It is assigned the coords array itself;
    /// Movement replaces coords with each tile's own array instead of changing it, so this keeps
    /// the turn-start tile until it is reassigned.
    /// </summary>
    protected int[] turnStartPos;

    List<Tile> CurrentPath;
    List<Unit> enemiesInOwnSight = new List<Unit>();
    List<Vantage> vantages = new List<Vantage>();        // Vantages of all adjecent tiles this unit is currently popping out of

    /// <summary>
    /// Height at which the unit stands above a tile's transform; every move target adds it so
    /// arrival distances are measured to the standing point.
    /// </summary>
    const float pathOffsetY = 0.5f;

    /// <summary>
    /// Mobility still left this turn. UseActionPoint halves it, StartMovement zeroes it unless coop
    /// movement is on, and it reaches SetMoveRange through GetModifiedAttributes.
    /// </summary>
    protected int currentMobility;

    GameObject selectionHighlight;
    Quaternion selectionHighlightStandardRotation;

    [Space]
    [SerializeField] public LayerMask environmentMask;
    [Space]
    [SerializeField] protected UnitFlag unitFlag;
    [SerializeField] protected Cinemachine.CinemachineVirtualCamera forwardCam;

    [SerializeField] protected Cinemachine.CinemachineVirtualCamera shoulderCam;


    public int owner { get; private set; }
    /// <summary>
    /// Property-backed field is serialized through the field: attribute so the id can be shown in
    /// the inspector while staying privately settable.
    /// </summary>
    [field: SerializeField] public int id { get; private set; }

    protected HUDUnitElement charPanel;

    public bool isMoving { get; private set; }
    public void SetMoving(bool moving){
        isMoving = moving;
    }

    public Cinemachine.CinemachineVirtualCamera ForwardCam { get { return forwardCam; } }
    public Cinemachine.CinemachineVirtualCamera ShoulderCam { get { return shoulderCam; } }
    public bool receivedCommand;

    public UnitFlag GetUnitFlag(){
        return unitFlag;
    }

    public void SetHUDInfo(HUDUnitElement element) {
        charPanel = element;
    }

    public List<Unit> GetEnemiesInSight() {
        return enemiesInOwnSight;
    }

    public Unit GetCurrentTarget () {
        return currentTarget;
    }
    public void SetCurrentTarget (Unit targetUnit) {
        currentTarget = targetUnit;
    }



    /// <summary>
    /// 0 means shoot from the unit's own tile; 1 to 4 is the relativePos of the vantage chosen by
    /// GetTargetHitChance. StartWeaponAttack reads it to pick the step-out tile, so a hit chance
    /// query must come before the attack.
    /// </summary>
    private int currentTargetVantage;
    private Unit currentTarget;
    private Projectile projectile;
    /// <summary>
    /// The three currentAttack fields carry the outcome from StartWeaponAttack across the Invoke
    /// delays to ProjectileHit.
    /// </summary>
    private bool currentAttackHits;
    private bool currentAttackCrits;
    private int currentAttackDamage;

    private bool isPerformingCombo;             // Setting this to true disables active abilities so that the combo doesnt mess up
    public bool IsPerformingCombo { get { return isPerformingCombo; } }
    protected int comboStack;                // Added to damage per every subsequent combo member
    public int GetComboStack () { return comboStack; }
    public Queue<Unit> GetComboUnits() { return comboUnits; }
    /// <summary>
    /// Head of this unit's combo queue, which is the next attacker to fire at it; null when the
    /// queue is missing or empty.
    /// </summary>
    public Unit GetComboStarter {
        get {
            if (comboUnits == null || comboUnits.Count <= 0)
                return null;

            return comboUnits?.Peek();
        }
    }
    protected Queue<Unit> comboUnits;                  // The chain of units engaging the target currently in combo. Also determines if this unit is "ready" for combo
    
    public bool IsComboTargeted() {
        if (comboUnits != null && comboUnits.Count > 0) {
            return true;
        }

        return false;
    }

    /// <summary>
    /// True only while the unit has actions left or is inside a combo, still has resolve, and its
    /// owner has not yet checked in with TurnManager.
    /// </summary>
    public bool IsTurnActive {
        get {
            if (currentActions > 0 || IsPerformingCombo) {
                if (currentResolve > 0 && !TurnManager.instance.PlayerHasCheckedIn(owner))
                    return true;
            }
            return false;
        }
    }

    // Combat relevant definitions
    #endregion

    // Movement relevant definitions
    # region movedefs

    private static System.Threading.ManualResetEvent jumpEvent = new ManualResetEvent(false);
    #endregion


    #region abilityvars
    [SpaceAttribute]
    [HeaderAttribute("Changeable Stuff For Dev's")]
    [SerializeField] public UNIT_TYPE type = UNIT_TYPE.ENGINEER;
    /// <summary>
    /// Loaded from Resources in Setup when nothing is assigned; GetRangeModifier reads distance
    /// modifiers from it.
    /// </summary>
    [SerializeField] WeaponRangeModifiers weaponRangeModifiers;

    [Space]
    [HeaderAttribute("Abilities")]
    [SerializeField] public CustomAbility[] abilities;

    [SerializeField] GameObject unitModel;

    [HeaderAttribute("Weapon Attack")]
    [SerializeField] GameObject weaponAttackCharge;
    [SerializeField] Projectile weaponProjectile;
    [SerializeField] GameObject muzzlePoint;
    /// <summary>
    /// Seconds between the charge effect in ChargeAttack and the projectile launch.
    /// </summary>
    [SerializeField] float chargeTime = 1f;

    [HeaderAttribute("Sounds")]
    protected Animator animator;
    [SerializeField] UnitVoiceContainer unitVocals;
    /// <summary>
    /// Vocal cooldown in seconds: PlayVocal sets it to 2 and Update counts it down, so at most one
    /// vocal starts every 2 seconds.
    /// </summary>
    float vocalLimiterCount;
    public SECTR_AudioSource vocalSource;
    public SECTR_AudioSource footstepSounds;
    public SECTR_AudioSource weaponSounds;
    public SECTR_AudioCue ChargeCue;
    public SECTR_AudioCue ShotCue;
    public SECTR_AudioCue WeaponHitCue;

    #endregion
    /// <summary>
    /// Returns a new array of [current, max]; index 0 is the alive check used throughout the attack
    /// sequence.
    /// </summary>
    public int[] GetResolve() {
        return new int[] { currentResolve, maxResolve };
    }

    public int GetActionPoints () {
        return currentActions;
    }
    /// <summary>
    /// Fails without spending anything when fewer actions remain than cost. A cost below 2 halves
    /// remaining mobility, rounding up: 5 becomes 3, 3 becomes 2, 1 stays 1. The range is then
    /// rebuilt, and ResetMoveRange runs again because SetMoveRange clears the highlight for
    /// non-enemy units only.
    /// </summary>
    public bool UseActionPoint (int cost) {
        if (currentActions < cost)
            return false;

        currentActions -= cost;
        if (cost < 2)
            currentMobility =  Mathf.CeilToInt(currentMobility / 2f);
        SetMoveRange();
        ResetMoveRange();
        return true;
    }
    /// <summary>
    /// Updates only the flag above the unit; AttackDone pushes the new count to the HUD itself.
    /// </summary>
    public void UseAllActionPoints() {
        currentActions = 0;
        unitFlag?.UpdateActionPoints(currentActions);
    }

    public List<StatusEffect> Effects { get { return effects; } }
    /// <summary>
    /// Snapshot of the position and identity, used for example by BoardHighlighting.ResetMovePath
    /// after a move.
    /// </summary>
    public virtual UnitPackage GetUnitPackage () {
        return new UnitPackage {
            x = coords[0],
            y = coords[1],
            z = coords[2],
            id = id,
            owner = owner
        };
    }

    /// <summary>
    /// Must run before anything else on the unit: it sets id, owner, type and coords, starts the
    /// turn origin and mobility, places the unit on its tile, and builds the parts that later calls
    /// expect, namely animator, range modifiers, muzzle point, highlight, flag, ability copies and
    /// camera.
    /// </summary>
    public void Setup(int currentUnitID, int playernumber, UNIT_TYPE type, int[] coords) {
        this.id = currentUnitID;
        this.owner = playernumber;
        this.type = type;
        this.coords = coords;

        turnStartPos = coords;
        currentMobility = mobility;
        // Set to starting transform
        transform.position = Board.GetTileAtCoordinate(coords).transform.position + new Vector3(0, pathOffsetY, 0);

        // Save animator
        animator = GetComponentInChildren<Animator>();
        // Each unit gets a random animator cycleOffset between 0 and 1, so units set up together
        // need not share one value.
        animator.SetFloat("cycleOffset", UnityEngine.Random.Range(0f, 1f)); 

        //  Set weapon range multipliers
        if (weaponRangeModifiers == null) {
            weaponRangeModifiers = Resources.Load("Containers/WeaponRangeModifiers") as WeaponRangeModifiers;
        }

        // Create muzzlepoint
        if (muzzlePoint == null) {
            // Fallback muzzle as an empty child of the unit; charge effects and projectiles spawn
            // at its position.
            muzzlePoint = Instantiate(new GameObject(), base.gameObject.transform);
        }

        // Create Selection Highlight
        if (selectionHighlight == null) {
            selectionHighlight = Instantiate(BoardHighlighting.instance.vfxContainerTile.ActiveUnitVFX, this.gameObject.transform);
            selectionHighlight.transform.localPosition = new Vector3(0f, -0.5f, 0f);
        }
        // Rotation taken right after spawning, so ShowSelectionHighlight can undo any turn the
        // highlight inherits when the unit rotates.
        selectionHighlightStandardRotation = selectionHighlight.transform.rotation;
        selectionHighlight.SetActive(false);
        foreach (Renderer rend in selectionHighlight.GetComponentsInChildren<Renderer>()) {
            // Tints every renderer of the highlight with the owner's colour.
            rend.material.color = BoardHighlighting.GetColor(owner);
        }
            
        // Attributes with status effects applied, so the flag starts with effect-adjusted resolve
        // and actions.
        UnitAttributes attributes = GetModifiedAttributes();

        //  Set unit flag to above head
        if (unitFlag == null) {
            unitFlag = GetComponentInChildren<UnitFlag>();
        }
        if (unitFlag != null) {
            unitFlag.gameObject.SetActive(true);
            unitFlag.SetupAttributes(attributes.currentResolve, attributes.maxResolve, attributes.actions, type, owner);
        }

        // Setup abilities
        for (int i = 0; i < abilities.Length; i++) {
            // Replaces each assigned ability with a clone, so state changed later, such as
            // currentCooldown, belongs to this unit's copy and not to the original object.
            abilities[i] = Instantiate(abilities[i]);
        }

        CameraController.instance.SetupUnitCam(this);
    }

    /// <summary>
    /// Per-turn reset: ticks abilities, expires effects, refills actions, fixes the new turn origin
    /// and clears combo state held on this unit as a target. Enemies stop before the HUD and
    /// mobility step at the end.
    /// </summary>
    public void OnStartTurn () {
        foreach (CustomAbility ability in abilities) {
            ability.OnTurnStart();
        }

        // Iterates a ToArray copy so effects can be removed from the list inside the loop.
        foreach (StatusEffect effect in effects.ToArray()) {
            if (!effect.OnStartTurn()) {
                effects.Remove(effect);
                Destroy(effect);
            }
        }

        unitFlag?.UpdateEffects(this);

        currentActions = maxActions;
        IngameHUD.instance.UpdateUnitActionPoints(this, currentActions);
        turnStartPos = coords;
        
        if (comboUnits != null)
            comboUnits.Clear();
        comboStack = 0;
        isPerformingCombo = false;

        currentMobility = mobility;
        // Enemies skip the HUD update and the mobility bonus outside battle below.
        if (type == UNIT_TYPE.ENEMY)
            return;

        IngameHUD.instance.UpdateStatusEffects(this);

        // Outside battle non-enemy units move farther: mobility 5 gives 13.
        if (GameManager.Instance.battleState)
            currentMobility = mobility;
        else
            currentMobility = mobility + 8;
    }

    /// <summary>
    /// Restores the saved highlight rotation each time it is shown, so the ring does not follow the
    /// unit's current facing.
    /// </summary>
    public void ShowSelectionHighlight (bool show) {
        selectionHighlight.SetActive(show);
        if (show)
            selectionHighlight.transform.rotation = selectionHighlightStandardRotation;
    }

    /// <summary>
    /// Records whether the engineer's extra 90 degree aim turn is applied, so turning aim off
    /// rotates back only once.
    /// </summary>
    bool aimTurned;
    public void SetAimingState(bool aiming) {
        animator?.SetBool("isAiming", aiming);
        if (type == UNIT_TYPE.ENGINEER) {
            if (aiming) {
                // The engineer model is turned 90 degrees on top of facing the target. Turning aim
                // off reverses that turn, once.
                transform.LookAt(new Vector3(currentTarget.transform.position.x, transform.position.y, currentTarget.transform.position.z));
                transform.Rotate(0, 90, 0);
             }
             else if (aimTurned)
                transform.Rotate(0, -90, 0);
            aimTurned = aiming;
        }

    }

    /// <summary>
    /// Ending the aim state here also undoes the engineer's aim turn, so ResetAttack later finds
    /// aimTurned false and does not rotate again.
    /// </summary>
    public void PlayShootAnimation() {
        animator?.SetTrigger("isShooting");
        SetAimingState(false);
        if (weaponSounds)
            weaponSounds.Play();
    }

    /// <summary>
    /// Plays nothing while the cooldown runs, before the HUD is initialized, or when unitVocals has
    /// no cue for the type; a played cue blocks vocals for 2 seconds.
    /// </summary>
    public void PlayVocal(VOCAL_CUE type) {
        if (vocalSource && vocalLimiterCount <= 0 && IngameHUD.instance.initialized) {
            vocalSource.Cue = unitVocals.GetCue(type);
            if (vocalSource.Cue == null)
                return;

            vocalSource.Play();
            vocalLimiterCount = 2;
        }
    }

    /// <summary>
    /// Flood fills from turnStartPos, not the current tile, so moves already made this turn use up
    /// the same budget. The current tile is always added even if the fill left it out.
    /// </summary>
    public void SetMoveRange () {
        reachableTiles.Clear();
        if (type != UNIT_TYPE.ENEMY)
            ResetMoveRange();

        if (turnStartPos == null)
            turnStartPos = coords;
        reachableTiles = Pathfinding.GetAllReachableTiles(turnStartPos, GetModifiedAttributes().mobility);

        // Overwrite own position so that unit can cycle back without getting caught in stun locking
        reachableTiles.Add(Board.GetTileAtCoordinate(coords));
    }
    /// <summary>
    /// Takes a ready tile list: the unit's own tile is kept even though it is occupied by this
    /// unit, any other tile only if walkable.
    /// </summary>
    public void SetMoveRange (List<Tile> newTiles) {
        reachableTiles.Clear();
        ResetMoveRange();
        foreach (Tile tile in newTiles) {
            if (tile != null && tile.coordinates.SequenceEqual(coords))
                reachableTiles.Add(tile);
            else if (tile.isWalkable())
                reachableTiles.Add(tile);
        }
    }

    /// <summary>
    /// Clears the board's move range highlight for the id UnitManager maps this unit type to.
    /// </summary>
    private void ResetMoveRange() {
        BoardHighlighting.ResetMoveRange(UnitManager.GetUnitTargetId(type));
    }


    #region combat
    /// <summary>
    /// If the target already has a combo queue with members, only the unit at its head starts the
    /// combo and every other caller returns without attacking. Without a target the attack is reset
    /// and its cooldown refunded.
    /// </summary>
    public void InitializeCombatCurrent () {
        if (currentTarget != null) {
            if (currentTarget.comboUnits != null) {
                if (currentTarget?.comboUnits?.Count > 0) {
                    if (currentTarget?.comboUnits?.Peek() == this) {
                        StartComboCurrent();
                    }
                    return;
                }
            }
            InitializeCombat(currentTarget);
        }
        else {
            ResetAttack();
            RefundAttack();
        }
    }
    /// <summary>
    /// Joins the target's combo queue instead of firing now. A unit already in a combo returns
    /// without enqueuing twice. Joining raises the target's comboStack, which raises hit, crit and
    /// damage for the attackers that fire later.
    /// </summary>
    public void InitializeComboCurrent() {
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        if (currentTarget.comboUnits == null)
            currentTarget.comboUnits = new Queue<Unit>();

        if (!isPerformingCombo)
            currentTarget.comboUnits.Enqueue(this);
        else
            return;

        isPerformingCombo = true;

        BoardHighlighting.instance.RpcResetMoveRange((int)type);
        currentTarget?.unitFlag?.SetCoopIcon(true);
        if (currentTarget != null)
            currentTarget.comboStack++;
        UnitManager.instance.UpdateUnitPanels();

        abilities[0].Reset(this);
        UnitManager.instance.InitializeCombatCombo(this, currentTarget);
    }
    /// <summary>
    /// Same join as InitializeComboCurrent without the already-in-combo guard, plus facing the
    /// defender, focusing its tile and drawing the attack line.
    /// </summary>
    public void InitializeComboRelayed (Unit defender) {
        SetCurrentTarget(defender);
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        if (currentTarget.comboUnits == null)
            currentTarget.comboUnits = new Queue<Unit>();

        currentTarget.comboUnits.Enqueue(this);

        isPerformingCombo = true;

        RotateToTile(defender.coords);

        GameManager.GetPlayerInstance(owner).focusedTile = Board.GetTileAtCoordinate(defender.coords);

        BoardHighlighting.instance.DrawAttackTargetPath(type, coords, currentTarget.coords, 2);

        if (currentTarget != null)
            currentTarget.comboStack++;
        UnitManager.instance.UpdateUnitPanels();
    }

    /// <summary>
    /// Makes the unit at the head of the target's queue fire, which may be a different unit from
    /// this one. The camera switch gets true as its last argument when the target tile is not
    /// visible from this unit.
    /// </summary>
    public void StartComboCurrent () {
        if (currentTarget == null || currentTarget?.comboUnits.Count <= 0 || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        CameraController.instance.SwitchToUnitCam(currentTarget.comboUnits.Peek().type, currentTarget.transform, !CheckTileVisibility(Board.GetTileAtCoordinate(currentTarget.coords)));

        currentTarget.comboUnits.Peek().InitializeCombat(currentTarget);
    }
    /// <summary>
    /// Clears combo state on the target as well as here; currentTarget must be set when this is
    /// called.
    /// </summary>
    public void EndCombo() {
        isPerformingCombo = false;
        currentTarget.EndCurrentComboRelayed();
        currentTarget = null;
    }
    /// <summary>
    /// Runs on the defender and expects comboUnits to exist already.
    /// </summary>
    public void EndCurrentComboRelayed() {
        comboStack = 0;
        comboUnits.Clear();
    }
    /// <summary>
    /// Rolls the attack locally: hit first, which also picks currentTargetVantage, then damage,
    /// then crit. Dequeuing the head of the target's combo queue removes this attacker, so
    /// AttackDone finds only the units still waiting.
    /// </summary>
    public void InitializeCombat (Unit targetUnit) {
        SetCurrentTarget(targetUnit);
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        if (currentTarget?.GetComboUnits() != null && currentTarget?.GetComboUnits().Count > 0) {
            currentTarget.comboUnits.Dequeue();
        }

        lastActiveAbility = 0;

        UnitAttributes attributes = GetModifiedAttributes();
        // Roll to hit
        bool hits = HitCheck(attributes.aim);

        if (type != UNIT_TYPE.ENEMY) {
            BoardHighlighting.instance.DeleteTarget(type);
            IngameHUD.instance.ShowActionPanel(false);

            // The miss streak feeds GetHiddenSquadHitChanceModifiers: one hit clears it, each miss
            // adds one.
            if (hits)
                GameManager.GetPlayerInstance(owner).concurrentMisses = 0;
            else
                GameManager.GetPlayerInstance(owner).concurrentMisses++;
        }
        else
            GetComponent<Enemy>().SetActing(true);

        int maxDamage = GetMaxDamage(attributes.weaponDamageMax);
        // Unity's integer Random.Range excludes the maximum, so min 2 and max 4 roll 2 or 3.
        int damageDone = UnityEngine.Random.Range(attributes.weaponDamageMin, maxDamage);
        bool crits = CritCheck();
        if (crits)
            damageDone = Mathf.CeilToInt(damageDone * attributes.critModifier);

        // UnitManager gets the same rolled values that are then played out locally.
        UnitManager.instance.InitializeCombat(this, targetUnit, hits, crits, damageDone);
        StartWeaponAttack(hits, crits, damageDone);
    }

    /// <summary>
    /// Raises the damage ceiling by comboDamageBonus per combo member beyond the first: with a max
    /// of 4, comboStack 3 and bonus 1 it returns 6.
    /// </summary>
    private int GetMaxDamage(int weaponDamageMax) {
        if (currentTarget.comboStack > 1)
            weaponDamageMax += comboDamageBonus * (currentTarget.comboStack - 1);
        return weaponDamageMax;
    }

    /// <summary>
    /// Plays out an attack whose hit, crit and damage were decided elsewhere; nothing is rolled. It
    /// still dequeues the combo head and turns and frames the camera like a local attack.
    /// </summary>
    public void StartWeaponAttackRelayed(Unit targetUnit, bool attackHits, bool attackCrits, int damageDone) {
        SetCurrentTarget(targetUnit);
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        lastActiveAbility = 0;

        if (type == UNIT_TYPE.ENEMY)
            GetComponent<Enemy>().SetActing(true);

        if (currentTarget?.GetComboUnits() != null && currentTarget?.GetComboUnits().Count > 0) {
            currentTarget.comboUnits.Dequeue();
        }

        RotateToTile(targetUnit.coords);
        
        if (type != UNIT_TYPE.ENEMY)
            GameManager.GetPlayerInstance(owner).focusedTile = Board.GetTileAtCoordinate(targetUnit.coords);

        CameraController.instance.PanToTile(Board.GetTileAtCoordinate(coords));

        StartWeaponAttack(attackHits, attackCrits, damageDone);
    }

    /// <summary>
    /// Slides toward the vantage tile for about one second of accumulated deltaTime, with a lerp
    /// factor that grows each frame, while easing rotation toward the movement direction. It then
    /// aims at the target and returns to the saved pose 3 seconds later.
    /// </summary>
    IEnumerator LerpToTile(int[] newCoords, Unit targetUnit) {
        float time = 0;
        Vector3 target = Board.GetTileAtCoordinate(newCoords).transform.position + new Vector3(0, pathOffsetY, 0);
        while (time < 1) {
            transform.position = Vector3.Lerp(transform.position, target, time);
            Quaternion lookRot = Quaternion.LookRotation(target - transform.position);
            if (type == UNIT_TYPE.ENGINEER)
                lookRot *= Quaternion.Euler(0, 90, 0);
            transform.rotation = Quaternion.Slerp(transform.rotation, lookRot, 2f*Time.deltaTime);
            time += Time.deltaTime;

            yield return new WaitForFixedUpdate();
        }

        TakeAim(targetUnit);
        Invoke("ReturnToPos", 3f);
    }
    /// <summary>
    /// Restores the pose saved by StartWeaponAttack; does nothing if none was saved.
    /// </summary>
    void ReturnToPos() {
        if (preVantagePos == null)
            return;

        base.gameObject.transform.position = preVantagePos.Value;
        base.gameObject.transform.rotation = preVantageRot;
    }

    /// <summary>
    /// Nullable so that no saved pose can be told apart from a saved origin.
    /// </summary>
    Vector3? preVantagePos;
    Quaternion preVantageRot;
    /// <summary>
    /// Locks input, saves the pre-attack pose and stores the outcome for ProjectileHit. For a
    /// vantage it steps out: 1 is y+1, 2 is x+1, 3 is y-1, 4 is x-1, and the target's side on the
    /// other axis picks the step animation. For example, vantage 1 with the target at lower x plays
    /// stepRightShoot.
    /// </summary>
    void StartWeaponAttack (bool attackHits, bool attackCrits, int damageDone) {
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        IngameHUD.instance.LockControls(true);

        preVantagePos = this.gameObject.transform.position;
        preVantageRot = this.gameObject.transform.rotation;
        currentAttackHits = attackHits;
        currentAttackCrits = attackCrits;
        currentAttackDamage = damageDone;

        // The combo flag ends as soon as this unit fires, so IsTurnActive then depends on actions
        // alone.
        isPerformingCombo = false;

        if (currentTargetVantage != 0) {
            int[] newCoords = (int[])coords.Clone();
            switch(currentTargetVantage) {
                case 1:
                    newCoords[1] += 1;

                    if (type != UNIT_TYPE.ENGINEER) {
                        if (currentTarget.coords[0] < coords[0])
                            animator.SetTrigger("stepRightShoot");
                        else
                            animator.SetTrigger("stepLeftShoot"); 
                    }
                    break;
                case 2:
                    newCoords[0] += 1;

                    if (type != UNIT_TYPE.ENGINEER) {
                        if (currentTarget.coords[1] > coords[1])
                            animator.SetTrigger("stepRightShoot");
                        else
                            animator.SetTrigger("stepLeftShoot"); 
                    }
                    break;
                case 3:
                    newCoords[1] -= 1;

                    if (type != UNIT_TYPE.ENGINEER) {
                        if (currentTarget.coords[0] > coords[0])
                            animator.SetTrigger("stepRightShoot");
                        else
                            animator.SetTrigger("stepLeftShoot"); 
                    }
                    break;
                case 4:
                    newCoords[0] -= 1;

                    if (type != UNIT_TYPE.ENGINEER) {
                        if (currentTarget.coords[1] < coords[1])
                            animator.SetTrigger("stepRightShoot");
                        else
                            animator.SetTrigger("stepLeftShoot"); 
                    }
                    break;
            }

            StartCoroutine(LerpToTile(newCoords, currentTarget));
        }

        SetAimingState(true);
        PlayVocal(VOCAL_CUE.ATTACK);
        if (type == UNIT_TYPE.ENGINEER) {
            GetComponent<TyroneUnit>().shield.GetComponent<Animator>().Play("Shield_Lower");
            // The engineer lowers its shield first; both paths charge after 0.8 seconds.
            Invoke("ChargeAttack", 0.8f);
        }
        else
            Invoke("ChargeAttack", 0.8f);
    }


    

    /// <summary>
    /// Spawns the charge effect on the muzzle, plays the charge cue and schedules the launch after
    /// chargeTime. For enemies the camera pans to the midpoint between attacker and target tiles.
    /// </summary>
    private void ChargeAttack() {
        // Visual feedback
        GameObject vfxCharge = Instantiate(weaponAttackCharge, muzzlePoint.transform.position, muzzlePoint.transform.rotation, muzzlePoint.transform);

        if (ChargeCue != null) {
            weaponSounds.Cue = ChargeCue;
            weaponSounds.Play();
        }
        
        
        if (type == UNIT_TYPE.ENGINEER)
            Invoke("LaunchProjectile", chargeTime);
        else
            Invoke("LaunchProjectile", chargeTime);
        
        if (type == UNIT_TYPE.ENEMY) {
            CameraController.instance.PanToPosition((Board.GetTileAtCoordinate(currentTarget.coords).transform.position + Board.GetTileAtCoordinate(coords).transform.position) / 2f);
        }
    }

    /// <summary>
    /// Checks the target again because it may have gone down during the charge delay. The
    /// projectile faces 1 unit above the target's position and is set up with a point 1.4 units
    /// above it and this unit.
    /// </summary>
    private void LaunchProjectile () {
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }

        if (ShotCue != null) {
            weaponSounds.Cue = ShotCue;
            weaponSounds.Play();
        }

        CameraController.instance.Glitch(true, 0.4f);

        projectile = Instantiate(weaponProjectile, muzzlePoint.transform.position, Quaternion.identity);
        projectile.transform.LookAt(currentTarget.transform.position + new Vector3(0, 1f, 0));
        projectile.Setup(currentTarget.transform.position + new Vector3(0, 1.4f, 0), this);

        PlayShootAnimation();
    }

    /// <summary>
    /// Applies the outcome stored by StartWeaponAttack, not a new roll, then destroys the
    /// projectile. The engineer raises its shield even if the attack is aborted. AttackDone is
    /// scheduled 2 seconds later so the hit can play.
    /// </summary>
    public void ProjectileHit () {
        if (type == UNIT_TYPE.ENGINEER)
            GetComponent<TyroneUnit>().shield.GetComponent<Animator>().Play("Shield_Raise");

        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0) {
            ResetAttack();
            RefundAttack();
            return;
        }
        Invoke("AttackDone", 2f);

        if (currentAttackHits)
            currentTarget.GetHit(currentAttackDamage, currentAttackCrits);
        else
            currentTarget.GetMissed();
        
        if (WeaponHitCue != null) {
            weaponSounds.Cue = WeaponHitCue;
            weaponSounds.Play();
        }

        Destroy(projectile.gameObject);
    }

    /// <summary>
    /// Non-enemy attackers always spend all actions here. If units are still queued on the target,
    /// only the master client starts the next one, while every client lowers the target's
    /// comboStack; otherwise an enemy target that is still up gets its combo target state reset and
    /// input unlocks. ResetAttack always runs last.
    /// </summary>
    private void AttackDone() {
        if (currentTarget == null || currentTarget.GetResolve()[0] <= 0)
            PlayVocal(VOCAL_CUE.VICTORY);
        if (type == UNIT_TYPE.ENEMY)
            GetComponent<Enemy>().SetActing(false);
        else {
            UseAllActionPoints();
            IngameHUD.instance.UpdateUnitActionPoints(this, GetActionPoints());
            Unit target = currentTarget;
            if (target?.comboUnits?.Count > 0) {
                if (PhotonNetwork.IsMasterClient) {
                    StartComboCurrent();
                }
                target.comboStack--;
            }
            else {
                if (currentTarget != null && currentTarget.GetComponent<Enemy>() && currentTarget.GetResolve()[0] > 0)
                    currentTarget.GetComponent<Enemy>().ResetComboTargetState();

                IngameHUD.instance.LockControls(false);
            }

            
        }

        ResetAttack();
    }

    /// <summary>
    /// Clears the aim pose, then for non-enemies resets the ability, drops combo state and target,
    /// recomputes vision and unlocks input.
    /// </summary>
    public void ResetAttack () {
        if (type == UNIT_TYPE.ENGINEER) {
            // Undoes the engineer's 90 degree aim turn unless the shot already did. Enemies stop
            // here and skip the HUD and ability reset.
            SetAimingState(false);
        }
        if (type == UNIT_TYPE.ENEMY)
            return;

        unitFlag?.gameObject.SetActive(true);
        UnitManager.instance.ResetAbility(this);
        ResetCombo();
        CheckVisibility();
        IngameHUD.instance.LockControls(false);
    }

    /// <summary>
    /// Zeroing the first ability's cooldown lets a non-enemy unit retry an attack that was
    /// cancelled.
    /// </summary>
    private void RefundAttack() {
        if (type == UNIT_TYPE.ENEMY)
            return;

        abilities[0].currentCooldown = 0;
    }

    /// <summary>
    /// Non-enemy chances are scaled by difficulty and rounded up (45 on Casual becomes 54), and
    /// above 50 the hidden modifiers are added (two misses in a row add 20, giving 74). The roll is
    /// 1 to 99, so 99 or more always hits and 0 never does.
    /// </summary>
    private bool HitCheck (int hitChance) {
        if (currentTarget == null)
            return false;

        int toHit = GetTargetHitChance(currentTarget);

        if (type != UNIT_TYPE.ENEMY) {
            toHit = Mathf.CeilToInt(toHit * GetHitChanceDifficultyModifier());
            if (toHit > 50)
                toHit += GetHiddenSquadHitChanceModifiers(toHit);
        }

        int roll = UnityEngine.Random.Range(1, 100);

        bool hits = false;
        if (toHit >= roll)
            hits = true;
        return hits;
    }

    /// <summary>
    /// GetCurrentCritChance already includes the combo crit bonus, and non-enemy attackers add it
    /// once more here: with comboStack 3 and bonus 15 that is +30 there and +30 here. The same 1 to
    /// 99 roll is used.
    /// </summary>
    private bool CritCheck () {
        if (currentTarget == null)
            return false;

        int currentCrit = GetCurrentCritChance();

        if (type != UNIT_TYPE.ENEMY) {
            if (currentTarget.comboStack > 1)
                currentCrit += comboCritBonus * (currentTarget.comboStack - 1);
        }

        int roll = UnityEngine.Random.Range(1, 100);

        bool crits = false;
        if (currentCrit >= roll)
            crits = true;
        return crits;
    }

    /// <summary>
    /// With vantages, the target counts as flanked if any vantage tile flanks it, and the own tile
    /// is not tested; without vantages only the own tile is tested.
    /// </summary>
    public bool GetTargetFlanked(Unit targetUnit) {
        if (targetUnit == null)
            return false;

        bool flanking = false;
        if (vantages.Count > 0) {
            // Various positions to attack from
            foreach (Vantage vantage in vantages) {
                bool flank = GetTargetFlanked(targetUnit, vantage.tile.coordinates);
                flanking = flanking || flank;
            }
        }
        else {
            flanking = GetTargetFlanked(targetUnit, coords);
        }

        return flanking;
    }

    /// <summary>
    /// An Environment blocking the line at 1.5 height means no flank. Then each cover neighbour of
    /// the target is checked: on an axis where the cover sits beside the target, the attacker
    /// flanks if it is not beyond the cover. With the target at x 5 and cover at x 6, an attacker
    /// at x 3 flanks and one at x 8 does not. The loop stops on the first cover that still shields,
    /// so the result is true only when every cover is flanked, and false when there is no cover.
    /// </summary>
    public bool GetTargetFlanked(Unit targetUnit, int[] ownCoords) {
        if (targetUnit == null)
            return false;

        RaycastHit hit;
        if (Physics.Linecast(Board.GetTileAtCoordinate(ownCoords).transform.position + new Vector3(0, 1.5f, 0), targetUnit.transform.position + new Vector3(0, 1.5f, 0), out hit, environmentMask, QueryTriggerInteraction.Ignore)) {
            if (hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.GetComponent<Environment>())
                return false;
        }
        
        bool flanking = false;
        
        foreach (Tile cover in Board.GetAllCoversInNeighbours(targetUnit.coords)) {
            bool xFlank = false;
            if (cover.coordinates[0] > targetUnit.coords[0]) {
                if (cover.coordinates[0] > ownCoords[0])
                    xFlank = true;
                else 
                    xFlank = false;
            }
            else if (cover.coordinates[0] < targetUnit.coords[0]) {
                if (cover.coordinates[0] < ownCoords[0])
                    xFlank = true;
                else 
                    xFlank = false;
            }

            bool yFlank = false;
            if (cover.coordinates[1] > targetUnit.coords[1]) {
                if (cover.coordinates[1] > ownCoords[1])
                    yFlank = true;
                else 
                    yFlank = false;
            }
            else if (cover.coordinates[1] < targetUnit.coords[1]) {
                if (cover.coordinates[1] < ownCoords[1])
                    yFlank = true;
                else
                    yFlank = false;
            }

            flanking = xFlank || yFlank;
            // A cover that still shields the target stops the flank, whatever the others do.
            if (!flanking)
                break;
        }
        
        return flanking;
    }

    /// <summary>
    /// Effect-modified crit chance plus the combo bonus plus the flank bonus, with the flank
    /// checked from the own tile only: 15 with a flank gives 35.
    /// </summary>
    public int GetCurrentCritChance () {
        if (currentTarget == null)
            return 0;

        int toCrit = GetModifiedAttributes().critChance;

        if (currentTarget.comboStack > 1)
            toCrit += comboCritBonus * (currentTarget.comboStack - 1);

        // Flanking from the current tile adds the flanking crit bonus.
        if (GetTargetFlanked(currentTarget, coords))
            toCrit += flankingCritBonus;
        
        return toCrit;
    }

    /// <summary>
    /// Vantages are tried only when the target tile is not visible from the unit's position; the
    /// best one wins and is recorded in currentTargetVantage. If no vantage scores above 0 the
    /// result is 0 and the unit shoots from its own tile. The result is clamped to 0..100.
    /// </summary>
    public int GetTargetHitChance (Unit targetUnit) {
        if (targetUnit == null)
            return 0;

        int highestHitChance = 0;
        currentTargetVantage = 0;
        if (vantages.Count > 0 && !CheckTileVisibility(Board.GetTileAtCoordinate(targetUnit.coords))) {
            // Various positions to attack from
            foreach (Vantage vantage in vantages) {
                int calculatedHitChance = CalculateHitChance(targetUnit, GetModifiedAttributes().aim, vantage.tile.coordinates);
                if (calculatedHitChance > highestHitChance) {
                    currentTargetVantage = vantage.relativePos;
                    highestHitChance = calculatedHitChance;
                }
            }
        }
        else {
            // single position
            currentTargetVantage = 0;
            highestHitChance = CalculateHitChance(targetUnit, GetModifiedAttributes().aim, coords);
        }

        return Mathf.Clamp(highestHitChance, 0, 100);
    }

    /// <summary>
    /// aim - dodge + range modifier + high ground, minus the target's cover unless flanked from
    /// pos, plus combo. With aim 5, dodge 15, a range modifier of 70, high ground 20 and low cover
    /// 20 that is 60; comboStack 2 makes it 70. High ground uses the unit's own coords, not pos.
    /// </summary>
    private int CalculateHitChance(Unit targetUnit, int aim, int[] pos) {
        if (targetUnit == null)
            return 0;

        int toHit = aim - targetUnit.GetModifiedAttributes().dodge + GetRangeModifier(targetUnit, pos) + GetHighGroundBonus(targetUnit);

        if (!GetTargetFlanked(targetUnit, pos))
            toHit -= targetUnit.GetCoverBonus();

        if (targetUnit.comboStack > 1)
            toHit += comboHitBonus * (targetUnit.comboStack - 1);

        return toHit;
    }

    /// <summary>
    /// Casual scales chances by 1.2 and Operator by 1.1; every other difficulty leaves them as they
    /// are.
    /// </summary>
    private float GetHitChanceDifficultyModifier () {
        switch(GameManager.GetDifficulty()) {
            case 0:             // Casual
                return 1.2f;
            case 1:             // Operator
                return 1.1f;
            case 2:             // Veteran
                return 1f;
            case 3:             // Impossible
                return 1f;
            default:            // All others
                return 1f;
        }
    }

    /// <summary>
    /// Hidden bonus for players above 50: Casual gives 10 per miss in a row and 15 per dead squad
    /// member, Operator and unknown values 10 each, Veteran 15 per miss only, Impossible nothing.
    /// </summary>
    private int GetHiddenSquadHitChanceModifiers(int currentHitChance) {
        if (currentHitChance < 50)
            return 0;

        int hitModifiers = 0;
        switch(GameManager.GetDifficulty()) {
            case 0:             // Casual
                hitModifiers += GameManager.GetPlayerInstance(owner).concurrentMisses * 10;
                hitModifiers += UnitManager.instance.GetDeadSquadMembers() * 15;
                break;
            case 1:             // Operator
                hitModifiers += GameManager.GetPlayerInstance(owner).concurrentMisses * 10;
                hitModifiers += UnitManager.instance.GetDeadSquadMembers() * 10;
                break;
            case 2:             // Veteran
                hitModifiers += GameManager.GetPlayerInstance(owner).concurrentMisses * 15;
                break;
            case 3:             // Impossible
                break;
            default:            // All others
                hitModifiers += GameManager.GetPlayerInstance(owner).concurrentMisses * 10;
                hitModifiers += UnitManager.instance.GetDeadSquadMembers() * 10;
                break;
        }

        return hitModifiers;
    }

    /// <summary>
    /// Best range modifier over the vantages, or the own tile when there are none. The running best
    /// starts at 0, so with vantages a negative modifier is never returned.
    /// </summary>
    private int GetRangeModifier(Unit targetUnit) {
        int rangeMod = 0;
        if (vantages.Count > 0) {
            // Various positions to attack from
            foreach (Vantage vantage in vantages) {
                int calculatedChance = GetRangeModifier(targetUnit, vantage.tile.coordinates);
                if (calculatedChance > rangeMod)
                    rangeMod = calculatedChance;
            }
        }
        else {
            // single position
            rangeMod = GetRangeModifier(targetUnit, coords);
        }

        return rangeMod;
    }
    /// <summary>
    /// Distance is the larger of the x and y gaps, clamped to 0..27: own (2,3) against target (7,5)
    /// gives 5, which is then looked up in the table for the weapon's range class.
    /// </summary>
    private int GetRangeModifier(Unit targetUnit, int[] ownCoords) {
        // Get diagonal distance
        int xDist = Mathf.Abs(ownCoords[0] - targetUnit.coords[0]);
        int yDist = Mathf.Abs(ownCoords[1] - targetUnit.coords[1]);
        int dist = Mathf.Clamp(Math.Max(xDist, yDist), 0, 27);       // Clamp to average distance seen for map size 16x16

        switch (weaponRange) {
            case WEAPON_RANGE.SHORT:
                return weaponRangeModifiers.GetShortModifier(dist);
            case WEAPON_RANGE.MEDIUM:
                return weaponRangeModifiers.GetMediumModifier(dist);
            case WEAPON_RANGE.LONG:
                return weaponRangeModifiers.GetLongModifier(dist);
            default:
                return 0;
        }
    }
    /// <summary>
    /// Flat +20 when this unit's height level is strictly above the target's.
    /// </summary>
    private int GetHighGroundBonus (Unit target) {
        if (coords[2] > target.coords[2])
            return 20;
        return 0;
    }
    /// <summary>
    /// The cover state set by UpdateCoverState becomes a penalty to attackers: none 0, low 20, high
    /// 40.
    /// </summary>
    private int GetCoverBonus () {
        switch(coverState) {
            case COVER_STATE.NONE:
                return 0;
            case COVER_STATE.LOW:
                return 20;
            case COVER_STATE.HIGH:
                return 40;
            default:
                return 0;
        }
    }

    public void GetMissed () {
        unitFlag?.ShowMissFeedback();
    }
    /// <summary>
    /// Resolve never drops below 0. When it reaches 0, an enemy frees its tile, leaves shared
    /// sight, notifies every kill objective, destroys its flag after 1.5 seconds, disables this
    /// component (stopping Update) and resets every attacker still queued on it; a non-enemy
    /// triggers the defeat check.
    /// </summary>
    public void GetHit(int damage, bool attackCrits) {
        currentResolve -= damage;
        currentResolve = Mathf.Max(0, currentResolve);
        unitFlag?.UpdateResolve(currentResolve);

        unitFlag?.ShowDamageFeedback(damage, attackCrits);
        IngameHUD.instance.UpdateUnitResolve(this, currentResolve);


        animator?.SetTrigger("GetHit");
        PlayVocal(VOCAL_CUE.HURT);
        if (currentResolve <= 0) {
            if (type == UNIT_TYPE.ENEMY) {
                Board.GetTileAtCoordinate(coords).unit = null;
                UnitManager.instance.RemoveEnemyFromSight(this);
                UnitManager.instance.CheckUnitSights();
                foreach (ObjectiveKill objective in FindObjectsOfType<ObjectiveKill>())
                    objective.EnemyKilled();
                Destroy(unitFlag.gameObject, 1.5f);
                this.enabled = false;
                if (comboUnits != null && comboUnits.Count > 0) {
                    foreach (Unit combatant in comboUnits) {
                        combatant.ResetCombo();
                    }
                }
            }
            else {
                GameManager.Instance.CheckDefeat();
            }

            PlayVocal(VOCAL_CUE.DOWN);
            if (animator)
                animator.SetBool("isDead", true);
        }
    }

    /// <summary>
    /// Drops this unit's combo role and target and resets its first ability and the owner's select
    /// highlights.
    /// </summary>
    private void ResetCombo () {
        isPerformingCombo = false;
        UnitHighlighting.ResetSelectHighlights(owner);
        abilities[0].Reset(this);
        currentTarget = null;
    }


    
    #endregion

    public void ClearSight () {
    }
    /// <summary>
    /// Scans tiles in cross range up to visionRange. A tile on the visible layer or higher can
    /// reveal an ambushing enemy even without line of sight; a visible tile is added to shared
    /// vision, and a new engagement there returns true at once, skipping CheckOwnSight. Otherwise
    /// own sight is refreshed and the result says whether an ambush was found.
    /// </summary>
    public bool CheckVisibility () {
        bool enemyHasLOS = false;

        // Reset Sight
        foreach(Tile tile in Board.GetTilesInCrossRange3D(coords, visionRange)) {
            // Check if you discovered an ambushing enemy
            if (tile.gameObject.layer >= Tile.visibleLayer && EngageEnemy(tile))
                enemyHasLOS = true;

            if (CheckTileVisibility(tile)) {
                UnitManager.instance.AddTileVision(tile);

                // Check if you discovered an enemy
                if (EngageEnemy(tile))
                    return true;
            }
        }

        CheckOwnSight();
        return enemyHasLOS;
        
    }

    /// <summary>
    /// True only the first time an encounter is engaged; Engage returns the enemies drawn in, and
    /// each is revealed and added to shared sight. An already engaged enemy is only added to sight.
    /// </summary>
    private bool EngageEnemy (Tile tile) {
        if (tile.unit == null || tile.unit.GetResolve()[0] <= 0) return false;
        if (tile.unit is Enemy) {
            if (!tile.unit.GetComponent<Enemy>().IsEngaged) {
                PlayVocal(VOCAL_CUE.DETECT);
                foreach(Enemy enemyEngaged in tile.unit.GetComponent<Enemy>().Engage(this)) {
                    UnitManager.instance.AddTileVision(Board.GetTileAtCoordinate(enemyEngaged.coords));
                    UnitManager.instance.AddEnemyToSight(enemyEngaged);
                }
                
                return true;
            }
            else {  // If encounter was already engaged beforehand
                UnitManager.instance.AddEnemyToSight(tile.unit.GetComponent<Enemy>());
            }
        }

        return false;
    }

    /// <summary>
    /// Casts a line between points 1 unit above the unit and the tile. A hit on anything but the
    /// tile itself hides the tile, unless its height is exactly 1 above its base height.
    /// </summary>
    public bool CheckTileVisibility (Tile tile) {
        bool visibleTile = true;

        if (tile == null && tile.environment == null)
            return false;

        Vector3 start = this.gameObject.transform.position + Vector3.up;
        Vector3 end = tile.transform.position + Vector3.up;
        RaycastHit hit;
        
        if (Physics.Linecast(start, end, out hit, environmentMask, QueryTriggerInteraction.Ignore)) {
            if (hit.collider != null && hit.collider.gameObject != null && tile.gameObject != hit.collider.gameObject) {
                // Set high obstruction check to false when sight is obstructable by higher sight, used for changes in height level
                if (tile.Height - tile.BaseHeight != 1)    
                    visibleTile = false;
            }        
        }

        return visibleTile;
    }

    /// <summary>
    /// Only an Environment at least 3 levels above the target's tile or this unit's tile blocks an
    /// attack. With tiles at 0 and 1, an obstacle of height 3 blocks and one of height 2 does not.
    /// </summary>
    private bool CheckIfAttackable (Tile ownTile, Unit unit) {
        Tile otherTile = Board.GetTileAtCoordinate(unit.coords);
        
        Vector3 start = ownTile.transform.position + new Vector3(0, pathOffsetY, 0) + Vector3.up;
        Vector3 end = unit.transform.position + Vector3.up;
        RaycastHit hit;

        if (Physics.Linecast(start, end, out hit, environmentMask, QueryTriggerInteraction.Ignore)) {
            if (hit.collider != null && hit.collider.gameObject != null && hit.collider.gameObject.GetComponent<Environment>()) {
                if (hit.collider.gameObject.GetComponent<Environment>().height >= otherTile.Height + 3 || hit.collider.gameObject.GetComponent<Environment>().height >= Board.GetTileAtCoordinate(coords).Height + 3)     // Check if raycast  is still above opponents VISUAL height
                    return false;
            }
        }
        
        return true;
    }

    /// <summary>
    /// Rebuilds this unit's attackable list from the shared enemy list, skipping downed enemies and
    /// trying vantage tiles only when the own tile cannot reach an enemy.
    /// </summary>
    public void CheckOwnSight () {
        // Check enemies
        enemiesInOwnSight.Clear();
        foreach(Unit enemy in UnitManager.instance.GetEnemiesInSight()) {
            if (enemy.GetResolve()[0] <= 0)
                continue;

            // Attacker Position tiles
            if (CheckIfAttackable(Board.GetTileAtCoordinate(coords), enemy)) {
                if (!enemiesInOwnSight.Contains(enemy))
                    enemiesInOwnSight.Add(enemy);
            }
            else if (vantages.Count > 0) {
                // Check vantages if the main tile can't attack the enemy
                foreach (Vantage vantage in vantages) {
                    // In case main tile is not attackable, look at popout tiles and check if enemy is in range from those
                    if (CheckIfAttackable(vantage.tile, enemy) && !enemiesInOwnSight.Contains(enemy)) {
                        enemiesInOwnSight.Add(enemy);
                    }
                }
            }
        }
    }


    #region PositionalStuff
    // Position/Rotation related stuff
    public void UpdateCoverState() {
        // Vantages are refreshed here, so hit chance, flank and sight checks use the popout tiles
        // of the new position.
        vantages = Board.GetVantages(coords);

        bool covered = false;
        Tile targetTile = Board.GetTileAtCoordinate(coords);

        foreach (Tile tile in Board.GetNeighbourTilesCross2D(coords)) {
            // Check all 4 neighbour Tiles in plus formation
            if (tile != targetTile)
            {
                // A player unit next to an allied engineer counts as in low cover even on flat
                // ground.
                if (type != UNIT_TYPE.ENEMY && tile.unit != null && tile.unit.type == UNIT_TYPE.ENGINEER) {
                    if (animator)
                        animator.SetBool("inLowCover", true);

                    coverState = COVER_STATE.LOW;
                    covered = true;
                }
                // Check height difference
                if (tile.Height - targetTile.Height > 0)
                {
                    if (tile.Height - targetTile.Height == 1) {
                        // Crouch
                        if (animator)
                            animator.SetBool("inLowCover", true);

                        coverState = COVER_STATE.LOW;
                        covered = true;
                    }
                    else if (tile.Height - targetTile.Height >= 1)
                    {
                        // StandUp
                        SetMoveRotation(targetTile, tile);

                        if (animator) {
                            animator.SetBool("inHighCover", true);
                            transform.Rotate(0, 180, 0);
                        }
                            

                        coverState = COVER_STATE.HIGH;
                        covered = true;
                        break;
                    }
                    SetMoveRotation(targetTile, tile);
                }
            }
        }

        // The animator must exist here, because these calls have no null check.
        if (!covered) {
            animator.SetBool("inHighCover", false);
            animator.SetBool("inLowCover", false);
            coverState = COVER_STATE.NONE;
        }
        
    }

    /// <summary>
    /// Units in high cover keep their facing. Others face the target, the engineer adds its 90
    /// degree turn, and the cover poses are cleared.
    /// </summary>
    public void TakeAim(Unit targetUnit) {
        if (coverState == COVER_STATE.HIGH)
            return;

        RotateToTile(targetUnit.coords);
        if (type == UNIT_TYPE.ENGINEER)
            transform.Rotate(0, 90, 0);

        animator.SetBool("inHighCover", false);
        animator.SetBool("inLowCover", false);
    }

    #endregion

    /// <summary>
    /// Returns null when the first ability is not an AttackAbility.
    /// </summary>
    public AttackAbility GetAttackAbility () {
        if (abilities[0] is AttackAbility)
            return abilities[0] as AttackAbility;
        else
            return null;
    }

    

    public virtual void OnStartAttack() {

    }
    public virtual void OnEndAttack() {

    }
    /// <summary>
    /// Drops vantages and cover poses before moving. Player units also update allies' ranges and
    /// clear their own highlights; enemies only flag movement.
    /// </summary>
    public virtual void OnStartMovement() {
        vantages.Clear();
        if (animator) {
            animator.SetBool("inLowCover", false);
            animator.SetBool("inHighCover", false);
        }
            

        if (type == UNIT_TYPE.ENEMY) {
            GetComponent<Enemy>().SetMoving(true);
        }
        else {
            UnitManager.instance.UpdateRangesOnAllyMove(coords);
            ShowSelectionHighlight(false);
            UnitHighlighting.ResetSelectHighlights(owner);
            BoardHighlighting.ResetTileHighlight(coords);
        }
            
    }
    /// <summary>
    /// Recomputes cover first, because sight and HUD use the new vantages. Player units then
    /// refresh sight, range, path highlight and action bar and run the mission's objective check,
    /// which needs a Mission in the scene.
    /// </summary>
    public virtual void OnEndMovement() {

        UpdateCoverState();

        if (type == UNIT_TYPE.ENEMY) {
            GetComponent<Enemy>().SetMoving(false);
        }
        else {

            CheckOwnSight();
            IngameHUD.instance.SetEnemiesInRange(this);
            BoardHighlighting.ResetMovePath(GetUnitPackage());
            IngameHUD.instance.SetActionBar(this);
            if (type != UNIT_TYPE.ENEMY)
                ShowSelectionHighlight(true);
            FindObjectOfType<Mission>().CheckObjectives();
        }
    }

    /// <summary>
    /// Without coop movement all remaining mobility is spent. The path list is kept by reference
    /// and consumed tile by tile by Movement.
    /// </summary>
    public void StartMovement (List<Tile> path, Tile startTile) {
        if (!GameManager.CoopMovement) {
            currentMobility = 0;
            reachableTiles.Clear();       // This overrides the path, so startTile and path are survive in temp variables
            ResetMoveRange();
        }

        if (animator)
            animator.SetBool("isMoving", true);
        isMoving = true;
        coverState = COVER_STATE.NONE;
        CurrentPath = path;
        StartCoroutine("Movement", startTile);
    }

    /// <summary>
    /// Walks each tile at unitSpeed per frame with a 0.01 second wait between steps. When the
    /// height changes between tiles the jump flag is set. After each tile a player unit updates its
    /// coords and vision; an ambush cuts the path, places the unit on the current tile and rebuilds
    /// its range from there.
    /// </summary>
    IEnumerator Movement (Tile startTile) {
        if (CurrentPath.Count <= 0) {
            Debug.LogError("Movement path was empty");
            animator.SetBool("isMoving", false);
            yield return null;
        }

        Tile currentStandingTile = startTile;

        PlayVocal(VOCAL_CUE.MOVE);

        while (CurrentPath.Count > 0) {
            Tile nextTile = CurrentPath[0];

            float distance = Vector3.Distance(transform.position, nextTile.transform.position + new Vector3(0, pathOffsetY, 0));

            // Any height difference, up or down, sets the jump flag.
            int deltaHeight = currentStandingTile.coordinates[2] - nextTile.coordinates[2];
            if (deltaHeight == 0) {
                if (animator)
                    animator.SetBool("isJumping", false);
            }
            else if (deltaHeight < 0) {
                if (animator)
                    animator.SetBool("isJumping", true);
            }
            else {
                if (animator)
                    animator.SetBool("isJumping", true);
            }
                

            Quaternion initialRotation = transform.rotation;
            float initialDistance = Vector3.Distance(currentStandingTile.transform.position, nextTile.transform.position);

            // The last step is cut to the remaining distance, so the unit stops on the standing
            // point instead of passing it.
            while (0.01f < distance) {    // 0.001 doesnt work
                Vector3 target = nextTile.transform.position - this.transform.position + new Vector3(0, pathOffsetY, 0);
                target.Normalize();

                float moveDistance = unitSpeed * Time.deltaTime;

                Vector3 moveDir;
                if (distance > moveDistance)
                    moveDir = moveDistance * target;
                else
                    moveDir = distance * target;

                LerpRotation(distance, initialDistance, initialRotation, nextTile);
                transform.position += moveDir;

                yield return new WaitForSeconds(0.01f);

                distance = Vector3.Distance(transform.position, nextTile.transform.position + new Vector3(0, pathOffsetY, 0));
            }

            currentStandingTile = nextTile;

            CurrentPath.Remove(nextTile);

            // Only enemies should visuallize their vision during movement
            // and not add their current vision to the board
            if (type != UNIT_TYPE.ENEMY) {
                coords = currentStandingTile.coordinates;
                bool enemyDiscovered = CheckVisibility();
                
                if (enemyDiscovered) {
                    // The path's last entry is the destination; clearing its unit entry before the
                    // path is dropped leaves it unoccupied.
                    if (CurrentPath.LastOrDefault())
                        CurrentPath.LastOrDefault().unit = null;
                    CurrentPath.Clear();
                    coords = currentStandingTile.coordinates;
                    currentStandingTile.unit = this;
                    // Mobility left is mobility minus the truncated straight-line distance from
                    // the turn origin: mobility 5, start (0,0), stop at (3,4) gives 5 - 5 = 0.
                    currentMobility = mobility - (int)Vector2.Distance(new Vector2(coords[0], coords[1]), new Vector2(turnStartPos[0], turnStartPos[1]));
                    turnStartPos = currentStandingTile.coordinates;
                    SetMoveRange();

                    if (owner == GameManager.GetLocalPlayerInstance().playerNumber)
                        BoardHighlighting.DrawMovementRangeLine(this);
                }

                IngameHUD.instance.SetEnemiesInRange(this);
            }
                
        }
        if (animator)
            animator.SetBool("isMoving", false);
        isMoving = false;

        OnEndMovement();
    }

    // Position + Rotation
    public void SetMoveRotation (Tile currentStandingTile, Tile nextTile) {
        // Keeps the unit's own height in the look point so it only turns around the vertical axis.
        transform.LookAt(new Vector3(nextTile.transform.position.x, transform.position.y, nextTile.transform.position.z));
    }

    public void SetLookRotation (Vector2 lookPos) {
        transform.LookAt(new Vector3(lookPos.x, transform.position.y, lookPos.y));
    }

    public void RotateToTile(int[] coords) {
        Tile targetTile = Board.GetTileAtCoordinate(coords);
        transform.LookAt(new Vector3(targetTile.transform.position.x, transform.position.y, targetTile.transform.position.z));
    }

    /// <summary>
    /// A single rotation step, then one 0.01 second wait; the blend uses remaining distance over
    /// the full tile distance, as LerpRotation does.
    /// </summary>
    public IEnumerator RotateToLerped(Tile nextTile) {
        Vector3 lookTarget = nextTile.transform.position - Board.GetTileAtCoordinate(coords).transform.position;
        lookTarget.y = 0;
        Quaternion initialRotation = transform.rotation; // Before target
        float initialDistance = Vector3.Distance(Board.GetTileAtCoordinate(coords).transform.position, nextTile.transform.position);
        float currentDistance = Vector3.Distance(transform.position, nextTile.transform.position + new Vector3(0, pathOffsetY, 0)) / initialDistance;
        transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(lookTarget), initialRotation, currentDistance);
        yield return new WaitForSeconds(0.01f);
    }

    /// <summary>
    /// The blend factor is remaining over total distance: 1 at the start keeps initialRotation, 0.5
    /// halfway blends evenly, 0 at arrival faces nextTile.
    /// </summary>
    private void LerpRotation (float distance, float initialDistance, Quaternion initialRotation, Tile nextTile) {
        float lerpValue = distance / initialDistance;
        Vector3 lookTarget = nextTile.transform.position - this.transform.position;
        lookTarget.y = 0;
        this.transform.rotation = Quaternion.Lerp(Quaternion.LookRotation(lookTarget), initialRotation, lerpValue);
    }

    /// <summary>
    /// A negative value is raised to 0 before healing and the result clamped to maxResolve. A
    /// non-enemy brought above 0 is stood back up.
    /// </summary>
    public void AddResolve (int healingAmount) {
        if (currentResolve < 0)
            currentResolve = 0;
        currentResolve += healingAmount;
        currentResolve = Mathf.Clamp(currentResolve, 0, maxResolve);
        if (currentResolve > 0 && animator && !(this is Enemy)) {
            animator.SetBool("isDead", false);
            unitFlag?.SetDownIcon(false);
        }
        PlayVocal(VOCAL_CUE.THANKS);
        unitFlag?.UpdateResolve(currentResolve);
        IngameHUD.instance.UpdateUnitResolve(this, currentResolve);
    }

    /// <summary>
    /// Builds base stats, using currentMobility as mobility, and passes them through each status
    /// effect in list order, each receiving the previous result.
    /// </summary>
    public UnitAttributes GetModifiedAttributes () {
        UnitAttributes attributes = new UnitAttributes(
            aim,
            weaponDamageMin,
            weaponDamageMax,
            critChance,
            critModifier,
            currentResolve,
            maxResolve,
            dodge,
            currentMobility,
            maxActions,
            visionRange);

        foreach (StatusEffect effect in effects) {
            attributes = effect.ModifyAttributes(attributes);
        }

        return attributes;
    }
    /// <summary>
    /// Requires currentTarget. Several values are gaps between modified and base stats: aim and
    /// target dodge as absolute gaps, max damage as a signed gap.
    /// </summary>
    public AttackStats GetAttackStats() {
        UnitAttributes attributes = GetModifiedAttributes();
        return new AttackStats(GetTargetFlanked(currentTarget),
                                attributes.weaponDamageMin,
                                GetMaxDamage(attributes.weaponDamageMax),
                                GetTargetHitChance(currentTarget),
                                GetCurrentCritChance(),
                                attributes.critModifier,
                                currentTarget.GetComboStack(),
                                comboHitBonus,
                                attributes.aim,
                                GetRangeModifier(currentTarget),
                                currentTarget.GetCoverBonus(),
                                GetHighGroundBonus(currentTarget),
                                Mathf.Abs(attributes.aim - aim),
                                currentTarget.GetModifiedAttributes().dodge,
                                currentTarget.GetCoverBonus(),
                                Mathf.Abs(currentTarget.GetModifiedAttributes().dodge - currentTarget.dodge),
                                comboDamageBonus,
                                attributes.weaponDamageMax - weaponDamageMax,
                                0,
                                GetCritChanceBonus(),
                                flankingCritBonus);
    }
    /// <summary>
    /// Sum of every effect's CritChanceChange.
    /// </summary>
    private int GetCritChanceBonus() {
        int critChanceBonus = 0;

        foreach (StatusEffect effect in effects) {
            critChanceBonus += effect.CritChanceChange;
        }

        return critChanceBonus;
    }
    /// <summary>
    /// A non-stackable effect replaces the first effect with the same name; a stackable one is
    /// added beside it. RemoveEffect only takes it out of the list.
    /// </summary>
    public void SetEffect(StatusEffect effect) {
        if (effects == null)
            effects = new List<StatusEffect>();

        StatusEffect old = effects.Find(e => e.EffectName == effect.EffectName);
        if (!effect.IsStackable && old != null) {
            RemoveEffect(old);
        }
            
        effects.Add(effect);

        if (!(this is Enemy))
            IngameHUD.instance.UpdateStatusEffects(this);
        unitFlag?.UpdateEffects(this);
    }

    public void RemoveEffect (StatusEffect effect) {
        effects.Remove(effect);
    }
    
    public void StartCombat(int[] enemycoords){

    }
    public void EventSpawnProjectile(Vector3 startpos,Vector3 targetpos,float speed,bool willHit,float dmg){

    }

    public void GetHit(float dmg){

    }


    
    /// <summary>
    /// Only engineers cheer; other types return at once.
    /// </summary>
    public void Cheer(){
        if (type != UNIT_TYPE.ENGINEER)
            return;
        animator.SetTrigger("Cheer");
        PlayVocal(VOCAL_CUE.ABILITY_01);
    }

    /// <summary>
    /// Counts the vocal cooldown down by frame time; it can go slightly below 0, which PlayVocal
    /// treats the same as 0.
    /// </summary>
    void Update () {
        if (vocalLimiterCount > 0) {
            vocalLimiterCount -= Time.deltaTime;
        }
    }
}
