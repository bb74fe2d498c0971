/*
 * Places the target marker for the puzzle element that has the same identifier. New instantiates
 * the prefab chosen by identifier under the desk, copies the cell's local position and stores the
 * identifier.
 */
using System;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class PuzzleTarget : MonoBehaviour
{
    #region Cache variables

    [NonSerialized] public Transform MyTransform;
    [NonSerialized] public int Identifier;

    #endregion

    #region Standart US

    private void Awake()
    {
        MyTransform = transform;
    }

    #endregion

    #region Intialization

    public static PuzzleTarget New(DeskController desk, Cell cell, int identifier)
    {
        var puzzleTarget = Instantiate(
            GameScene.Instance.LevelController.PuzzleTargetPrefabs[identifier],
            desk.transform, false);
        // MyTransform is already set here because Awake runs during Instantiate when the prefab is
        // active.
        puzzleTarget.MyTransform.localPosition = cell.transform.localPosition;
        puzzleTarget.Identifier = identifier;

        return puzzleTarget;
    }

    #endregion
}
