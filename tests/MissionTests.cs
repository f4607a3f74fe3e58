/*
 * Plays the mission on the start program's map and checks the squad's start, hero selection and
 * camera, walking and blocked tiles, end turn and the enemy turn, objectives with win and defeat,
 * doors and destructible scenery, enemy targeting and summoning, and level events with their
 * dialogue. Each test begins with Play.ToMission, then mixes Play.Run input scripts with direct
 * calls on the managers; At and Hero come in through the static import of Play. Positions are
 * compared as "x,y,level" strings built by C, and private fields of the HUD and other objects are
 * read with Inspector.
 */
using System.Linq;
using Photon.Pun;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Xunit;
using static Play;

/// <summary>The mission's jobs 5, 6, 7, 11, 12, 13, 20 on the start program's map; turn, enemy, objective and event rules.</summary>
public class MissionTests
{
    static Enemy Foe(string name) => GameObject.Find(name).GetComponent<Enemy>();
    /// <summary>
    /// For coords {10,1,1} this gives "10,1,1", the form every position assert uses.
    /// </summary>
    static string C(Unit unit) => string.Join(",", unit.coords);
    static IngamePlayer Me => GameManager.GetLocalPlayerInstance();
    /// <summary>
    /// Reads a private GameObject field of the HUD singleton, such as winScreen, loseScreen or
    /// actionBar.
    /// </summary>
    static GameObject Hud(string field) => (GameObject)Inspector.Get(IngameHUD.instance, field);
    static T Get<T>(object target, string field) => (T)Inspector.Get(target, field);

    [Fact]
    public void MissionStartsWithSquadOnItsPosesEnemiesHudAndFirstHeroSelected()
    {
        Play.ToMission();
        var squad = UnitManager.instance.GetAllUnitsOfPlayer(1);
        // The squad is player 1's units in list order, which Tab cycling and the HUD panels below
        // follow.
        Assert.Equal("TYRONE@1,1,0 GIDEON@2,1,0 LILITH@1,2,0 NATHAN@2,2,0", string.Join(" ", squad.Select(u => u.type + "@" + C(u))));
        // Each hero's tile points back at that hero, so tiles and units agree from the start.
        Assert.All(squad, u => Assert.Same(u, Board.GetTileAtCoordinate(u.coords).unit));
        var enemies = UnitManager.instance.GetAllEnemyUnits();
        // Only ids above 0 are counted and duplicates are merged, so three distinct enemies stand
        // on the map.
        Assert.Equal(3, enemies.Select(e => e.id).Where(id => id > 0).Distinct().Count());
        Assert.Same(Foe("Enemy_Priest"), At(9, 11).unit);
        // The include-inactive flag also finds hidden panels, and their order must match the
        // squad's.
        Assert.Equal(squad, Hud("unitInfoPanelsOwn").GetComponentsInChildren<HUDUnitElement>(true).Select(e => e.Unit));
        // The five objective entries appear in this order; index 4, "Take down the enemies", is
        // the kill objective the later tests check.
        Assert.Equal(new[] { "Hack the access point", "Destroy the generator", "Reach the relay station", "Bring the squad to the extraction zone", "Take down the enemies" },
            Hud("objectivesInfo").GetComponentsInChildren<Toggle>().Select(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
        Assert.Same(squad[0], Me.GetSelectedUnit());
        Assert.True(Get<bool>(Me, "hasControl"));
        // Music changes are written to the log, so the exploration track is checked there.
        Assert.Contains("[music] music_explore", Play.Log.ToString());

        // ARIC follows Nathan wherever he goes
        Unit nathan = squad[3];
        // Nathan's transform is moved directly rather than walked, so only ARIC's follow logic can
        // bring it along.
        ARIC aric = Play.Find<ARIC>();
        nathan.transform.position = new Vector3(2, 0.5f, 6);
        Play.Run("wait 5");
        // The target point is TargetOffset taken in Nathan's local space, and after five seconds
        // ARIC must sit within 0.5 of it.
        Assert.True(Vector3.Distance(aric.transform.position, nathan.transform.TransformPoint(aric.TargetOffset)) < 0.5f, aric.transform.position.ToString());
    }

    [Fact]
    public void TabAndClicksSelectHeroesAndCameraKeysAndButtonsMoveTheRig()
    {
        Play.ToMission();
        // Tab moves the selection to the next hero in squad order, from Tyrone to Gideon.
        Play.Run("key Tab");
        Assert.Equal(UNIT_TYPE.GIDEON, Me.GetSelectedUnit().type);
        // Clicking the tile at (2,2) selects the hero standing on it, Nathan.
        Play.Run("mouse 2 2\nclick");
        Assert.Equal(UNIT_TYPE.NATHAN, Me.GetSelectedUnit().type);
        Assert.Equal("Nathan", Get<HUDUnitElement>(IngameHUD.instance, "unitInfoPanelSelected").unitName.text);

        CameraController camera = CameraController.instance;
        Vector3 start = camera.GetBody();
        // Half a second of Horizontal input plus one pan-up press must move the rig's body more
        // than one unit in both x and z.
        Play.Run("axis Horizontal 1\nwait 0.5\naxis Horizontal 0\nui CamPanUpButton");
        Assert.True(camera.GetBody().x > start.x + 1 && camera.GetBody().z > start.z + 1, camera.GetBody().ToString());
        Play.Run("ui CamRotateRightButton");
        // One rotate-right press turns the rig to 45 degrees of yaw, checked to one decimal place.
        Assert.Equal(45f, camera.transform.eulerAngles.y, 1);
        Transform lens = Get<Cinemachine.CinemachineVirtualCamera>(camera, "topDownCam").transform;
        // Zoom is measured as the virtual camera's distance from its parent, which zooming in
        // shortens.
        float zoom = lens.localPosition.magnitude;
        Play.Run("ui CamZoomInButton");
        Assert.True(lens.localPosition.magnitude < zoom);
    }

    [Fact]
    public void ClickedTileWalksTheUnitRefusesBlockedTilesClimbsTheLiftAndStopsOnSight()
    {
        Play.ToMission();
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), gideon = Hero(UNIT_TYPE.GIDEON);
        // The tile at (6,1) holds the wall checked in the door test, so clicking it leaves Tyrone
        // at (1,1).
        Play.Run("mouse 6 1\nclick\nwait 1");
        // (2,2) already holds Nathan, so this move is refused and Tyrone stays at (1,1).
        UnitManager.instance.MoveUnitToTile(tyrone, At(2, 2));
        Assert.Equal("1,1,0", C(tyrone));

        // through the opened door and up the lift at (9,2); short sight so no enemy stops the walk
        GameObject.Find("DoorEast").GetComponent<Door>().OpenDoor();
        gideon.visionRange = 2;
        // Gideon is selected at (2,1) and sent to (10,1); six seconds cover the walk and the lift
        // ride, and the tutorial the trip brings up is closed.
        Play.Run("mouse 2 1\nclick\nmouse 10 1\nclick\nwait 6\nui TutorialCloseButton");
        // The third coordinate is the level: the lift leaves him on level 1 at a height of 4.5,
        // and his old tile at (2,1) is empty.
        Assert.Equal("10,1,1", C(gideon));
        Assert.Equal((gideon, (Unit)null), (At(10, 1, 1).unit, At(2, 1).unit));
        Assert.Equal(4.5f, gideon.transform.position.y, 1);

        // Tyrone is sent to (7,7) with his normal sight, so the walk stops after leaving (1,1) but
        // short of (7,7).
        Play.Run("mouse 1 1\nclick\nmouse 7 7\nclick\nwait 8");
        Assert.NotEqual("7,7,0", C(tyrone));
        Assert.NotEqual("1,1,0", C(tyrone));
        Assert.Equal((tyrone, (Unit)null), (Board.GetTileAtCoordinate(tyrone.coords).unit, At(7, 7).unit));
        // Being seen engages the guard, puts the game into battle state and starts the battle
        // music.
        Assert.True(Foe("Enemy_Guard").IsEngaged && GameManager.Instance.battleState);
        Assert.Contains("[music] music_battle", Play.Log.ToString());
    }

    [Fact]
    public void EndTurnDefendsIdleUnitsRunsTheEnemiesAndStartsANewTurn()
    {
        Play.ToMission();
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), lilith = Hero(UNIT_TYPE.LILITH);
        // The fifth ability key is pressed twice with Tyrone selected, which leaves abilities[4]
        // at cooldown 3; Gideon then walks toward (7,7) into the enemies.
        Play.Run("button Action5\nbutton Action5\nwait 0.5\nmouse 2 1\nclick\nmouse 7 7\nclick\nwait 8");
        Assert.Equal(3, tyrone.abilities[4].currentCooldown);
        var enemies = UnitManager.instance.GetAllEnemyUnits();
        // Enemy positions and the count of WeaponShot entries are taken before the turn ends, so
        // the enemy turn can be shown to have moved or fired.
        string before = string.Join(" ", enemies.Select(C));
        // Split yields one more piece than there are entries, which cancels out in the later
        // comparison.
        int shots = Play.Log.ToString().Split("WeaponShot").Length;

        Play.Run("ui EndTurnButton");
        Assert.True(TurnManager.instance.PlayerHasCheckedIn(1));
        // Lilith has not acted, so ending the turn puts Defending on her.
        Assert.Contains(lilith.Effects, e => e.EffectName == "Defending");

        // Fifteen seconds cover the enemy turn and the start of the next player turn.
        Play.Run("wait 15");
        Assert.False(TurnManager.instance.PlayerHasCheckedIn(1));
        Assert.True(string.Join(" ", enemies.Select(C)) != before || Play.Log.ToString().Split("WeaponShot").Length > shots);
        // A new turn gives every hero 1 action point, ticks the cooldown from 3 to 2 and removes
        // Defending.
        Assert.All(UnitManager.instance.GetAllPlayerUnits(), u => Assert.Equal(1, u.GetActionPoints()));
        Assert.Equal(2, tyrone.abilities[4].currentCooldown);
        Assert.DoesNotContain(lilith.Effects, e => e.EffectName == "Defending");
        Assert.NotNull(Me.GetSelectedUnit());
    }

    [Fact]
    public void ObjectivesTickAsTheyAreMetAndAllMetShowsTheWinScreen()
    {
        Play.ToMission();
        var objectives = Play.Find<Mission>().GetObjectives();
        Assert.False(objectives[4].Fulfilled);                   // the briefing's end checked it while the enemies stand
        // Walks into the relay zone, uses abilities aimed at (3,1), (4,2) and (3,0), ends one
        // turn, and moves three heroes to (1,5), (0,5) and (0,6); the extraction and kill
        // objectives stay open.
        Play.Run(@"mouse 3 2
            click
            wait 8
            mouse 2 1
            click
            button Action5
            mouse 3 1
            click 1
            wait 0.5
            mouse 2 2
            click
            button Action6
            mouse 4 2
            wait 0.2
            click 1
            wait 0.5
            ui EndTurnButton
            wait 5
            mouse 1 5
            click
            wait 3
            mouse 2 1
            click
            mouse 0 5
            click
            wait 3
            mouse 1 2
            click
            mouse 0 6
            click
            wait 3
            mouse 2 2
            click
            button Action5
            mouse 3 0
            wait 0.2
            click 1
            wait 8");
        Toggle[] ticks = Hud("objectivesInfo").GetComponentsInChildren<Toggle>();
        // The HUD switches mirror the objectives in the same order, so both show the first three
        // met.
        Assert.Equal("True True True False False", string.Join(" ", objectives.Select(o => o.Fulfilled)));
        Assert.Equal("True True True False False", string.Join(" ", ticks.Select(t => t.isOn)));
        Assert.False(Hud("winScreen").activeSelf);

        // Every enemy on the board goes down, the last one after a check
        Play.Run("ui EndTurnButton\nwait 5");
        // Foes already down are left out; all but the first are finished here.
        var foes = UnitManager.instance.GetAllEnemyUnits().Where(foe => foe.GetResolve()[0] > 0).ToList();
        foreach (Unit foe in foes.Skip(1))
            foe.GetHit(99, false);
        // With one enemy still standing, the kill objective stays open even after an explicit
        // check.
        Play.Find<Mission>().CheckObjectives();
        Assert.False(objectives[4].Fulfilled);
        foes[0].GetHit(99, false);
        // After the last enemy falls, the fourth hero walks to (1,6) and joins the other three in
        // the extraction zone, which completes every objective and brings up the win screen.
        Play.Run("mouse 2 2\nclick\nmouse 1 6\nclick\nwait 4");
        Assert.All(objectives, o => Assert.True(o.Fulfilled));
        Assert.All(ticks, t => Assert.True(t.isOn));
        Assert.True(Hud("winScreen").activeSelf);
        Assert.False(Hud("loseScreen").activeSelf);
    }

    [Fact]
    public void RelayZonePlaysItsDialogueAndHoldingAKeySkipsIt()
    {
        Play.ToMission();
        CameraController camera = CameraController.instance;
        Vector3 start = camera.GetBody();
        Play.Run("mouse 3 2\nclick\nwait 1");
        // Entering the relay zone at (3,2) moves the camera to (3,0,2) and hides the action bar
        // while the zone's dialogue plays.
        Assert.Equal(new Vector3(3, 0, 2), camera.GetBody());
        Assert.False(Hud("actionBar").activeSelf);
        Assert.StartsWith("The relay is just ahead", Play.Find<WindowDialogue>().dialogueText.text);
        // A new line set up while one is still typing replaces it
        Play.Find<WindowDialogue>().Setup(UNIT_TYPE.NATHAN, "Moving in.");
        // Half a second is enough for the short line to show in full.
        Play.Run("wait 0.5");
        Assert.Equal("Moving in.", Play.Find<WindowDialogue>().dialogueText.text);

        // Holding a key, here A, for two seconds skips the rest of the event: the window closes,
        // the HUD returns, the camera goes back to its start, the relay objective ticks as the
        // third entry, and the move tutorial opens.
        Play.Run("hold A 2\nwait 2.2");
        Assert.Null(Play.Find<WindowDialogue>());
        Assert.True(Hud("actionBar").activeSelf && Hud("objectivesInfo").activeSelf);
        Assert.Equal(start, camera.GetBody());
        Assert.True(GameObject.Find("Objective_Relay").GetComponent<Objective>().Fulfilled);
        Assert.True(Hud("objectivesInfo").GetComponentsInChildren<Toggle>()[2].isOn);
        Assert.True(Get<GameObject>(Play.Find<Tutorial>(), "moveTutorial").activeSelf);
    }

    [Fact]
    public void RightClickOpensTheDoorAndDestroyedEnvironmentLeavesRubbleAndFreesItsTile()
    {
        Play.ToMission();
        Door door = GameObject.Find("DoorEast").GetComponent<Door>();
        Assert.False(At(6, 3).isWalkable());
        // After a click on (5,2) and the tutorial it brings up, hovering the door tile at (6,3)
        // shows all of the door's open icons.
        Play.Run("mouse 5 2\nclick\nwait 4\nui TutorialCloseButton\nmouse 6 3");
        Assert.True(Get<SpriteRenderer[]>(door, "openIcons").All(icon => icon.enabled));
        // A right click opens the door, which drops its tile to height 0 and makes it walkable.
        Play.Run("click 1\nwait 0.5");
        Assert.Equal(0, At(6, 3).Height);
        Assert.True(At(6, 3).isWalkable());

        // only destructible pieces take damage; at zero the piece becomes rubble and its tile floor
        Environment wall = At(6, 1).environment, generator = At(4, 1).environment;
        // The wall at (6,1) is not destructible, so 50 damage is refused and the tile keeps height
        // 2.
        Assert.False(wall.TakeDamage(50));
        // The generator takes 5 and reports that it still stands with 7 left, so it started at 12;
        // 7 more brings it to 0 and TakeDamage returns true.
        Assert.False(generator.TakeDamage(5));
        Assert.Equal((2, 7), (At(6, 1).Height, generator.Health()));
        Assert.True(generator.TakeDamage(7));
        Play.Run("wait 0.1");
        // Unity's null comparison is true for a destroyed object once the destroy has run, which
        // the 0.1-second wait allows.
        Assert.True(generator == null);
        // Rubble spawns on the generator's tile, half a unit up, and the tile becomes walkable
        // floor.
        Assert.Equal(new Vector3(4, 0.5f, 1), GameObject.Find("Rubble(Clone)").transform.position);
        Assert.True(At(4, 1).isWalkable() && At(4, 1).environment.isFloor);
    }

    [Fact]
    public void CheckInCountsOnceAndTheEnemyTurnWaitsForEveryPlayerThenANewTurnResetsAndTicks()
    {
        Play.ToMission();
        // Bob joins as player 2, so the turn needs two check-ins.
        PhotonNetwork.CurrentRoom.Players[2] = new Photon.Realtime.Player(2, "Bob");
        Unit tyrone = Hero(UNIT_TYPE.TYRONE);
        tyrone.abilities[4].currentCooldown = 3;
        // Checking in twice as player 1 counts once; if it counted twice, the count would be
        // complete and the enemy turn would start before Bob checks in.
        TurnManager.instance.CheckinToEndTurn(1);
        TurnManager.instance.CheckinToEndTurn(1);
        Play.Run("wait 3");
        Assert.True(TurnManager.instance.PlayerHasCheckedIn(1));
        // While the turn waits, Tyrone's action points are spent, his cooldown holds at 3 and he
        // is Defending.
        Assert.Equal((0, 3), (tyrone.GetActionPoints(), tyrone.abilities[4].currentCooldown));
        Assert.Contains(tyrone.Effects, e => e.EffectName == "Defending");

        // Bob's check-in completes the count, so the enemy turn runs; the new turn gives back 1
        // action point, ticks the cooldown to 2, clears effects and returns control.
        TurnManager.instance.CheckinToEndTurn(2);
        Play.Run("wait 3");
        Assert.False(TurnManager.instance.PlayerHasCheckedIn(1));
        Assert.Equal((1, 2), (tyrone.GetActionPoints(), tyrone.abilities[4].currentCooldown));
        Assert.Empty(tyrone.Effects);
        Assert.True(Get<bool>(Me, "hasControl"));
    }

    [Fact]
    public void EngagedEnemyShootsATargetInSightAndOneWithoutMovesCloser()
    {
        Play.ToMission();
        Unit tyrone = Hero(UNIT_TYPE.TYRONE);
        Enemy guard = Foe("Enemy_Guard"), sentry = Foe("Enemy_Sentry");
        // The guard sees the whole map and the sentry nothing, and both are engaged on Tyrone.
        guard.visionRange = 30;
        sentry.visionRange = 0;
        guard.EngageRefered(tyrone);
        sentry.EngageRefered(tyrone);
        // At 14 per diagonal step and 10 per straight step, (11,9) to (2,2) is 7 diagonal steps
        // and 2 straight: 7×14 + 2×10 = 118.
        int far = Pathfinding.GetDistance(At(11, 9), At(2, 2));
        Play.Run("ui EndTurnButton\nwait 15");
        // The guard moves to (7,9), targets a hero and fires.
        Assert.Equal("7,9,0", C(guard));
        Assert.Contains(guard.GetCurrentTarget(), UnitManager.instance.GetAllPlayerUnits());
        Assert.Contains("Enemy_Guard_WeaponShot", Play.Log.ToString());
        // With no sight the sentry does not fire, but it ends closer to (2,2) than (11,9) is.
        Assert.True(Pathfinding.GetDistance(Board.GetTileAtCoordinate(sentry.coords), At(2, 2)) < far, C(sentry));
        Assert.DoesNotContain("Enemy_Sentry_WeaponShot", Play.Log.ToString());
    }

    [Fact]
    public void PriestSummonsOnlyWhenItsCooldownAllows()
    {
        Play.ToMission();
        PriestEnemy priest = (PriestEnemy)Foe("Enemy_Priest");
        Inspector.Set(priest, "abilityPercentage", 0);
        // At abilityPercentage 0, none of 50 rolls summons.
        Assert.DoesNotContain(true, Enumerable.Range(0, 50).Select(i => priest.RollSummon()));
        // At 100 every roll succeeds, so only the cooldown holds summons back.
        Inspector.Set(priest, "abilityPercentage", 100);
        priest.visionRange = 0;
        priest.EngageRefered(Hero(UNIT_TYPE.TYRONE));
        // This list is read again after each turn, so it is expected to gain the summoned enemies.
        var enemies = UnitManager.instance.GetAllEnemyUnits();

        Play.Run("ui EndTurnButton\nwait 10");
        // Three enemies start; the first turn adds one and sets the cooldown to 2, the second only
        // ticks it to 1, and the third summons again and resets it to 2.
        Assert.Equal((4, 2), (enemies.Count, priest.GetCooldown));
        Play.Run("ui EndTurnButton\nwait 15");
        Assert.Equal((4, 1), (enemies.Count, priest.GetCooldown));
        Play.Run("ui EndTurnButton\nwait 15");
        Assert.Equal((5, 2), (enemies.Count, priest.GetCooldown));

        // The summoned enemies count for the kill objective too
        Objective kill = GameObject.Find("Objective_Kill").GetComponent<Objective>();
        // Only the first three entries are hit; the summoned ones remain, so the kill objective
        // stays open.
        foreach (Unit foe in enemies.Take(3))
            foe.GetHit(99, false);
        kill.CheckObjective();
        Assert.False(kill.Fulfilled);
    }

    [Fact]
    public void DefeatComesOnlyWhenTheWholeSquadIsDown()
    {
        Play.ToMission();
        var squad = UnitManager.instance.GetAllPlayerUnits();
        foreach (Unit unit in squad.Take(3))
            unit.GetHit(99, false);
        // With three heroes down, even an explicit check leaves the lose screen hidden.
        GameManager.Instance.CheckDefeat();
        Assert.False(Hud("loseScreen").activeSelf);

        // The fourth hit alone raises the lose screen, with no explicit check.
        squad[3].GetHit(99, false);
        Assert.True(Hud("loseScreen").activeSelf);
        Assert.False(Hud("winScreen").activeSelf);
    }

    [Fact]
    public void HackDestroyAndZoneObjectivesCompleteOnlyWhenMet()
    {
        Play.ToMission();
        Objective hack = GameObject.Find("Objective_Hack").GetComponent<Objective>();
        Objective destroy = GameObject.Find("Objective_Destroy").GetComponent<Objective>();
        Objective zone = GameObject.Find("ExtractionZone").GetComponent<Objective>();
        foreach (Objective objective in new[] { hack, destroy, zone })
            objective.CheckObjective();
        Assert.Equal((false, false, false), (hack.Fulfilled, destroy.Fulfilled, zone.Fulfilled));

        // Opening the access point's doors meets the hack objective at once.
        GameObject.Find("AccessPoint").GetComponent<AccessPoint>().OpenDoors();
        Assert.True(hack.Fulfilled);
        // Object.Destroy takes effect at the end of the frame, so the wait comes before the check.
        Object.Destroy(GameObject.Find("Generator"));
        Play.Run("wait 0.1");
        destroy.CheckObjective();
        Assert.True(destroy.Fulfilled);

        var squad = UnitManager.instance.GetAllPlayerUnits();
        for (int i = 0; i < 3; i++)
            squad[i].transform.position = new Vector3(i % 2, 0.5f, 5 + i / 2);
        zone.CheckObjective();
        Assert.False(zone.Fulfilled);
        squad[3].transform.position = new Vector3(1, 0.5f, 6);
        zone.CheckObjective();
        Assert.True(zone.Fulfilled);

        // A removed objective leaves the HUD's list too
        Play.Find<Mission>().RemoveObjective(zone);
        // After the wait the HUD list has lost only the extraction entry.
        Play.Run("wait 0.1");
        Assert.Equal(new[] { "Hack the access point", "Destroy the generator", "Reach the relay station", "Take down the enemies" },
            Hud("objectivesInfo").GetComponentsInChildren<Toggle>().Select(t => t.GetComponentInChildren<TMPro.TextMeshProUGUI>().text));
    }

    /// <summary>
    /// A dialogue line that counts how many times its CustomCode runs.
    /// </summary>
    class CountingLine : Dialogue
    {
        public int runs;
        public override void CustomCode() { runs++; }
    }

    [Fact]
    public void EventRunsOnceAndSkippingRunsTheRemainingLinesCustomCode()
    {
        Play.ToMission();
        // The event is built in code with three five-second lines and a hidden HUD, plus a
        // listener that counts how often its finish fires.
        LevelEvent levelEvent = new GameObject("TestEvent").AddComponent<LevelEvent>();
        CountingLine[] lines = Enumerable.Range(0, 3).Select(i => ScriptableObject.CreateInstance<CountingLine>()).ToArray();
        foreach (CountingLine line in lines) line.secondsDuration = 5;
        int ended = 0;
        levelEvent.dialogue = lines;
        levelEvent.hideHUD = true;
        levelEvent.triggeredEvents = new UnityEvent();
        levelEvent.triggeredEvents.AddListener(() => ended++);

        // A second trigger while the event runs does nothing: only the first line has run, and one
        // window is open.
        levelEvent.TriggerEvent();
        levelEvent.TriggerEvent();
        Play.Run("wait 1");
        Assert.Equal((1, 1), (lines[0].runs, Object.FindObjectsOfType<WindowDialogue>().Length));
        Assert.False(Hud("actionBar").activeSelf);

        // Cancelling, even twice, runs the custom code of the two unplayed lines once each and
        // fires the finish once; six seconds outlast a five-second line, so a line still on its
        // timer would have run again by then.
        levelEvent.CancelEvent();
        levelEvent.CancelEvent();
        Play.Run("wait 6");
        Assert.Equal("1 1 1", string.Join(" ", lines.Select(l => l.runs)));
        Assert.Equal(1, ended);
        Assert.True(Hud("actionBar").activeSelf);
        Assert.Empty(Object.FindObjectsOfType<WindowDialogue>());
    }
}
