/*
 * Data for one tile move: the tile, plus its source and destination cells and positions.
 */
using UnityEngine;

public class MoveTileContext
{
    public Tile Tile;
    public Vector3 SrcPos;
    public Vector3 DstPos;
    public Cell SrcCell;
    public Cell DstCell;
}
