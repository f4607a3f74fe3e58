/// <summary>
/// Six neighbour directions: TOP, RIGTH, DOWN, LEFT, OVER and UNDER.
/// </summary>
public enum NEIGHBOUR
{
    TOP,
    RIGTH,
    DOWN,
    LEFT,
    OVER,
    UNDER
}
