/// <summary>
/// Three levels of cover, from NONE through LOW to HIGH.
/// </summary>
public enum COVER_STATE
{
    NONE,
    LOW,
    HIGH
}
