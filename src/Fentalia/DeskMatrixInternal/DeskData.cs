/*
 * Shared state for the board. It holds the same cells as a flat row-major array and as a
 * row-indexed jagged matrix, along with their sizes, the parent transform for tiles and the bounds
 * checks.
 */
using System.Diagnostics;
using UnityEngine;

namespace Fentalia.DeskMatrixInternal
{
    class DeskData
    {
        /// <summary>
        /// int.MinValue is negative, so IsValid(int) rejects it.
        /// </summary>
        public const int InvalidIndex = int.MinValue;
        public readonly Index2 InvalidIndex2 = Index2.Invalid;


        public DeskCell[] Cells;
        public int Count;

        public DeskCell[][] Desk;   // matrix of cells
        public int Rows;
        public int Cols;


        public Transform TilesRoot;


        public bool IsValid(int index)
        {
            return 0 <= index && index < Count;
        }

        public bool IsValid(Index2 index)
        {
            return 0 <= index.X && index.X < Rows && 0 <= index.Y && index.Y < Cols;
        }

        public bool IsValid(int row, int col)
        {
            return 0 <= row && row < Rows && 0 <= col && col < Cols;
        }


        /// <summary>
        /// The Conditional attribute removes calls to these methods from builds where
        /// UNITY_ASSERTIONS is not defined.
        /// </summary>
        [Conditional("UNITY_ASSERTIONS")]
        public void Assert(int index)
        {

        }
        [Conditional("UNITY_ASSERTIONS")]
        public void Assert(Index2 index)
        {

        }
        [Conditional("UNITY_ASSERTIONS")]
        public void Assert(int row, int col)
        {

        }
    }
}
