/*
 * Makes a phantom tile wait a drawn number of moves and then ask to jump to an empty cell. Awake
 * draws the first count. Each AfterMove lowers it, reports progress through PhantomState, and at
 * zero draws a new count, fires PhantomChanged, plays particles at the current cell and returns
 * MoveToEmptyCell. With a count of 4, the states are 0.25, 0.5, 0.75 and then 1 as it jumps.
 */
using System;
using Fentalia;
using UnityEngine;
using Random = UnityEngine.Random;
using UnityEngine.Events;
using UnityEngine.Serialization;

public class PhantomSkin : MainGameplayTileSkin
{
    [Space]
    [Header("Phantom")]
    public UnityEvent PhantomChanged;
    public UnityFloatEvent PhantomState;
    public ParticlesRunner PhantomParticlesRunner;

    [NonSerialized]
    public int PhantomCounter;

    private int _phantomMoves;

    public override AfterMoveResult AfterMove()
    {
        var afterMove = AfterMoveResult.None;

        // The countdown reports its last state (1 on the jump) before a new count is drawn.
        --PhantomCounter;
        InvokeStateEvent();

        if (PhantomCounter <= 0)
        {
            SetPhantomMoves();
            
            PhantomChanged.Invoke();
            // The particles are moved under the cell the tile occupies now, keeping local offsets,
            // so they play at the departure spot.
            PhantomParticlesRunner.transform.SetParent(_tile.Cell.transform, false);
            PhantomParticlesRunner.Run();
            
            afterMove = AfterMoveResult.MoveToEmptyCell;
        }

        return afterMove;
    }

    private void SetPhantomMoves()
    {
        _phantomMoves = GameScene.Instance.GameplaySettings.PhantomMoves.Random;
        PhantomCounter = _phantomMoves;
    }

    private void InvokeStateEvent()
    {
        var state = 1 - (float) PhantomCounter / _phantomMoves;
        PhantomState.Invoke(state);
    }

    protected override void Awake()
    {
        base.Awake();
        SetPhantomMoves();
    }
}
