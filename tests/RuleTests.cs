/*
 * Checks pathfinding distance, status effects and ability timers on objects made directly, with no
 * scene loaded.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Rules of the first commit's code that need no scene.
/// </summary>
public class RuleTests
{
    public RuleTests()
    {
        // xUnit builds a new instance per test, so the engine is reset before each one.
        Engine.Reset();
    }

    static Tile TileAt(int x, int y)
    {
        // A bare tile on level 0 is all GetDistance needs.
        Tile tile = new GameObject("Tile").AddComponent<Tile>();
        tile.coordinates = new[] { x, y, 0 };
        return tile;
    }

    [Fact]
    public void DistanceCostsTenStraightAndFourteenDiagonal()
    {
        Tile origin = TileAt(0, 0);
        // Each diagonal step costs 14 and each straight step 10: (4,1) to (1,5) is 3 diagonal
        // steps plus 1 straight, 3×14 + 10 = 52.
        Assert.Equal(30, Pathfinding.GetDistance(origin, TileAt(3, 0)));
        Assert.Equal(28, Pathfinding.GetDistance(origin, TileAt(2, 2)));
        Assert.Equal(52, Pathfinding.GetDistance(TileAt(4, 1), TileAt(1, 5)));
    }

    [Fact]
    public void StatusEffectAddsItsChangesAndEndsAfterItsDuration()
    {
        StatusEffect effect = ScriptableObject.CreateInstance<StatusEffect>();
        Inspector.Set(effect, "aimChange", 10);
        Inspector.Set(effect, "weaponDamageChange", 2);
        Inspector.Set(effect, "mobilityChange", -1);
        // Each change is added to its matching base value, which gives aim 15, damage 4 to 6 and
        // mobility 4.
        UnitAttributes attributes = effect.ModifyAttributes(new UnitAttributes(5, 2, 4, 15, 1.5f, 8, 12, 15, 5, 1, 12));
        Assert.Equal((15, 4, 6, 4), (attributes.aim, attributes.weaponDamageMin, attributes.weaponDamageMax, attributes.mobility));

        effect.SetDuration(2);
        Assert.True(effect.OnStartTurn());
        Assert.False(effect.OnStartTurn());

        effect.SetDuration(0);
        Assert.True(effect.OnStartTurn());
    }

    class CountingAbility : CustomAbility
    {
        public int ended;
        public override void OnDurationEnd() { ended++; }
    }

    [Fact]
    public void AbilityCooldownAndDurationTickDownToZero()
    {
        CountingAbility ability = ScriptableObject.CreateInstance<CountingAbility>();
        ability.currentCooldown = 2;
        ability.currentDuration = 1;
        ability.OnTurnStart();
        // One turn start takes the duration from 1 to 0 and calls OnDurationEnd once; later starts
        // keep both counts at 0 and do not call it again.
        Assert.Equal((1, 0, 1), (ability.currentCooldown, ability.currentDuration, ability.ended));
        ability.OnTurnStart();
        ability.OnTurnStart();
        Assert.Equal((0, 0, 1), (ability.currentCooldown, ability.currentDuration, ability.ended));
    }
}
