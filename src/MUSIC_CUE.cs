/// <summary>
/// Three music cues: MENU, EXPLORE and BATTLE.
/// </summary>
public enum MUSIC_CUE
{
    MENU,
    EXPLORE,
    BATTLE
}
