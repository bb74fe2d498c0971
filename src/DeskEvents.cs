using System;
using UnityEngine;
using UnityEngine.Events;

public class DeskEvents : MonoBehaviour
{
    [Header("Waste tiles")]
    public UnityEvent WasteTileLeft;
    public UnityEvent WasteTileRight;
    public UnityEvent WasteTileTop;
    public UnityEvent WasteTileBottom;

    [NonSerialized]
    public UnityEvent[] WasteTiles;

    [Header("Tiles")]
    [Space]
    public UnityEvent TileFromCamera;
    public UnityEvent StoneFromCamera;
    public UnityEvent DoubleStoneFromCamera;
    public UnityEvent BarrierFromCamera;

    [NonSerialized]
    public UnityEvent[] TilesFromCamera;

    public UnityEvent TilesMoved;

    [Header("Matches")]
    [Space]
    public UnityEvent ThreeMatch;
    public UnityEvent FourMatch;
    public UnityEvent FiveMatch;
    public UnityEvent ComboMatch;

    [NonSerialized]
    public UnityEvent[] Matches;

    [Header("Keys collecting")]
    [Space]
    public UnityEvent KeyPieceCollected;
    public UnityEvent KeyCollected;
    public UnityEvent LevelOpened;

    private void Awake()
    {
        // Index 0 is left null on purpose; the indices follow a direction value that starts at 1,
        // with bottom, left, top, right in that order.
        WasteTiles = new UnityEvent[5];
        WasteTiles[1] = WasteTileBottom;
        WasteTiles[2] = WasteTileLeft;
        WasteTiles[3] = WasteTileTop;
        WasteTiles[4] = WasteTileRight;

        // Sparse table indexed by a tile kind value; unlisted slots stay null, so callers must
        // check for null before Invoke.
        TilesFromCamera = new UnityEvent[19];
        TilesFromCamera[1] = TileFromCamera;
        TilesFromCamera[2] = TileFromCamera;
        TilesFromCamera[3] = TileFromCamera;
        TilesFromCamera[5] = StoneFromCamera;
        TilesFromCamera[6] = BarrierFromCamera;
        TilesFromCamera[7] = DoubleStoneFromCamera;
        TilesFromCamera[8] = DoubleStoneFromCamera;
        TilesFromCamera[14] = StoneFromCamera;
        TilesFromCamera[15] = StoneFromCamera;

        // Indexed by the MatchType value, so slot 0 is the None case and stays null;
        // ScoreController invokes Matches[(int)CommonMatchType].
        Matches = new UnityEvent[5];
        Matches[1] = ThreeMatch;
        Matches[2] = FourMatch;
        Matches[3] = FiveMatch;
        Matches[4] = ComboMatch;
    }
}
