/*
 * Holds inspector references to prefabs for keys, barriers, targets and puzzle barriers, the
 * colors used for keys, barriers and barrier buttons, and cached desk and puzzle references. The
 * class defines no methods of its own.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class PuzzlePlayground : MonoBehaviour
{
    #region Serailized fields

    [SerializeField] private PuzzlePlaygroundElement _keyPrefab;
    [SerializeField] private PuzzlePlaygroundElement _barrierPrefab;
    [SerializeField] private PuzzlePlaygroundElement _targetPrefab;

    /// <summary>
    /// The FormerlySerializedAs attributes let data saved under the listed names load into this
    /// field.
    /// </summary>
    [FormerlySerializedAs("_barrierButtonPrefab")]
    [FormerlySerializedAs("_puzzleBarrierPrefab")]
    [SerializeField]
    private PuzzlePlaygroundElement _puzzleBarrierPrefab;

    /// <summary>
    /// One color per key.
    /// </summary>
    [SerializeField] private Color[] _keys;
    [FormerlySerializedAs("_blockingBarrier")]
    [FormerlySerializedAs("_barrier")]
    [SerializeField] private Color _barrier;
    [SerializeField] private Color _barrierButtonOn;
    [SerializeField] private Color _barrierButtonOff;

    #endregion

    #region Cache variables

    private DeskController _deskController;
    private Puzzle _puzzle;

    #endregion
}
