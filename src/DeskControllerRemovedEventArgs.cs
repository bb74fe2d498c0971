/*
 * Mutable event data for removed tiles: their count, a key-part flag and a flag to stop generating
 * new tiles.
 */
using System;

public class DeskControllerRemovedEventArgs : EventArgs
{
    public bool ShouldStopGeneratingNewTiles;
    public int TilesCount;
    public bool HasKeyPart;
}
