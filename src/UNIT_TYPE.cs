/// <summary>
/// The heroes and the enemy side. ENGINEER and ASSAULT name Tyrone's role in the code that tests them.
/// </summary>
public enum UNIT_TYPE
{
    TYRONE,
    GIDEON,
    LILITH,
    NATHAN,
    ENEMY,
    ENGINEER = TYRONE,
    ASSAULT = TYRONE
}
