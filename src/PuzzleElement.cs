/*
 * Controls a movable puzzle piece that sits on the desk as a tile. New builds it from the prefab
 * chosen by identifier, places it at a cell and registers its Tile with both the cell and the
 * desk. Awake caches the transform, the Tile and the animator state hashes and creates the
 * over-target effect. Start then strips mesh colliders and rigidbodies and starts the idle
 * animation. While the piece moves, UpdateOverTargetIntencity turns movement progress into effect
 * intensity and switches between the idle and over-target animations. SetKeyPuzzleSolved activates
 * the target and plays the solved animation, whose animation events run the stored callbacks and
 * finally destroy the object.
 */
using System;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;
using Random = UnityEngine.Random;

public class PuzzleElement : MonoBehaviour
{
    public delegate void AnimationCompletedCallback();

    public enum MovingState
    {
        Idle,
        MovingToTarget,
        MovingFromTarget
    }

    #region Serailized Fields

    [SerializeField] private Animator _animator;
    [SerializeField] private GameObjectEffects _effects;
    [SerializeField] private int _overTargetEffectIndex;
    [SerializeField] private PuzzleTarget _target;

    #endregion

    #region Cache variables

    [NonSerialized] public int Identifier;
    [NonSerialized] public Transform MyTransform;
    [NonSerialized] public Tile Tile;

    #endregion

    #region Puzzle animation keys

    private int KeyPuzzleIdle;
    private int KeyPuzzleOverTarget;
    private int KeyPuzzleSolved;

    #endregion

    #region Callbacks

    private AnimationCompletedCallback _keyPuzzleSolvedCallback;
    private AnimationCompletedCallback _keyPuzzleSolved2Callback;

    /// <summary>
    /// Set from the integer argument of the second solved animation event.
    /// </summary>
    private int _keyPuzzleSolvedOutIndex;

    #endregion

    #region Moving State

    public MovingState State;

    #endregion

    #region Flags

    /// <summary>
    /// Tracks which of the two looping animations was last played, so that neither one is restarted
    /// while it is already playing.
    /// </summary>
    public bool _isIdleAnimationPlaying;

    #endregion


    #region Animations

    public static PuzzleElement New(DeskController desk, Cell cell, int identifier)
    {
        var prefab = GameScene.Instance.LevelController.PuzzleElementPrefabs[identifier];
        var gameObject = Instantiate(prefab, desk.TilesTransform, false);
        var puzzleElement = gameObject.GetComponent<PuzzleElement>();
        puzzleElement.Identifier = identifier;
        puzzleElement.enabled = true;

        // MyTransform and Tile are already set here because Awake runs during Instantiate when the
        // prefab is active.
        puzzleElement.MyTransform.localPosition = cell.transform.localPosition;
        cell.SetTile(puzzleElement.Tile, false, false);
        desk.Tiles.Add(puzzleElement.Tile);

        return puzzleElement;
    }

    public void SetKeyPuzzleIdle()
    {
        if (!_isIdleAnimationPlaying)
        {
            _animator.Play(KeyPuzzleIdle);
            _isIdleAnimationPlaying = true;
        }
    }

    public void SetKeyPuzzleOverTarget()
    {
        if (_isIdleAnimationPlaying)
        {
            _animator.Play(KeyPuzzleOverTarget);
            _isIdleAnimationPlaying = false;
        }
    }

    public void SetKeyPuzzleSolved(AnimationCompletedCallback completedCallback,
        AnimationCompletedCallback completed2Callback)
    {
        // The target takes this element's identifier and is shown before the solved animation
        // starts.
        _target.Identifier = Identifier;
        _target.gameObject.SetActive(true);

        _keyPuzzleSolvedCallback = completedCallback;
        _keyPuzzleSolved2Callback = completed2Callback;
        _animator.Play(KeyPuzzleSolved);
    }

    #endregion

    #region Over Target efect

    /// <summary>
    /// Worked examples: while MovingToTarget, a distance of 0.4 keeps the idle animation and
    /// returns 0.4, and a distance of 1 switches to over-target and returns 1. While
    /// MovingFromTarget, 0.25 returns 0.75, and 0 switches to over-target and returns 1. In the
    /// Idle state the result is 0. The result is also written to the effect.
    /// </summary>
    public float UpdateOverTargetIntencity(float distance)
    {
        var result = 0f;
        switch (State)
        {
            case MovingState.MovingToTarget:
                if (MathTools.FuzzyIsEqual(distance, 1f))
                {
                    SetKeyPuzzleOverTarget();
                }
                else
                {
                    SetKeyPuzzleIdle();
                }

                result = distance;
                break;

            case MovingState.MovingFromTarget:
                if (MathTools.FuzzyIsZero(distance))
                {
                    SetKeyPuzzleOverTarget();
                }
                else
                {
                    SetKeyPuzzleIdle();
                }

                result = 1f - distance;
                break;

            default:
                break;
        }

        _effects.SetFloat0(_overTargetEffectIndex, result);
        return result;
    }

    #endregion

    public void Explode()
    {
        // Reparents the element from the desk tiles to the level controller transform, removes its
        // effects and hides its target.
        MyTransform.SetParent(GameScene.Instance.LevelController.MyTransform);
        _effects.DestroyAllInstanciatedEffects();
        _target.gameObject.SetActive(false);
    }

    #region Standart US

    [UsedImplicitly]
    private void Awake()
    {
        MyTransform = transform;
        Tile = GetComponent<Tile>();

        KeyPuzzleIdle = Animator.StringToHash("KeyPuzzleIdle");
        KeyPuzzleOverTarget = Animator.StringToHash("KeyPuzzleOverTarget");
        KeyPuzzleSolved = Animator.StringToHash("KeyPuzzleSolved");

        _effects.InstantiateEffect(_overTargetEffectIndex);
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        _effects.DestroyEffectIfInstanciated(_overTargetEffectIndex);
    }

    [UsedImplicitly]
    private void Start()
    {
        // Mesh colliders and rigidbodies from the prefab are destroyed, so the piece is moved only
        // through its transform and animator.
        var meshColliders = GetComponentsInChildren<MeshCollider>(true);
        var i = meshColliders.Length;
        while (--i >= 0)
        {
            Destroy(meshColliders[i]);
        }

        var rigidbodies = GetComponentsInChildren<Rigidbody>(true);
        i = rigidbodies.Length;
        while (--i >= 0)
        {
            Destroy(rigidbodies[i]);
        }

        // The animator reference is optional. Without it, no animation plays.
        if (_animator != null)
        {
            _animator.enabled = true;
            SetKeyPuzzleIdle();
        }
    }

    #endregion

    #region Callbacks

    /// <summary>
    /// Called by an animation event. The callback is cleared after it runs, so the delegate is not
    /// kept.
    /// </summary>
    [UsedImplicitly]
    private void OnKeyPuzzleSolvedCompleted()
    {
        _keyPuzzleSolvedCallback();
        _keyPuzzleSolvedCallback = null;
    }

    [UsedImplicitly]
    private void OnKeyPuzzleSolved2Completed(int index)
    {
        _keyPuzzleSolvedOutIndex = index;
        if (_keyPuzzleSolved2Callback != null)
        {
            _keyPuzzleSolved2Callback();
            _keyPuzzleSolved2Callback = null;
        }
    }

    [UsedImplicitly]
    private void OnKeyPuzzleSolvedOutCompleted()
    {
        Destroy(gameObject);
    }

    #endregion
}
