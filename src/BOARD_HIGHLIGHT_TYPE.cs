/// <summary>
/// Highlight kinds, numbered as the player numbers BoardHighlighting.GetColor takes.
/// </summary>
public enum BOARD_HIGHLIGHT_TYPE
{
    ENEMY_UNIT = 0,
    ALLY_UNIT = 1
}
