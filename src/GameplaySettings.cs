/*
 * Holds tunable gameplay values as a Unity asset, grouped under inspector headers. Other code
 * reads them through GameScene.Instance.GameplaySettings. MainGameplayTileSkin uses
 * TileExtrusionBeforeExplosion, Tile.IsMoveable uses Ice_Freeze, and PhantomSkin draws from
 * PhantomMoves. The initializers are only defaults for a newly created asset, because values saved
 * in the asset replace them on load. So changing a number here does not change an asset that
 * already exists.
 */
using Fentalia;
using UnityEngine;

public class GameplaySettings : ScriptableObject
{
    [Header("Experiments")] 
    public int Ice_InitialCounter = 1;
    /// <summary>
    /// Read by Tile.IsMoveable: when true, a tile whose IceCounter is nonzero is blocked in every
    /// direction, and when false, ice never blocks a move.
    /// </summary>
    public bool Ice_Freeze;

    [Space]
    public int AnnihilationCounter;
    public bool SwipeQuad;

    [Space]
    [Header("Game Beginning")]
    public int ProgressLevel0Start = 4;
    public int ProgressLevel0End = 6;

    [Space]
    [Header("Desk")]
    public iTween.EaseType MoveShowDeskEase = iTween.EaseType.easeInOutQuad;
    public float MoveShowDeskSpeed = 3f;
    public float ShowDeskMaxDelay = 1f;
    public iTween.EaseType MoveHideDeskEase = iTween.EaseType.easeInOutQuad;
    public float MoveHideDeskSpeed = 3f;
    public float HideDeskMaxDelay = 1f;

    public float SwipeThreshold = 0.05f;
    public float SwipeFollowSpeed = 20;

    public iTween.EaseType NoMoveEase = iTween.EaseType.easeOutQuad;
    public float NoMoveSpeed = 10;
    
    [Space]
    [Header("Tiles explosion")]
    public float TileExtrusionBeforeExplosion = 0.05f;
    
    public float TileExplosionPower = 20f;
    public float TilesRemovingDelay = 0.1f;

    public float RegularTilesDelay = 0.1f;
    
    [Space]
    [Header("Keys collecting move animation")]
    public AnimationCurve KeyMoveToInFrontOfCameraCurve;
    public AnimationCurve KeyMoveToAimCurve;
    public AnimationCurve KeyPartMoveCurve;
    public AnimationCurve KeyPartMoveZ;
    public float KeyMoveToInFrontOfCameraTime = 2.5f;
    public float KeyMoveToAimTime = 0.3f;
    public float KeyPartMoveTime = 1f;

    [Space]
    [Header("Game over")]
    public float TileExplosionPowerGameOver = 5f;
    public float DelayBetweenRemovingTilesGameOver = 0.1f;
    public float StartGameOverAnimationSpeedEmptyKey = 10f;

    [Space]
    public Vector3 TheFirstKeyAngle;
    [Space]
    public RangeFloat KeyAngleRangeX;
    public RangeFloat KeyAngleRangeY;
    public RangeFloat KeyAngleRangeZ;
    [Space]
    public RangeFloat FinalAngleRangeX;
    public RangeFloat FinalAngleRangeY;
    public RangeFloat FinalAngleRangeZ;

    [Space]
    [Header("Level completed")]
    public float TimeoutBetweenCollectedKeys = 0.2f;
    public float CollectedKeysWayToDuration = 2f;
    public float CollectedKeysCameraToPuzzleTimeout = 4f;
    public float CollectedKeysWayFromDuration = 2f;
    public float PuzzleKeysOutOfCameraZ = -1f;

    [Space]
    [Header("Doors")]
    public float DoorOpeningDelay;
    public float DoorClosingDelay;
    public float DoorOpeningTime = 2;
    public float DoorClosingTime = 2;

    [Space]
    [Header("Puzzle")]
    public float PuzzleExplosionPower = 30;
    public float PuzzleExplosionRadius = 1000;
    public float PuzzleFrontImpulse = 2;
    public Vector3 PuzzleConstantForce;
    public Vector3 PuzzleConstantRelativeForce;
    public Vector3 PuzzleConstantTorque;
    public Vector3 PuzzleConstantRelativeTorque;
    public float PuzzleFromCameraTime = 2f;
    public iTween.EaseType PuzzleFromCameraEase;
    public float PuzzleFromCameraDelayBetweenKeys = 0.2f;
    public float NoMoveCoefficient = 0.05f;
    public float PassingDelay = 0.5f;
    public int ReservedStatesCount;

    [Space]
    [Header("Transitions")]
    public float StateTransitionTime = 5f;
    public float ReservedStateTransitionTime = 5f;
    public float TransitionTime = 1f;
    public iTween.EaseType TransitionEasing = iTween.EaseType.easeInOutQuad;
    public iTween.EaseType RoomTransitionEasing = iTween.EaseType.easeInOutQuad;

    [Space]
    [Header("Camera Easings")]
    public iTween.EaseType CameraEasing = iTween.EaseType.easeInOutQuad;

    public iTween.EaseType CameraCubeToRoomEasing = iTween.EaseType.easeInOutQuad;
    
    public iTween.EaseType CameraPuzzleRoomEasing = iTween.EaseType.easeInOutQuad;

    public iTween.EaseType CameraRoomWorldEasing = iTween.EaseType.easeInOutQuad;

    [Space]
    [Header("Introducings")]
    public float DelayBetweenLevelAndObstacle;

    [Space]
    [Header("Phantom Stones")]
    public CondRangeInt PhantomMoves = new CondRangeInt(3, 5, false);

    [Space]
    [Header("Lizard Stones")]
    public int LizardRelaxMovesCount = 5;
    public int LizardRunMovesCount = 5;
}
