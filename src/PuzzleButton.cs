/*
 * Exposes its click component so Puzzle can simulate a press, and raises a UnityEvent when Puzzle
 * reports the puzzle passed.
 */
using Fentalia;
using UnityEngine;
using UnityEngine.Events;

public class PuzzleButton : MonoBehaviour
{
    [SerializeField] public ColliderClick MyColliderClick;
    [SerializeField] private UnityEvent _passed;

    public void NotifyPuzzlePassed()
    {
        _passed.Invoke();
    }
}
