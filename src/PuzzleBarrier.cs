/*
 * Shows a toggleable barrier on one cell, made by Puzzle from an N entry; Toggle flips the cell's
 * IsBarrier flag, and the _on or _off UnityEvent fires when the shown state changes. The shown
 * state can lag the flag, because it will not switch on while a tile occupies the cell, so Puzzle
 * calls UpdateIsOn again after each move.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleBarrier : MonoBehaviour
{
    [SerializeField] private UnityEvent _on, _off, _passed;

    [System.NonSerialized] public Transform MyTransform;
    [System.NonSerialized] public Cell Cell;

    private bool _isOn = true;

    public bool IsOn { get { return _isOn; } }
    public bool ShouldBeOn { get { return Cell.IsBarrier; } }

    /// <summary>
    /// The prefab is placed under the desk with local values kept, so copying the cell's local
    /// position places it on the cell.
    /// </summary>
    public static PuzzleBarrier New(DeskController desk, Cell cell, bool shouldBeOn)
    {
        var puzzleBarrier = Instantiate(SceneSingleton<GameScene>.Instance.LevelController.PuzzleBarrierButtonPrefab,
            desk.transform, false);
        puzzleBarrier.Initialize(cell, shouldBeOn);
        return puzzleBarrier;
    }

    public void Toggle()
    {
        Cell.IsBarrier = !Cell.IsBarrier;
        UpdateIsOn();
    }

    public void UpdateIsOn()
    {
        if (_isOn == Cell.IsBarrier)
        {
            return;
        }

        // Switching on waits until the cell is empty; switching off happens at once.
        if (Cell.IsBarrier && Cell.Tile != null)
        {
            return;
        }

        _isOn = Cell.IsBarrier;

        if (_isOn)
        {
            _on.Invoke();
        }
        else
        {
            _off.Invoke();
        }
    }

    public void NotifyPuzzlePassed()
    {
        _passed.Invoke();
    }

    private void Awake()
    {
        MyTransform = transform;
    }

    private void Initialize(Cell cell, bool shouldBeOn)
    {
        Cell = cell;
        MyTransform.localPosition = cell.transform.localPosition;
        Cell.IsBarrier = shouldBeOn;
        // Starts on only for an empty barrier cell, and one of the two events fires either way so
        // the visual matches from the start.
        _isOn = Cell.IsBarrier && Cell.Tile == null;
        if (_isOn)
        {
            _on.Invoke();
        }
        else
        {
            _off.Invoke();
        }
    }
}
