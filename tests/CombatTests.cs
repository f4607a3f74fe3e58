/*
 * Plays scripted missions through Play and checks combat rules: targeting and the odds shown on
 * screen, team attacks, status effects and their icons, the heroes' abilities, destructible cover,
 * reviving, and hit, crit and damage numbers. Most tests start with Play.ToMission, drive input
 * with Play.Run scripts, and then read state through unit getters or private fields via Inspector.
 * Place moves a unit between tiles directly, without a move order.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Play;

public class CombatTests
{
    const string Engage = @"wait 0.5
        mouse 2 1
        click
        mouse 7 7
        click
        wait 8
        ui TutorialCloseButton";

    /// <summary>
    /// First throws if no enemy has that name, so the test fails at once.
    /// </summary>
    static Unit Foe(string name) => UnitManager.instance.GetAllEnemyUnits().First(u => u.name == name);
    /// <summary>
    /// Counts the children of the flag's private statusEffectBar, which holds the effect icons.
    /// </summary>
    static int Icons(Unit unit) => ((Transform)Inspector.Get(unit.GetUnitFlag(), "statusEffectBar")).childCount;

    static void Place(Unit unit, int x, int y, int level = 0)
    {
        // The old tile is cleared before coords change, because the lookup uses the unit's current
        // coords. The unit is then lifted 0.5 above the new tile, and its cover state is
        // recomputed there.
        Board.GetTileAtCoordinate(unit.coords).unit = null;
        unit.coords = new[] { x, y, level };
        At(x, y, level).unit = unit;
        unit.transform.position = At(x, y, level).transform.position + new Vector3(0, 0.5f, 0);
        unit.UpdateCoverState();
    }

    [Fact]
    public void AttackAimsAtTheFirstEnemyShowsItsOddsAndADownedEnemyLeavesTheBoard()
    {
        Play.ToMission();
        Play.Run(Engage + "\nbutton Action1\nwait 0.5");
        Unit gideon = Hero(UNIT_TYPE.GIDEON);
        // When the attack action opens, the first enemy in sight is the one selected.
        Unit first = gideon.GetEnemiesInSight()[0];
        Assert.Same(first, gideon.GetCurrentTarget());
        string screen = Play.Show("screen");
        Assert.Contains("HitChance \"" + gideon.GetTargetHitChance(first) + "% Hit\"", screen);
        Assert.Contains("Damage \"2 - 4 Damage\"", screen);
        Assert.Contains("CritChance \"15% Crit\"", screen);

        // Tab moves the selection to another enemy.
        Play.Run("key Tab\nwait 0.5");
        Unit target = gideon.GetCurrentTarget();
        Assert.NotSame(first, target);
        // Resolve 2 and dodge -200 are set so this shot downs the target. The asserts then check
        // that it has left its tile and both sight lists, and that Gideon has no actions left.
        Inspector.Set(target, "currentResolve", 2);
        target.dodge = -200;
        Play.Run("button Action1\nwait 6");
        Assert.Equal((0, 0), (target.GetResolve()[0], gideon.GetActionPoints()));
        Assert.Null(Board.GetTileAtCoordinate(target.coords).unit);
        Assert.DoesNotContain(target, UnitManager.instance.GetEnemiesInSight());
        Assert.DoesNotContain(target, gideon.GetEnemiesInSight());

        // Behind the platform at (8,2) an enemy at (11,4) can only be shot from the pop-out tile (8,3).
        Unit tyrone = Hero(UNIT_TYPE.TYRONE);
        Place(tyrone, 8, 2);
        Place(first, 11, 4);
        tyrone.CheckOwnSight();
        Assert.Contains(first, tyrone.GetEnemiesInSight());
        // He steps out to it (facing north) turned about 90 degrees like his aim, before the shot.
        Play.Run("mouse 8 2\nclick\nbutton Action1\nwait 0.3\nui FireButton\nwait 1.2");
        Assert.Same(first, tyrone.GetCurrentTarget());
        Assert.InRange(tyrone.transform.eulerAngles.y, 90f, 100f);
    }

    [Fact]
    public void TeamAttackQueuesTheJoinerAndBothFireWhenTheStarterFires()
    {
        Play.ToMission();
        Play.Run(Engage + @"
            mouse 1 1
            click
            button Action1
            wait 0.3
            ui TeamAttackButton
            wait 0.5
            mouse 2 2
            click
            button Action1
            wait 0.3
            button Action4
            wait 0.3");
        // A joiner switching to an ability gets the panel's button for it
        Assert.True(((GameObject)Inspector.Get(IngameHUD.instance.GetActionPanel(), "attackButton")).activeSelf);
        // The joiner returns to the plain attack and joins the team attack. The target then has a
        // combo stack of 2 with Tyrone as starter, and both units aim at it.
        Play.Run("button Action1\nwait 0.3\nui TeamAttackButton\nwait 0.5");
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), nathan = Hero(UNIT_TYPE.NATHAN);
        Unit target = tyrone.GetCurrentTarget();
        Assert.Same(target, nathan.GetCurrentTarget());
        Assert.Equal((2, tyrone), (target.GetComboStack(), target.GetComboStarter));
        Inspector.Set(target, "currentResolve", 30);

        // Selecting the starter and firing makes both units shoot: both end with 0 actions, the
        // combo mark is cleared, and both weapon sounds are logged.
        Play.Run("mouse 1 1\nclick\nbutton Action1\nwait 0.3\nui FireButton\nwait 14");
        Assert.Equal((0, 0), (tyrone.GetActionPoints(), nathan.GetActionPoints()));
        Assert.False(target.IsComboTargeted());
        // Tyrone's 90 degree aim turn is undone once: out of cover he ends facing the target.
        Vector3 toTarget = target.transform.position - tyrone.transform.position;
        // Only the horizontal facing counts, because y is zeroed before LookRotation.
        Assert.True(Quaternion.LookRotation(new Vector3(toTarget.x, 0, toTarget.z)) == tyrone.transform.rotation);
        Assert.Contains("[audio] Tyrone_WeaponShot", Play.Log.ToString());
        Assert.Contains("[audio] Nathan_WeaponShot", Play.Log.ToString());
    }

    [Fact]
    public void InspireDefendAndFrenzyPutTheirEffectsOnUnitsAndFlags()
    {
        Play.ToMission();
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), lilith = Hero(UNIT_TYPE.LILITH);
        // Action4 twice with the first selected unit spreads Inspired over every player unit.
        // Selecting (1,2) and using Action3 twice then adds Defending to Lilith.
        Play.Run(@"wait 0.5
            button Action4
            button Action4
            wait 0.5
            mouse 1 2
            click
            button Action3
            button Action3
            wait 0.5");
        Assert.All(UnitManager.instance.GetAllPlayerUnits(), u => Assert.Contains(u.Effects, e => e.EffectName == "Inspired"));
        Assert.Equal(new[] { "Inspired", "Defending" }, lilith.Effects.Select(e => e.EffectName));
        // Two effects show as two icons on Lilith's flag.
        Assert.Equal(2, Icons(lilith));
        // Inspire's action halves the mobility of 5 + 8 outside battle, rounding up.
        Assert.Equal((75, 7), (tyrone.GetModifiedAttributes().aim, tyrone.GetModifiedAttributes().mobility));

        // After a full enemy turn, (1,1) is selected and Action5 is used twice. Frenzy is then on
        // Tyrone, and aim reads 85 instead of 75.
        Play.Run("ui EndTurnButton\nwait 15\nmouse 1 1\nclick\nbutton Action5\nbutton Action5\nwait 0.5");
        Assert.Contains(tyrone.Effects, e => e.EffectName == "Frenzy");
        Assert.Equal(85, tyrone.GetModifiedAttributes().aim);
        // Tyrone's flag shows as many icons as he has effects.
        Assert.Equal(Icons(tyrone), tyrone.Effects.Count);
    }

    [Fact]
    public void LilithRaisesCoverBuildsABridgeAndClearsItWithCooldownsOnTheBar()
    {
        Play.ToMission();
        Unit lilith = Hero(UNIT_TYPE.LILITH);
        // Action4 aimed at (2,4) and confirmed with click 1 raises that tile to height 2 and
        // spends her actions.
        Play.Run("wait 0.5\nmouse 1 2\nclick\nbutton Action4\nmouse 2 4\nwait 0.2\nclick 1\nwait 0.5");
        Assert.Equal((2, 0), (At(2, 4).Height, lilith.GetActionPoints()));
        Play.Run("ui EndTurnButton\nwait 15\nmouse 1 2\nclick");
        // The action bar button with index 3 shows one turn of cooldown left and cannot be
        // pressed.
        ActionButton cover = IngameHUD.instance.GetActionBar().GetComponentsInChildren<ActionButton>().First(b => b.GetIndex == 3);
        Assert.Equal("1", ((UnityEngine.UI.Text)Inspector.Get(cover, "cooldownText")).text);
        Assert.False(cover.GetComponent<UnityEngine.UI.Button>().interactable);
        // Action5 at (0,3) places a BridgeTile clone there, which can be walked on.
        Play.Run("button Action5\nmouse 0 3\nwait 0.2\nclick 1\nwait 0.5");
        Assert.True(At(0, 3).isWalkable());
        Assert.Equal("BridgeTile(Clone)", At(0, 3).environment.name);
        // With her action spent and the bridge cooling down, neither bridge ability is available.
        Assert.Equal((false, false), (lilith.abilities[4].IsAvailable(lilith), lilith.abilities[5].IsAvailable(lilith)));
        // On the next turn Action6 hides the bridge tile, and it stops being walkable.
        Play.Run("ui EndTurnButton\nwait 15\nmouse 1 2\nclick\nbutton Action6\nbutton Action6\nwait 0.5");
        Assert.True(At(0, 3).isHidden);
        Assert.False(At(0, 3).isWalkable());
    }

    [Fact]
    public void NathansDroneHacksTheVaultDoorOpenAndScoutsThenReturns()
    {
        Play.ToMission();
        Unit nathan = Hero(UNIT_TYPE.NATHAN);
        ARIC aric = Play.Find<ARIC>();
        // With a null tile the drone's visibility check gives false.
        Assert.False(((NathanUnit)nathan).CheckTileVisibilityAric(null));
        // Action5 aimed at (3,0) fulfils the hack objective and lowers the tile at (6,5) to height
        // 0.
        Play.Run("wait 0.5\nmouse 2 2\nclick\nbutton Action5\nmouse 3 0\nwait 0.2\nclick 1\nwait 8");
        Assert.True(Play.Find<ObjectiveHack>().Fulfilled);
        Assert.Equal(0, At(6, 5).Height);
        // Action4 at (5,7) sends the drone near (5, 1.5, 6.5). Two more rounds of end-turn bring
        // it back within 2.5 of Nathan.
        Play.Run("ui EndTurnButton\nwait 15\nmouse 2 2\nclick\nbutton Action4\nmouse 5 7\nwait 0.2\nclick 1\nwait 6");
        Assert.True(Vector3.Distance(aric.transform.position, new Vector3(5, 1.5f, 6.5f)) < 0.5f);
        Play.Run("ui EndTurnButton\nwait 15\nui EndTurnButton\nwait 15");
        Assert.True(Vector3.Distance(aric.transform.position, nathan.transform.position) < 2.5f);
    }

    [Fact]
    public void DestructionAndTheConeDamageTheGeneratorUntilItIsRubble()
    {
        Play.ToMission();
        Environment generator = At(4, 1).environment;
        // Gideon's cone reaches forward along its aim: west it misses the generator, east it holds it.
        Play.Run("wait 0.5\nmouse 2 1\nclick\nbutton Action5\nmouse 0 1\nwait 0.2");
        // Reads the cone's private targetTiles list on every call, so each result follows the
        // current aim.
        Tile[] Targets() => ((System.Collections.Generic.List<Tile>)Inspector.Get(Play.Find<ConeAttack>(), "targetTiles")).ToArray();
        Assert.DoesNotContain(At(4, 1), Targets());
        Play.Run("mouse 3 1\nwait 0.2");
        Assert.Contains(At(4, 1), Targets());
        Play.Run("click 1\nwait 0.5");
        // The cone leaves the generator at 3 health. The unit at (2,2) then uses Action6 on (4,2),
        // which removes the generator, spawns rubble and sets (4,1) to height 0.
        Assert.Equal(3, generator.Health());
        Play.Run("mouse 2 2\nclick\nbutton Action6\nmouse 4 2\nwait 0.2\nclick 1\nwait 0.5");
        // Uses the Object == operator rather than Assert.Null, which would check only the
        // reference.
        Assert.True(generator == null);
        Assert.NotNull(GameObject.Find("Rubble(Clone)"));
        Assert.Equal(0, At(4, 1).Height);
    }

    [Fact]
    public void AidRevivesADownedAllyNextToTheUnit()
    {
        Play.ToMission();
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), lilith = Hero(UNIT_TYPE.LILITH);
        ((AidAbility)tyrone.abilities[1]).SetUses(1);
        // 20 damage downs Lilith so that Tyrone's aid has a target. Its single use is set just
        // above.
        lilith.GetHit(20, false);
        Play.Run("wait 0.5\nbutton Action2\nmouse 1 2\nwait 0.2\nclick 1\nwait 0.5");
        // The revive brings her to 4 resolve and spends all of Tyrone's actions.
        Assert.Equal((4, 0), (lilith.GetResolve()[0], tyrone.GetActionPoints()));
        // Its one use is spent: the next turn Tyrone's aid is refused.
        Play.Run("ui EndTurnButton\nwait 15");
        lilith.GetHit(20, false);
        Play.Run("mouse 1 1\nclick\nbutton Action2\nmouse 1 2\nwait 0.2\nclick 1\nwait 0.5");
        // On the second attempt she stays at 0 and Tyrone keeps his 1 action, so the aid did not
        // run.
        Assert.Equal((0, 1), (lilith.GetResolve()[0], tyrone.GetActionPoints()));
    }

    // Guard at (4,5) low cover, (7,4) high cover, (4,3) flanked, (4,9) open; Tyrone short, Lilith medium, Gideon long range; (10,1,1) high ground.
    [Fact]
    public void HitCritAndDamageFollowCoverFlankingHeightRangeDifficultyAndCombo()
    {
        // Difficulty is a global setting, so the finally block sets it back to 0 even when an
        // assert fails, keeping Veteran out of other tests.
        Play.ToMission("set Difficulty Veteran");
        try
        {
            Unit gideon = Hero(UNIT_TYPE.GIDEON), tyrone = Hero(UNIT_TYPE.TYRONE), lilith = Hero(UNIT_TYPE.LILITH);
            Unit guard = Foe("Enemy_Guard");
            gideon.SetCurrentTarget(guard);
            Place(guard, 4, 5);
            // With the guard in low cover, Gideon has 50 to hit and 15 crit. The guard has 55 on
            // Tyrone, and its second resolve value is 8.
            Assert.Equal((50, 15), (gideon.GetTargetHitChance(guard), gideon.GetCurrentCritChance()));
            Assert.Equal((55, 8), (guard.GetTargetHitChance(tyrone), guard.GetResolve()[1]));
            Place(guard, 7, 4);
            // High cover at (7,4) lowers the hit chance to 30. Flanked at (4,3) it is 50 again,
            // and crit rises from 15 to 35.
            Assert.Equal(30, gideon.GetTargetHitChance(guard));
            Place(guard, 4, 3);
            Assert.Equal((50, 35, true), (gideon.GetTargetHitChance(guard), gideon.GetCurrentCritChance(), gideon.GetAttackStats().isFlanked));
            Place(guard, 4, 9);
            // In the open at (4,9) the hit chances are 33, 55 and 70.
            Assert.Equal((33, 55, 70), (tyrone.GetTargetHitChance(guard), lilith.GetTargetHitChance(guard), gideon.GetTargetHitChance(guard)));
            Place(gideon, 10, 1, 1);
            Place(guard, 4, 5);
            // From high ground at (10,1,1), Gideon has 70 against low cover, 20 more than the 50
            // he had from level 0.
            Assert.Equal(70, gideon.GetTargetHitChance(guard));
            // A combo stack of 3 lifts his stats to 90 hit, 45 crit and 6 maximum damage.
            Inspector.Set(guard, "comboStack", 3);
            AttackStats stats = gideon.GetAttackStats();
            Assert.Equal((90, 45, 6), (stats.hitChance, stats.critChance, stats.maxDamage));
            // At (5,4) between the crates and the middle wall, the wall shields the guard from the east.
            Place(gideon, 6, 8);
            Place(guard, 5, 4);
            Assert.False(gideon.GetTargetFlanked(guard));
        }
        finally
        {
            GameManager.SetDifficulty(0);
        }
    }

    [Fact]
    public void AbilitiesNeedRangeActionsAndCooldownAndTheirEffectsEndWithTheDuration()
    {
        Play.ToMission();
        Play.Run("wait 0.5");
        Unit tyrone = Hero(UNIT_TYPE.TYRONE), lilith = Hero(UNIT_TYPE.LILITH);
        CustomAbility frenzy = tyrone.abilities[4], cover = lilith.abilities[3];
        Assert.False(tyrone.abilities[0].IsAvailable(tyrone));
        Assert.False(lilith.abilities[5].IsAvailable(lilith));
        Assert.True(cover.Prepare(lilith));
        // A target at (5,2) is rejected without spending an action or starting the cooldown. With
        // duration 2, the input at (2,4) succeeds and sets both cooldown and duration to 2.
        Assert.False(cover.SetInput(lilith, At(5, 2)));
        Assert.Equal((1, 0), (lilith.GetActionPoints(), cover.currentCooldown));
        cover.duration = 2;
        Assert.True(cover.SetInput(lilith, At(2, 4)));
        Assert.Equal((2, 2), (cover.currentCooldown, cover.currentDuration));

        // Frenzy on himself spends all his actions with cooldown 3 and duration 2, and a second
        // use fails with 0 actions.
        Assert.True(frenzy.Prepare(tyrone));
        Assert.True(frenzy.SetInput(tyrone, tyrone));
        Assert.Equal((0, 3, 2), (tyrone.GetActionPoints(), frenzy.currentCooldown, frenzy.currentDuration));
        Assert.False(frenzy.SetInput(tyrone, tyrone));
        // Each OnStartTurn ticks the counters. After the first, cooldown is 2 and Frenzy is still
        // on; after the second the effect has ended; after the third the ability is available
        // again.
        tyrone.OnStartTurn();
        Assert.Equal((1, 2, "Frenzy"), (tyrone.GetActionPoints(), frenzy.currentCooldown, tyrone.Effects.Single().EffectName));
        Assert.False(frenzy.IsAvailable(tyrone));
        tyrone.OnStartTurn();
        Assert.Empty(tyrone.Effects);
        tyrone.OnStartTurn();
        Assert.True(frenzy.IsAvailable(tyrone));
    }

    /// <summary>
    /// Sets name, stacking and a dodge bonus of 10 through private fields. Inspector.Set hands back
    /// the effect, so the last call supplies the return value.
    /// </summary>
    static StatusEffect Effect(string name, bool stackable)
    {
        StatusEffect effect = ScriptableObject.CreateInstance<StatusEffect>();
        Inspector.Set(effect, "effectName", name);
        Inspector.Set(effect, "stackable", stackable);
        return Inspector.Set(effect, "dodgeChange", 10);
    }

    [Fact]
    public void ANonStackableEffectAppliedTwiceAppearsOnceAndAStackableOneTwice()
    {
        Play.ToMission();
        Unit gideon = Hero(UNIT_TYPE.GIDEON);
        gideon.SetEffect(Effect("Guarded", false));
        gideon.SetEffect(Effect("Guarded", false));
        // Two non-stackable Guarded count once: 25. Two stackable Shielded add 10 each, giving 45
        // with three icons.
        Assert.Equal(25, gideon.GetModifiedAttributes().dodge);
        gideon.SetEffect(Effect("Shielded", true));
        gideon.SetEffect(Effect("Shielded", true));
        Play.Run("wait 0.1");
        Assert.Equal(new[] { "Guarded", "Shielded", "Shielded" }, gideon.Effects.Select(e => e.EffectName));
        Assert.Equal((45, 3), (gideon.GetModifiedAttributes().dodge, Icons(gideon)));
    }
}
