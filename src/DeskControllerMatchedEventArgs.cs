/*
 * Immutable event data for a match: the tile count, the score, whether a key part was among the
 * tiles, and a silent flag that defaults to false.
 */
using System;

public class DeskControllerMatchedEventArgs : EventArgs
{
    public readonly int TilesCount;
    public readonly int Score;
    public readonly bool HasKeyPart;
    public readonly bool IsSilently;

    public DeskControllerMatchedEventArgs(int tilesCount, int score, bool hasKeyPart, bool isSilently = false)
    {
        TilesCount = tilesCount;
        Score = score;
        HasKeyPart = hasKeyPart;
        IsSilently = isSilently;
    }
}
