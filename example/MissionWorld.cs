/*
 * Builds the mission scene entirely from code and registers factories for the prefabs and data
 * assets that are later requested by path. Build lays a 12 by 12 board on two levels and places
 * obstacles, doors and a destructible target on the environment layer. It then creates the
 * networked managers and camera rig, spawns three enemies, and wires trigger zones and objectives
 * into the Mission component. RegisterResources only stores deferred factories, so the hero units,
 * the summoned enemy and the containers are built when their path is first asked for. Both rely on
 * the same helpers: BuildUnit assembles a unit, Ability and Effect create assets, Env places a
 * piece over grid cells, and Empty, Widget and FillAll supply placeholder prefabs and fill asset
 * slots.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using Photon.Pun;
using TMPro;
using UnityEngine;
using UnityEngine.Events;

/// <summary>Scene 3's world (board, environment, managers, enemies, zones) and the mission resources (units, containers).</summary>
public static class MissionWorld
{
    /// <summary>
    /// Edge length of the square board in cells, used by both grid loops in Build; the camera rig's
    /// literal 5.5 centre equals (0 + 11) / 2 for this size.
    /// </summary>
    const int Size = 12;
    const int EnvLayer = 10;                                     // obstacles; +4 once seen (Environment.SetVisibility)
    /// <summary>
    /// Units test sight against both the unseen and the seen obstacle layers, so a piece keeps
    /// blocking after it moves to EnvLayer + 4; with EnvLayer 10 the mask holds bits 10 and 14.
    /// </summary>
    static readonly LayerMask EnvMask = (1 << EnvLayer) | (1 << (EnvLayer + 4));

    /// <summary>Builds scene 3's world; the HUD is built after it by MissionHud.</summary>
    public static void Build()
    {
        // Board: one tile per cell on both levels; cells without floor are hidden by Board.
        Transform board = new GameObject("Board").transform;
        // Every environment piece built in Build, floors included, is parented here, apart from
        // the tile grid under Board.
        Transform env = new GameObject("Environment").transform;
        // Level 0 sits at world height 0 and level 1 at height 4, the top of the 4-high
        // PlatformBase, so upper tiles rest on that block.
        for (int level = 0; level < 2; level++)
            for (int x = 0; x < Size; x++)
                for (int y = 0; y < Size; y++)
                {
                    GameObject tile = new GameObject("Tile_" + x + "_" + y + "_" + level);
                    tile.transform.SetParent(board, false);
                    tile.transform.position = new Vector3(x, level * 4, y);
                    tile.AddComponent<BoxCollider>();
                    // Every cell on both levels gets a Tile and a collider; only (9, 2) on level 0
                    // is the lift, a corner cell of the platform block's footprint.
                    tile.AddComponent<Tile>().isLift = level == 0 && x == 9 && y == 2;
                    // The upper floor covers only x 9..11 by y 0..2, the same 3 by 3 cells that
                    // PlatformBase fills below.
                    bool platform = x >= 9 && y <= 2;
                    bool pit = level == 0 && x == 0 && (y == 3 || y == 4);    // the gap Lilith can bridge
                    // Level 0 gets a floor on every cell but the two pit cells (0, 3) and (0, 4),
                    // and level 1 only on the 9 platform cells, which gives 142 + 9 = 151 floor
                    // pieces. Floors pass collide false, so they add no box collider of their own.
                    if (level == 0 ? !pit : platform)
                        Env<Environment>("Floor_" + x + "_" + y + "_" + level, env, x, y, level, 1, 1, 0, false).isFloor = true;
                }
        // Env centres a multi-cell piece: x 9 with width 3 gives x 10, y 0 with depth 3 gives z 1,
        // and height 4 gives y 2. The block therefore spans cells 9..11 by 0..2 from the ground up
        // to the upper level.
        Env<Environment>("PlatformBase", env, 9, 0, 0, 3, 3, 4);   // the 4-high block under the upper level; lift at (9, 2)
        Env<Environment>("WallSouth", env, 6, 0, 0, 1, 3, 2);      // high cover
        Env<Environment>("WallMiddle", env, 6, 4, 0, 1, 1, 2);
        Env<Environment>("Crates", env, 3, 4, 0, 2, 1, 1);         // low cover
        Env<Environment>("Pillar", env, 3, 8, 0, 1, 1, 2);
        // With WallSouth on y 0..2 and WallMiddle on y 4, the doors at y 3 and y 5 close column 6
        // from y 0 to y 5; only the vault door starts locked.
        Door doorEast = Door("DoorEast", env, 6, 3, false);
        Door doorVault = Door("DoorVault", env, 6, 5, true);
        // A 1-high piece with no collider at cell (3, 0), whose only listed target door is the
        // vault door.
        AccessPoint access = Env<AccessPoint>("AccessPoint", env, 3, 0, 0, 1, 1, 1, false);
        Inspector.Set(access, "targetDoors", new[] { doorVault });
        // The same generator reference later becomes the destroy objective's target, so the
        // objective and the board share one piece with 12 health and a rubble placeholder.
        Environment generator = Env<Environment>("Generator", env, 4, 1, 0, 1, 1, 1);
        generator.Destructible = true;
        Inspector.Set(generator, "health", 12);
        Inspector.Set(generator, "destroyedEnvironmentPrefab", Empty("Environment/Rubble"));

        // Managers.
        GameObject managers = new GameObject("GameManager");
        // The colour asset comes from Colors; it is a fresh in-memory instance.
        Inspector.Set(managers.AddComponent<GameManager>(), "gameColors", Colors());
        GameObject turns = new GameObject("TurnManager");
        // Each networked manager gets its PhotonView on the same object, added before the manager
        // component.
        turns.AddComponent<PhotonView>();
        turns.AddComponent<TurnManager>();
        GameObject highlighting = new GameObject("BoardHighlighting");
        highlighting.AddComponent<PhotonView>();
        highlighting.AddComponent<BoardHighlighting>();
        CameraRig();
        MenuScenes.BuildAudioManager(null);                      // the same AudioManager prefab as the menu's

        GameObject units = new GameObject("UnitManager");
        units.AddComponent<PhotonView>();
        UnitManager manager = units.AddComponent<UnitManager>();
        // Each of the three named lists gets its own empty list, so none starts null or shared.
        foreach (string list in new[] { "unitlistP1", "unitlistP2", "unitlistKI" })
            Inspector.Set(manager, list, new List<Unit>());
        Inspector.Set(units.AddComponent<UnitHighlighting>(), "unitVFX", UnitVfx());

        // The level's enemies: a guard (nearest to the squad's way, its sighting plays the encounter), a sentry, a priest.
        Enemy guard = BuildUnit<Enemy>("Enemy_Guard", UNIT_TYPE.ENEMY, units.transform, new Vector3(7, 0.5f, 9), 6, 55, WEAPON_RANGE.MEDIUM, EnemyAttack());
        Inspector.Set(guard, "encounterEvent", Encounter());
        BuildUnit<Enemy>("Enemy_Sentry", UNIT_TYPE.ENEMY, units.transform, new Vector3(11, 0.5f, 9), 6, 55, WEAPON_RANGE.MEDIUM, EnemyAttack());
        PriestEnemy priest = BuildUnit<PriestEnemy>("Enemy_Priest", UNIT_TYPE.ENEMY, units.transform, new Vector3(9, 0.5f, 11), 8, 50, WEAPON_RANGE.LONG, EnemyAttack());
        // GetComponent on a null load throws, so Units/Enemy_01_Summoned must resolve to a prefab
        // when Build runs; RegisterResources registers a factory under that path.
        Inspector.Set(priest, "summonPrefab", Resources.Load<GameObject>("Units/Enemy_01_Summoned").GetComponent<Enemy>());

        // Trigger zones (layer 2, so they do not cover the tiles).
        Objective relay = new GameObject("Objective_Relay").AddComponent<Objective>();
        Inspector.Set(relay, "description", "Reach the relay station");
        // Zone over (3, 1)..(3, 3): centre (3, 1, 2) and box 0.8 by 2 by 2.8, so it covers those
        // three cells with a 0.1 margin left on each side.
        LevelEventTriggered relayEvent = Zone("EventZone_Relay", 3, 1, 3, 3).AddComponent<LevelEventTriggered>();
        relayEvent.hasToBeOwnUnit = true;
        relayEvent.hideHUD = true;
        relayEvent.cameraPan = true;
        relayEvent.panBack = true;
        relayEvent.panToPosition = new Vector3(3, 0, 2);
        relayEvent.completesObjective = relay;
        // A fresh empty event, so no listener is attached here.
        relayEvent.triggeredEvents = new UnityEvent();
        // The array holds both Dialogue and DialogueTrigger lines, since Line returns the base
        // Dialogue type.
        relayEvent.dialogue = new[]
        {
            Line<Dialogue>(UNIT_TYPE.NATHAN, "The relay is just ahead. ARIC picks up hostiles to the north-east.", 3f),
            Line<DialogueTrigger>(UNIT_TYPE.TYRONE, "Stay in cover and move up carefully.", 3f),
        };
        // The opening briefing (no zone): the HUD plays it once it is set up, and its end lets the heroes speak.
        LevelEvent briefing = new GameObject("Event_Briefing").AddComponent<LevelEvent>();
        briefing.triggeredEvents = new UnityEvent();
        briefing.lockControls = true;
        briefing.dialogue = new[]
        {
            Line<Dialogue>(UNIT_TYPE.TYRONE, "Reach the relay, hack the vault and take out the generator.", 1.5f),
            Line<Dialogue>(UNIT_TYPE.NATHAN, "Then we all meet at the extraction zone.", 1.5f),
        };
        // Move covers cells 4..5 by 2..3. Climb sits on level 1 over the platform, with its box
        // centred at height 5. Bridge covers (1, 3)..(1, 4), beside the pit cells.
        Tutorial("TutorialZone_Move", TutorialMove.TutorialType.MOVE, 4, 2, 5, 3);
        Tutorial("TutorialZone_Climb", TutorialMove.TutorialType.CLIMB, 9, 0, 11, 2, 1);
        Tutorial("TutorialZone_Bridge", TutorialMove.TutorialType.BRIDGE, 1, 3, 1, 4);
        // Cells (0, 5)..(1, 6): centre (0.5, 1, 5.5), box 1.8 by 2 by 1.8.
        ObjectiveZone extraction = Zone("ExtractionZone", 0, 5, 1, 6).AddComponent<ObjectiveZone>();
        Inspector.Set(extraction, "description", "Bring the squad to the extraction zone");

        ObjectiveHack hack = new GameObject("Objective_Hack").AddComponent<ObjectiveHack>();
        Inspector.Set(hack, "description", "Hack the access point");
        Inspector.Set(hack, "targets", new[] { access });
        // One hacked target completes it, and the access point is the only target listed.
        Inspector.Set(hack, "numberRequired", 1);
        ObjectiveDestroy destroy = new GameObject("Objective_Destroy").AddComponent<ObjectiveDestroy>();
        Inspector.Set(destroy, "description", "Destroy the generator");
        Inspector.Set(destroy, "targets", new[] { generator });

        // No target list is set here, unlike the hack and destroy objectives.
        ObjectiveKill kill = new GameObject("Objective_Kill").AddComponent<ObjectiveKill>();
        Inspector.Set(kill, "description", "Take down the enemies");

        Mission mission = new GameObject("Mission").AddComponent<Mission>();
        // The list order (hack, destroy, relay, extraction, kill) is the order Mission receives
        // the objectives in.
        Inspector.Set(mission, "objectives", new List<Objective> { hack, destroy, relay, extraction, kill });
        // Four starting cells in the 2 by 2 block (1..2, 1..2) on level 0, next to the lower-left
        // corner of the board.
        Inspector.Set(mission, "squadStartingPoses", new[] { new Vector3Int(1, 0, 1), new Vector3Int(2, 0, 1), new Vector3Int(1, 0, 2), new Vector3Int(2, 0, 2) });
    }

    /// <summary>Registers the mission's Resources: hero, drone and summon prefabs, and the containers.</summary>
    public static void RegisterResources()
    {
        // Each hero factory runs only when its path is requested. BuildUnit puts Attack, Aid and
        // Defend at indices 0 to 2, so indices 3 to 5 below are the hero's own abilities in the
        // order they are passed.
        Engine.RegisterResource("Units/Tyrone", () =>
        {
            // Resolve 12, aim 65, short range; the last two abilities are self-targeted
            // simple-input abilities lasting 2 turns.
            TyroneUnit unit = BuildUnit<TyroneUnit>("Tyrone", UNIT_TYPE.TYRONE, null, Vector3.zero, 12, 65, WEAPON_RANGE.SHORT,
                Attack(), Aid(), Defend(),
                Ability<InspireAbility>("Inspire", "Allies within 2 tiles regain 2 resolve and gain +10 aim for 2 turns.", ABILITY_TARGET.UNIT, 2, 3, 2, true, simple: true),
                Ability<FrenzyProtocolAbility>("Frenzy Protocol", "Tyrone deals +2 damage and gains +10 aim for 2 turns.", ABILITY_TARGET.UNIT, 0, 3, 2, true, simple: true));
            // Index 3 is Inspire: 2 healing plus an Inspired effect giving +10 aim.
            Inspector.Set(unit.abilities[3], "healingAmount", 2);
            Inspector.Set(unit.abilities[3], "statusEffect", Effect("Inspired", "+10 aim.", ("aimChange", 10)));
            // Index 4 gets one effect carrying two changes, +2 weapon damage and +10 aim.
            Inspector.Set(unit.abilities[4], "statusEffect", Effect("Frenzy", "+2 damage, +10 aim.", ("weaponDamageChange", 2), ("aimChange", 10)));
            // The shield is a bare child with an Animator, stored on the unit.
            GameObject shield = Child(unit.gameObject, "Shield");
            shield.AddComponent<Animator>();
            unit.shield = shield;
            return unit.gameObject;
        });
        Engine.RegisterResource("Units/Gideon", () =>
        {
            Unit unit = BuildUnit<Unit>("Gideon", UNIT_TYPE.GIDEON, null, Vector3.zero, 10, 75, WEAPON_RANGE.LONG,
                Attack(), Aid(), Defend(),
                Ability<TargetMarkerAbility>("Target Marker", "Marks an enemy in sight: -20 dodge for 2 turns.", ABILITY_TARGET.UNIT, 0, 2, 2),
                Ability<DestructionAbilityCone>("Destruction Cone", "Blasts the area around Gideon for 9 damage to the environment.", ABILITY_TARGET.TILE, 4, 3, 0, tileEffect: true),
                Ability<DisruptiveShotAbility>("Disruptive Shot", "A shot at an enemy in sight.", ABILITY_TARGET.ATTACK, 0, 2, 0));
            // Index 3, Target Marker, applies a Marked effect of -20 dodge.
            Inspector.Set(unit.abilities[3], "statusEffect", Effect("Marked", "-20 dodge.", ("dodgeChange", -20)));
            // Index 4 gets a cone widget with side 5, whose box Widget shifts forward.
            Inspector.Set(unit.abilities[4], "coneAttackPrefab", Widget<ConeAttack>("Widgets/ConeAttack", 5));
            // Disruptive Shot reuses the TargetCross prefab that Attack uses.
            Inspector.Set(unit.abilities[5], "targetCrossPrefab", TargetCross());
            return unit.gameObject;
        });
        Engine.RegisterResource("Units/Lilith", () =>
        {
            LilithUnit unit = BuildUnit<LilithUnit>("Lilith", UNIT_TYPE.LILITH, null, Vector3.zero, 10, 65, WEAPON_RANGE.MEDIUM,
                Attack(), Aid(), Defend(),
                Ability<CreateCoverAbility>("Create Cover", "Raises high cover on a free floor tile within 3.", ABILITY_TARGET.TILE, 3, 2, 0, tileEffect: true),
                Ability<CreateBridgeAbility>("Create Bridge", "Builds a bridge tile over a gap within 2.", ABILITY_TARGET.TILE, 4, 1, 0, tileEffect: true),
                Ability<DematerializeAbility>("Dematerialize", "Clears every bridge Lilith built.", ABILITY_TARGET.TILE, 0, 0, 0, true));
            // Index 4, Create Bridge, gets a widget of side 1, one tile.
            Inspector.Set(unit.abilities[4], "aimedAbilityRangePrefab", Widget<AimedAbilityTargetBridge>("Widgets/BridgeTarget", 1));
            // The cover prefab is a 2-high environment piece built at the origin with no parent.
            unit.coverPrefab = MissionHud.Prefab("Environment/LilithCover", () => Env<Environment>("LilithCover", null, 0, 0, 0, 1, 1, 2).gameObject).GetComponent<Environment>();
            unit.bridgeTilePrefab = MissionHud.Prefab("Environment/BridgeTile", () =>
            {
                // Height 0, no collider and flagged as floor, built the same way as the board's
                // floor pieces.
                Environment tile = Env<Environment>("BridgeTile", null, 0, 0, 0, 1, 1, 0, false);
                tile.isFloor = true;
                return tile.gameObject;
            }).GetComponent<Environment>();
            return unit.gameObject;
        });
        Engine.RegisterResource("Units/Nathan", () =>
        {
            NathanUnit unit = BuildUnit<NathanUnit>("Nathan", UNIT_TYPE.NATHAN, null, Vector3.zero, 10, 65, WEAPON_RANGE.MEDIUM,
                Attack(), Aid(), Defend(),
                Ability<ReconnaissanceAbility>("Reconnaissance", "ARIC scouts a tile within 8 and reveals around it for 2 turns.", ABILITY_TARGET.TILE, 8, 3, 2, tileEffect: true),
                Ability<HackAbility>("Hack", "ARIC hacks an access point within 3.", ABILITY_TARGET.TILE, 3, 1, 0, tileEffect: true),
                Ability<DestructionAbility>("Destruction", "Deals 9 damage to the environment in the aimed 3x3 area.", ABILITY_TARGET.TILE, 6, 2, 0, tileEffect: true));
            // Index 5, Destruction, gets a widget of side 3, matching the 3x3 area in its
            // description.
            Inspector.Set(unit.abilities[5], "aimedAttackPrefab", Widget<AimedAttack>("Widgets/AimedAttack", 3));
            unit.gameObject.tag = "Prof";
            return unit.gameObject;
        });
        Engine.RegisterResource("Units/ARIC", () =>
        {
            // Unlike the heroes, this object is not built through BuildUnit; it carries only a
            // sound source and the ARIC component.
            GameObject go = new GameObject("ARIC");
            go.AddComponent<SECTR_PointSource>().Cue = MenuScenes.Cue("ARIC_Beep", "Sfx");
            go.AddComponent<ARIC>();
            return go;
        });
        Engine.RegisterResource("Units/Enemy_01_Summoned", () =>
        {
            // Resolve 4, flagged as summoned, with the same medium-range enemy attack as the
            // regular enemies.
            Enemy enemy = BuildUnit<Enemy>("Enemy_01_Summoned", UNIT_TYPE.ENEMY, null, Vector3.zero, 4, 50, WEAPON_RANGE.MEDIUM, EnemyAttack());
            Inspector.Set(enemy, "isSummoned", true);
            return enemy.gameObject;
        });
        Engine.RegisterResource("Containers/WeaponRangeModifiers", () =>
        {
            // Aim modifier by distance (0-27): short weapons fall off fast, long ones need distance.
            var table = ScriptableObject.CreateInstance<WeaponRangeModifiers>();
            // Local helper: builds one row of WeaponRangeModifiers.SIZE entries by calling f for
            // each distance d.
            int[] Row(Func<int, int> f) { int[] r = new int[WeaponRangeModifiers.SIZE]; for (int d = 0; d < r.Length; d++) r[d] = f(d); return r; }
            // 15 up to distance 4, then 8 lower per step: d 5 gives 7, d 6 gives -1, d 10 gives
            // -33.
            Inspector.Set(table, "rangeShort", Row(d => d <= 4 ? 15 : 15 - 8 * (d - 4)));
            // 5 up to distance 8, then 5 lower per step: d 9 gives 0, d 10 gives -5.
            Inspector.Set(table, "rangeMedium", Row(d => d <= 8 ? 5 : 5 - 5 * (d - 8)));
            // A flat step: -10 at distances 0..3 and +10 from 4 on.
            Inspector.Set(table, "rangeLong", Row(d => d < 4 ? -10 : 10));
            return table;
        });
        Engine.RegisterResource("Containers/TileVFXContainer", () =>
        {
            var vfx = ScriptableObject.CreateInstance<TileVFXContainer>();
            // Every GameObject field gets a blank "VFX/<field name>" placeholder first.
            FillAll(vfx, typeof(GameObject), field => Empty("VFX/" + field));
            // Assigned after FillAll, so any placeholder left there is replaced by the
            // LineRenderer prefab.
            vfx.MovementLineVFX = MissionHud.Prefab("VFX/MovementLine", () => { GameObject go = new GameObject("MovementLine"); go.AddComponent<LineRenderer>(); return go; });
            return vfx;
        });
        Engine.RegisterResource("Containers/CombatVFXContainer", () =>
        {
            var vfx = ScriptableObject.CreateInstance<CombatVFXContainer>();
            // Only these two slots are filled; the container's other fields keep their defaults.
            Inspector.Set(vfx, "environmentHit01", Empty("VFX/EnvironmentHit"));
            Inspector.Set(vfx, "summonEffect", Empty("VFX/SummonEffect"));
            return vfx;
        });
    }

    // ---------------- units ----------------

    /// <summary>A unit: collider and rigidbody on layer 2, animator, cameras, muzzle, weapon, voices, flag, abilities.</summary>
    static T BuildUnit<T>(string name, UNIT_TYPE type, Transform parent, Vector3 position, int resolve, int aim, WEAPON_RANGE range, params CustomAbility[] abilities) where T : Unit
    {
        GameObject go = new GameObject(name) { layer = 2 };
        if (parent != null) go.transform.SetParent(parent, false);
        // The position is set after parenting, so it is the world position whatever the parent.
        go.transform.position = position;
        go.AddComponent<Rigidbody>();
        BoxCollider collider = go.AddComponent<BoxCollider>();
        // The 1.8-high box centred 0.4 up spans -0.5 to 1.3 locally; for an enemy placed at y 0.5
        // that is 0 to 1.8 in the world.
        collider.center = new Vector3(0, 0.4f, 0);
        collider.size = new Vector3(0.8f, 1.8f, 0.8f);
        go.AddComponent<Animator>();
        T component = go.AddComponent<T>();
        Unit unit = component;
        unit.type = type;
        unit.aim = aim;
        unit.weaponRange = range;
        unit.environmentMask = EnvMask;
        // Enemies see 10 tiles and every other unit type sees 8.
        unit.visionRange = type == UNIT_TYPE.ENEMY ? 10 : 8;
        unit.abilities = abilities;
        // Current and maximum resolve are both set, so every unit starts at full resolve.
        Inspector.Set(unit, "currentResolve", resolve);
        Inspector.Set(unit, "maxResolve", resolve);
        Inspector.Set(unit, "forwardCam", Child(go, "ForwardCam", new Vector3(0, 1.6f, 0.5f)).AddComponent<CinemachineVirtualCamera>());
        Inspector.Set(unit, "shoulderCam", Child(go, "ShoulderCam", new Vector3(0.6f, 1.8f, -1.5f)).AddComponent<CinemachineVirtualCamera>());
        Inspector.Set(unit, "muzzlePoint", Child(go, "Muzzle", new Vector3(0.3f, 1.2f, 0.5f)));
        Inspector.Set(unit, "weaponAttackCharge", Empty("VFX/WeaponCharge"));
        // Every unit asks for the same VFX/Projectile path, whose factory gives the projectile
        // speed 25.
        Inspector.Set(unit, "weaponProjectile", MissionHud.Prefab("VFX/Projectile", () =>
        {
            GameObject projectile = new GameObject("Projectile");
            Inspector.Set(projectile.AddComponent<Projectile>(), "speed", 25f);
            return projectile;
        }).GetComponent<Projectile>());
        // Each unit gets its own voice container, with every SECTR_AudioCue field set to a cue
        // named "<unit name>_<field name>".
        var voices = ScriptableObject.CreateInstance<UnitVoiceContainer>();
        FillAll(voices, typeof(SECTR_AudioCue), field => MenuScenes.Cue(name + "_" + field, "Voice"));
        Inspector.Set(unit, "unitVocals", voices);
        unit.vocalSource = Child(go, "Voice").AddComponent<SECTR_AudioSource>();
        unit.weaponSounds = Child(go, "WeaponSound").AddComponent<SECTR_AudioSource>();
        // Cue names follow the unit name, for example Enemy_Sentry_WeaponShot for the sentry.
        unit.ChargeCue = MenuScenes.Cue(name + "_WeaponCharge", "Sfx");
        unit.ShotCue = MenuScenes.Cue(name + "_WeaponShot", "Sfx");
        unit.WeaponHitCue = MenuScenes.Cue(name + "_WeaponHit", "Sfx");
        Inspector.Set(unit, "unitFlag", MissionHud.BuildUnitFlag(go.transform));
        return component;
    }

    /// <summary>
    /// The hero attack adds the TargetCross prefab; the enemy attack on the next method leaves it
    /// unset.
    /// </summary>
    static CustomAbility Attack()
    {
        AttackAbility attack = Ability<AttackAbility>("Attack", "Fire at an enemy in sight.", ABILITY_TARGET.ATTACK, 0, 0, 0);
        Inspector.Set(attack, "targetCrossPrefab", TargetCross());
        return attack;
    }

    static CustomAbility EnemyAttack() => Ability<AttackAbility>("Attack", "Fire at a hero in sight.", ABILITY_TARGET.ATTACK, 0, 0, 0);

    static CustomAbility Aid()
    {
        // Range 1 with a 1-turn cooldown; the healing amount is set below.
        AidAbility aid = Ability<AidAbility>("Aid", "Revives a downed ally next to this unit with 4 resolve.", ABILITY_TARGET.UNIT, 1, 1, 0);
        Inspector.Set(aid, "healingAmount", 4);
        return aid;
    }

    static CustomAbility Defend()
    {
        // Self-targeted, lasts 1 turn, and applies a Defending effect of +20 dodge.
        DefendAbility defend = Ability<DefendAbility>("Defend", "+20 dodge until the next turn.", ABILITY_TARGET.UNIT, 0, 0, 1, true, simple: true);
        Inspector.Set(defend, "statusEffect", Effect("Defending", "+20 dodge.", ("dodgeChange", 20)));
        return defend;
    }

    /// <summary>An ability asset with its inspector values; every ability costs one action.</summary>
    static T Ability<T>(string name, string description, ABILITY_TARGET target, int range, int cooldown, int duration, bool self = false, bool tileEffect = false, bool simple = false) where T : CustomAbility
    {
        // A runtime instance that is not saved as an asset.
        T ability = ScriptableObject.CreateInstance<T>();
        ((UnityEngine.Object)ability).name = name;
        ability.name = name;
        ability.description = description;
        ability.sprite = new Sprite(name.Replace(" ", "") + "Icon");
        ability.targetType = target;
        ability.range = range;
        // The action cost is the same fixed 1 for every ability built here.
        ability.actionCost = 1;
        ability.cooldown = cooldown;
        ability.duration = duration;
        ability.TargetIsSelf = self;
        ability.TileTargetEffect = tileEffect;
        ability.HasSimpleInput = simple;
        return ability;
    }

    static StatusEffect Effect(string name, string description, params (string field, object value)[] changes)
    {
        StatusEffect effect = ScriptableObject.CreateInstance<StatusEffect>();
        effect.name = name;
        Inspector.Set(effect, "effectName", name);
        Inspector.Set(effect, "description", description);
        Inspector.Set(effect, "sprite", new Sprite(name + "Icon"));
        // Each pair is written by field name after the name, description and sprite, for example
        // ("dodgeChange", -20) on Defending.
        foreach (var change in changes) Inspector.Set(effect, change.field, change.value);
        return effect;
    }

    /// <summary>An aiming widget prefab: trigger box of side n (tiles under it), rigidbody, on layer 2.</summary>
    static T Widget<T>(string path, int n) where T : AimedAbilityTarget => MissionHud.Prefab(path, () =>
    {
        // The object name is the path after its first slash, so "Widgets/ConeAttack" gives
        // "ConeAttack".
        GameObject go = new GameObject(path.Substring(path.IndexOf('/') + 1)) { layer = 2 };
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        box.size = new Vector3(n, 1, n);
        // The cone's box reaches forward from Gideon, so it follows the aim.
        if (typeof(T) == typeof(ConeAttack)) box.center = new Vector3(0, 0, n / 2f);
        go.AddComponent<Rigidbody>();
        T widget = go.AddComponent<T>();
        // Only the bridge widget also gets a placeholder preview prefab.
        if (widget is AimedAbilityTargetBridge bridge) bridge.BridgePreviewPrefab = Empty("VFX/BridgePreview");
        return go;
    }).GetComponent<T>();

    static GameObject TargetCross() => MissionHud.Prefab("VFX/TargetCross", () =>
    {
        GameObject go = new GameObject("TargetCross");
        // The hit-chance text is a TextMeshPro child of the cross.
        GameObject text = new GameObject("HitChance");
        text.AddComponent<TextMeshPro>();
        text.transform.SetParent(go.transform, false);
        return go;
    });

    /// <summary>Prefab: the guard's encounter, two lines of dialogue.</summary>
    static EncounterEvent Encounter() => MissionHud.Prefab("Events/Encounter_Guard", () =>
    {
        // The prefab's event gets an empty event of its own and two dialogue lines of 2.5 seconds
        // each.
        EncounterEvent encounter = new GameObject("Encounter_Guard").AddComponent<EncounterEvent>();
        encounter.triggeredEvents = new UnityEvent();
        encounter.dialogue = new[]
        {
            Line<Dialogue>(UNIT_TYPE.GIDEON, "Contact! Hostiles ahead, and a priest up on the platform.", 2.5f),
            Line<Dialogue>(UNIT_TYPE.LILITH, "Take it down before it summons help.", 2.5f),
        };
        return encounter.gameObject;
    }).GetComponent<EncounterEvent>();

    static Dialogue Line<T>(UNIT_TYPE speaker, string text, float seconds) where T : Dialogue
    {
        T line = ScriptableObject.CreateInstance<T>();
        // The asset name joins the enum value's text and the line, for example "GIDEON: Contact!
        // ...".
        line.name = speaker + ": " + text;
        line.type = speaker;
        line.text = text;
        line.secondsDuration = seconds;
        // Every line by the same speaker shares one voice cue, "Dialogue_<speaker>".
        line.vocal = MenuScenes.Cue("Dialogue_" + speaker, "Voice");
        return line;
    }

    // ---------------- scene pieces ----------------

    /// <summary>A piece over cells x..x+sx-1, y..y+sz-1 of the level, height in world units (0: floor); GetBounds shrinks its size to the cell centres.</summary>
    static T Env<T>(string name, Transform parent, int x, int y, int level, int sx, int sz, int height, bool collide = true) where T : Environment
    {
        // Pieces start on EnvLayer, which EnvMask also covers.
        GameObject go = new GameObject(name) { layer = EnvLayer };
        if (parent != null) go.transform.SetParent(parent, false);
        // The centre sits half the span past the first cell and half the height above the level's
        // base, so a height-0 floor lies exactly at level * 4.
        go.transform.position = new Vector3(x + (sx - 1) / 2f, level * 4 + height / 2f, y + (sz - 1) / 2f);
        if (collide)
            go.AddComponent<BoxCollider>().size = new Vector3(sx, height, sz);
        T piece = go.AddComponent<T>();
        // The height is clamped to 1 here, so a floor still reports a size of one cell in every
        // direction.
        piece.customSize = new Vector3(sx, Mathf.Max(height, 1), sz);
        piece.height = height;
        return piece;
    }

    /// <summary>A door: raises its tile by 3 while closed; open icons (each with a lock marker child) show on hover.</summary>
    static Door Door(string name, Transform parent, int x, int y, bool locked)
    {
        // A 3-high, single-cell piece on level 0, with a collider like any obstacle.
        Door door = Env<Door>(name, parent, x, y, 0, 1, 1, 3);
        door.gameObject.AddComponent<Animator>();
        Inspector.Set(door, "locked", locked);
        var icons = new SpriteRenderer[2];
        for (int i = 0; i < icons.Length; i++)
        {
            // Two icons, 0.6 to either side of the door along local x.
            GameObject icon = Child(door.gameObject, "OpenIcon" + i, new Vector3(i == 0 ? -0.6f : 0.6f, 0, 0));
            icons[i] = icon.AddComponent<SpriteRenderer>();
            icons[i].sprite = new Sprite("DoorOpenIcon");
            // Icons start hidden, and each lock marker child starts inactive.
            icons[i].enabled = false;
            Child(icon, "LockIcon").SetActive(false);
        }
        Inspector.Set(door, "openIcons", icons);
        return door;
    }

    /// <summary>A trigger zone on layer 2 over the cells x0..x1, y0..y1 of the level.</summary>
    static GameObject Zone(string name, int x0, int y0, int x1, int y1, int level = 0)
    {
        GameObject go = new GameObject(name) { layer = 2 };
        // The box is centred 1 above the level's base and is 2 high, so it spans from the floor up
        // to 2 above it.
        go.transform.position = new Vector3((x0 + x1) / 2f, level * 4 + 1, (y0 + y1) / 2f);
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.isTrigger = true;
        // Adding 0.8 instead of 1 keeps the box 0.1 inside the outer cell edges, so it stays off
        // neighbouring cells.
        box.size = new Vector3(x1 - x0 + 0.8f, 2, y1 - y0 + 0.8f);
        return go;
    }

    static void Tutorial(string name, TutorialMove.TutorialType type, int x0, int y0, int x1, int y1, int level = 0)
    {
        GameObject zone = Zone(name, x0, y0, x1, y1, level);
        TutorialMove tutorial = zone.AddComponent<TutorialMove>();
        tutorial.type = type;
        tutorial.hasToBeOwnUnit = true;
        // All four guides are created whatever the tutorial type.
        tutorial.mouseGuide = Child(zone, "MouseGuide");
        tutorial.climbGuide = Child(zone, "ClimbGuide");
        tutorial.bridgeGuide = Child(zone, "BridgeGuide");
        tutorial.healGuide = Child(zone, "HealGuide");
        // Every child of the zone, which here means the four guides, starts inactive.
        foreach (Transform guide in zone.transform) guide.gameObject.SetActive(false);
    }

    /// <summary>The top-down camera rig: the body pans and rotates, the child virtual camera zooms.</summary>
    static void CameraRig()
    {
        GameObject rig = new GameObject("CameraRig");
        // (5.5, 0, 5.5) is the board centre; the child camera sits 12 up and 8 back from it.
        rig.transform.position = new Vector3(5.5f, 0, 5.5f);
        GameObject cam = Child(rig, "TopDownCam", new Vector3(0, 12, -8));
        cam.tag = "TopDownCam";
        CameraController controller = rig.AddComponent<CameraController>();
        Inspector.Set(controller, "topDownCam", cam.AddComponent<CinemachineVirtualCamera>());
        Inspector.Set(controller, "glitchEffect", Child(rig, "GlitchEffect"));
    }

    static GameColors Colors()
    {
        GameColors colors = ScriptableObject.CreateInstance<GameColors>();
        // Four player colours, one enemy colour, and the feedback colours for damage, critical
        // hits and combos.
        Inspector.Set(colors, "playerOne", Color.cyan);
        Inspector.Set(colors, "playerTwo", Color.green);
        Inspector.Set(colors, "playerThree", Color.yellow);
        Inspector.Set(colors, "playerFour", Color.magenta);
        Inspector.Set(colors, "enemy", Color.red);
        Inspector.Set(colors, "criticalHit", Color.yellow);
        Inspector.Set(colors, "damage", Color.red);
        Inspector.Set(colors, "positiveFeedback", Color.green);
        Inspector.Set(colors, "negativeFeedback", Color.red);
        Inspector.Set(colors, "combo", Color.magenta);
        return colors;
    }

    static UnitVFXContainer UnitVfx()
    {
        var vfx = ScriptableObject.CreateInstance<UnitVFXContainer>();
        // Every GameObject field gets a "VFX/<field name>" placeholder, the same as the tile VFX
        // container.
        FillAll(vfx, typeof(GameObject), field => Empty("VFX/" + field));
        return vfx;
    }

    // ---------------- helpers ----------------

    /// <summary>A blank placeholder prefab named after the path's last part.</summary>
    static GameObject Empty(string path) => MissionHud.Prefab(path, () => new GameObject(path.Substring(path.LastIndexOf('/') + 1)));

    /// <summary>
    /// Parenting keeps local values, so localPosition is relative to the parent; it defaults to the
    /// parent's origin.
    /// </summary>
    static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
    {
        GameObject go = new GameObject(name);
        go.transform.SetParent(parent.transform, false);
        go.transform.localPosition = localPosition;
        return go;
    }

    /// <summary>Sets every field of that type on the asset (as the inspector's slots would be filled), named after the field.</summary>
    static void FillAll(object target, Type fieldType, Func<string, object> make)
    {
        // Matching is by exact type, so fields of derived types are skipped; private fields
        // declared in base classes are not returned by GetFields and stay unset.
        foreach (FieldInfo field in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (field.FieldType == fieldType) field.SetValue(target, make(field.Name));
    }
}
