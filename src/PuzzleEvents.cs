/*
 * Exposes two UnityEvents, wired in the inspector, for key movement.
 */
using UnityEngine;
using UnityEngine.Events;

public class PuzzleEvents : MonoBehaviour
{
    #region Serialized Fields

    public UnityEvent KeysMoved;
    public UnityEvent KeysMoveDisabled;

    #endregion
}
