/*
 * Packs a tile's three integer coordinates into a value type, built from a Tile's coordinates
 * array or a raw int array, and turns them back into a fresh array.
 */
using UnityEngine;

struct Coordinate{
    int x;
    int y;
    int z;

    public Coordinate(Tile refTile)
    {
        this.x = refTile.coordinates[0];
        this.y = refTile.coordinates[1];
        this.z = refTile.coordinates[2];
    }

    /// <summary>
    /// Reads indices 0 to 2, so the array needs at least three elements.
    /// </summary>
    public Coordinate(int[] refCoord)
    {
        this.x = refCoord[0];
        this.y = refCoord[1];
        this.z = refCoord[2];
    }

    /// <summary>
    /// Returns a new array on each call, so changing it leaves this struct unchanged.
    /// </summary>
    public int[] toArray()
    {
        return new int[] { this.x, this.y, this.z };
    }

    public Coordinate GetNeighbour(NEIGHBOUR direction)
    {
        int[] tmpRes = new int[] { this.x, this.y, this.z };

        switch (direction)
        {
            case NEIGHBOUR.TOP:
                break;
            case NEIGHBOUR.LEFT:
                break;
            case NEIGHBOUR.RIGTH:
                break;
            case NEIGHBOUR.DOWN:
                break;
            case NEIGHBOUR.OVER:
                break;
            case NEIGHBOUR.UNDER:
                break;
        }

        return new Coordinate(tmpRes);
    }
}
