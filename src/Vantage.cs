/*
 * Holds a tile together with an integer relative position.
 */
using UnityEngine;

public class Vantage
{
    public Vantage(Tile tile, int relativePos)
    {
        this.tile = tile;
        this.relativePos = relativePos;
    }

    public Tile tile;
    public int relativePos;
}
