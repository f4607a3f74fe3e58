/// <summary>
/// Three window kinds: DEFAULT, ESCAPEMENU and SETTINGS.
/// </summary>
public enum WINDOW_TYPE
{
    DEFAULT,
    ESCAPEMENU,
    SETTINGS
}
