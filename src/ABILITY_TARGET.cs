/// <summary>
/// Three kinds of target an ability can be aimed at: TILE, UNIT or ATTACK.
/// </summary>
public enum ABILITY_TARGET
{
    TILE,
    UNIT,
    ATTACK
}
