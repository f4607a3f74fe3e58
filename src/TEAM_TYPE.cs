/// <summary>
/// Two team kinds that tell the sides apart: PLAYER and KI.
/// </summary>
public enum TEAM_TYPE
{
    PLAYER,
    KI
}
