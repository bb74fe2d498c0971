/*
 * Holds UnityEvents for desk feedback, grouped by topic. In Awake it builds three lookup arrays so
 * callers can fire an event by enum value instead of by field name. The arrays are NonSerialized,
 * so they stay null until Awake has run. Any slot of a Count-sized array that Awake doesn't fill
 * stays null.
 */
using System;
using Fentalia;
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
        // Each move direction maps to the event named for the opposite edge: a move Up fires
        // WasteTileBottom, a move Right fires WasteTileLeft, and so on.
        WasteTiles = new UnityEvent[(int)MoveDirection.Count];
        WasteTiles[(int)MoveDirection.Up] = WasteTileBottom;
        WasteTiles[(int)MoveDirection.Right] = WasteTileLeft;
        WasteTiles[(int)MoveDirection.Down] = WasteTileTop;
        WasteTiles[(int)MoveDirection.Left] = WasteTileRight;

        // Several tile types share one event. The three ordinary types fire TileFromCamera; Stone,
        // PhantomStone and LizardStone fire StoneFromCamera; both double stones fire
        // DoubleStoneFromCamera.
        TilesFromCamera = new UnityEvent[(int)TileType.Count];
        TilesFromCamera[(int)TileType.First] = TileFromCamera;
        TilesFromCamera[(int)TileType.Second] = TileFromCamera;
        TilesFromCamera[(int)TileType.Third] = TileFromCamera;
        TilesFromCamera[(int)TileType.Stone] = StoneFromCamera;
        TilesFromCamera[(int)TileType.BarrierStone] = BarrierFromCamera;
        TilesFromCamera[(int)TileType.VerticalStone] = DoubleStoneFromCamera;
        TilesFromCamera[(int)TileType.HorizontalStone] = DoubleStoneFromCamera;
        TilesFromCamera[(int)TileType.PhantomStone] = StoneFromCamera;
        TilesFromCamera[(int)TileType.LizardStone] = StoneFromCamera;

        // One event per match type; ScoreController invokes Matches[(int)matcher.CommonMatchType]
        // after any match without a key part.
        Matches = new UnityEvent[(int)MatchType.Count];
        Matches[(int)MatchType.Three] = ThreeMatch;
        Matches[(int)MatchType.Four] = FourMatch;
        Matches[(int)MatchType.Five] = FiveMatch;
        Matches[(int)MatchType.Combo] = ComboMatch;
    }
}
