/*
 * Picks a random free spot on the board, rescanning every cell into a reused buffer on each
 * request. Depending on the overload, it looks for cells that are empty or cells where a given
 * complex element would fit. It returns Index2.Invalid when nothing qualifies.
 */
using UnityEngine;

namespace Fentalia.DeskMatrixInternal
{
    class EmptyCellsManager
    {
        private readonly DeskData _d;

        /// <summary>
        /// The buffer is sized to the cell count once, since at most every cell can be empty;
        /// entries past _emptyCellsCount are leftovers from older scans.
        /// </summary>
        private readonly DeskCell[] _emptyCells;
        private int _emptyCellsCount;


        public EmptyCellsManager(DeskData data)
        {
            _d = data;
            _emptyCells = new DeskCell[_d.Count];
            _emptyCellsCount = 0;
        }


        public Index2 RandomEmptyCellIndex2()
        {
            UpdateEmptyCellsArray();

            if (_emptyCellsCount == 0)
            {
                return Index2.Invalid;
            }

            var ec = _emptyCells.RandomElement(_emptyCellsCount);
            return new Index2(ec.Row, ec.Col);
        }

        public Index2 RandomEmptyCellIndex2(ComplexElement complex)
        {
            UpdateEmptyCellsArray(complex);

            if (_emptyCellsCount == 0)
            {
                return Index2.Invalid;
            }

            var ec = _emptyCells.RandomElement(_emptyCellsCount);
            return new Index2(ec.Row, ec.Col);
        }


        private void UpdateEmptyCellsArray()
        {
            _emptyCellsCount = 0;
            int idx = _d.Count;
            while (--idx >= 0)
            {
                if (_d.Cells[idx].Element == null)
                {
                    _emptyCells[_emptyCellsCount++] = _d.Cells[idx];
                }
            }
        }

        private void UpdateEmptyCellsArray(ComplexElement complex)
        {
            _emptyCellsCount = 0;
            int idx = _d.Count;
            while (--idx >= 0)
            {
                var cell = _d.Cells[idx];
                if (CanPlaceComplexAtCell(complex, cell))
                {
                    _emptyCells[_emptyCellsCount++] = cell;
                }
            }
        }

        private bool CanPlaceComplexAtCell(ComplexElement complex, DeskCell cell)
        {
            bool result = true;
            // Each part's Row and Col are read as offsets from the candidate cell, as
            // ComplexElement.Awake sets them. Those offsets are non-negative, so only the upper
            // bounds are checked. Example: on a 5x5 board, a part at offset (0,2) rules out base
            // columns 3 and 4.
            int i = complex.Count;
            while (--i >= 0)
            {
                var simple = complex[i];

                int row = cell.Row + simple.Row;
                if (row >= _d.Rows)
                {
                    result = false;
                    break;
                }

                int col = cell.Col + simple.Col;
                if (col >= _d.Cols)
                {
                    result = false;
                    break;
                }

                // A single occupied target cell rejects the base cell.
                if (_d.Desk[row][col].Element != null)
                {
                    result = false;
                    break;
                }
            }
            return result;
        }
    }
}
