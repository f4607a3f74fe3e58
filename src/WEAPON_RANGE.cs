/// <summary>
/// Three weapon range bands: SHORT, MEDIUM and LONG.
/// </summary>
public enum WEAPON_RANGE
{
    SHORT,
    MEDIUM,
    LONG
}
