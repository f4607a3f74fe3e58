/// <summary>
/// Names a unit in RPCs: its coordinates, id and owner.
/// </summary>
public struct UnitPackage
{
    public int x;
    public int y;
    public int z;
    public int id;
    public int owner;
}
