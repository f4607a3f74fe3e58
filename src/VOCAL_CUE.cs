/// <summary>
/// Fourteen voice cues, from SELECT and MOVE through HURT and VICTORY to two ability lines.
/// </summary>
public enum VOCAL_CUE
{
    SELECT,
    MOVE,
    JUMP,
    DETECT,
    GATING,
    ATTACK,
    DEFEND,
    AID,
    VICTORY,
    HURT,
    DOWN,
    THANKS,
    ABILITY_01,
    ABILITY_02
}
