/*
 * Front end of the game board. Awake builds a DeskData grid whose cells take their local positions
 * from the children of _cellsRoot. It then hands that data to an AddRemoveManager, which places
 * and removes elements, and to an EmptyCellsManager, which picks free cells. Every public query
 * and mutation forwards to that shared DeskData or to one of the two managers, so none of them
 * work before Awake.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentalia
{
    public class DeskMatrix : MonoBehaviour
    {
        [SerializeField]
        private int _rows;
        [SerializeField]
        private int _cols;
        [SerializeField]
        private Transform _cellsRoot;
        [SerializeField]
        private Transform _tilesRoot;


        private DeskMatrixInternal.DeskData _d;
        private DeskMatrixInternal.AddRemoveManager _addRemoveManager;
        private DeskMatrixInternal.EmptyCellsManager _emptyCellsManager;


        public int Rows { get { return _d.Rows; } }
        public int Cols { get { return _d.Cols; } }

        public int Count { get { return _d.Count; } }

        /// <summary>
        /// The indexers do no bounds checks; an index outside the board throws
        /// IndexOutOfRangeException.
        /// </summary>
        public SimpleElement this[int idx] { get { return _d.Cells[idx].Element; } }
        /// <summary>
        /// Index2 is read as X = row and Y = column here and in every other Index2 overload.
        /// </summary>
        public SimpleElement this[Index2 idx] { get { return _d.Desk[idx.X][idx.Y].Element; } }
        public SimpleElement this[int row, int col] { get { return _d.Desk[row][col].Element; } }

        public Vector3 CellPosition(int idx) { return _d.Cells[idx].Position; }
        public Vector3 CellPosition(Index2 idx) { return _d.Desk[idx.X][idx.Y].Position; }
        public Vector3 CellPosition(int row, int col) { return _d.Desk[row][col].Position; }

        public bool IsValid(int index) { return _d.IsValid(index); }
        public bool IsValid(Index2 index) { return _d.IsValid(index); }
        public bool IsValid(int row, int col) { return _d.IsValid(row, col); }

        /// <summary>
        /// Neighbor lookups return null at a board edge as well as for an empty neighbor cell; Up
        /// means row X-1 and Down means row X+1.
        /// </summary>
        public SimpleElement LeftElement(Index2 index) { return (index.Y == 0) ? null : _d.Desk[index.X][index.Y - 1].Element; }
        public SimpleElement RightElement(Index2 index) { return (index.Y == _d.Cols - 1) ? null : _d.Desk[index.X][index.Y + 1].Element; }
        public SimpleElement UpElement(Index2 index) { return (index.X == 0) ? null : _d.Desk[index.X - 1][index.Y].Element; }
        public SimpleElement DownElement(Index2 index) { return (index.X == _d.Rows - 1) ? null : _d.Desk[index.X + 1][index.Y].Element; }


        public void Add(Index2 index, SimpleElement simple) { _addRemoveManager.Add(index, simple); }
        public void AddPrefab(Index2 index, SimpleElement simplePrefab) { _addRemoveManager.AddPrefab(index, simplePrefab); }

        public void Add(Index2 index, ComplexElement complex) { _addRemoveManager.Add(index, complex); }
        public void AddPrefab(Index2 index, ComplexElement complexPrefab) { _addRemoveManager.AddPrefab(index, complexPrefab); }

        public void Remove(Index2 index) { _addRemoveManager.Remove(index); }
        public void RemoveWithLinkedComplex(Index2 index) { _addRemoveManager.RemoveWithLinkedComplex(index); }



        public Index2 RandomEmptyCellIndex2() { return _emptyCellsManager.RandomEmptyCellIndex2(); }
        public Index2 RandomEmptyCellIndex2(ComplexElement complex) { return _emptyCellsManager.RandomEmptyCellIndex2(complex); }


        private void Awake()
        {
            CreateDesk();
        }

        private void CreateDesk()
        {
            // data

            _d = new DeskMatrixInternal.DeskData
            {
                Rows = _rows,
                Cols = _cols,
                Count = _rows * _cols,

                TilesRoot = _tilesRoot
            };


            _d.Cells = new DeskMatrixInternal.DeskCell[_d.Count];
            _d.Desk = new DeskMatrixInternal.DeskCell[_d.Rows][];


            int idx = 0;

            for (int r = 0; r < _d.Rows; ++r)
            {
                _d.Desk[r] = new DeskMatrixInternal.DeskCell[_d.Cols];

                for (int c = 0; c < _d.Cols; ++c, ++idx)
                {
                    // Cells are numbered row-major, and the same DeskCell object goes into both
                    // Cells and Desk, so the flat and grid views stay in step. With 4 columns,
                    // cell (1,2) gets index 6 and takes the position of child 6 of _cellsRoot, so
                    // _cellsRoot needs at least Rows times Cols children.
                    _d.Desk[r][c] = _d.Cells[idx] = new DeskMatrixInternal.DeskCell(idx, r, c, _cellsRoot.GetChild(idx).localPosition);
                }
            }


            // managers

            _addRemoveManager = new DeskMatrixInternal.AddRemoveManager(_d);
            // Both managers hold the same DeskData, so changes made by one are seen by the other.
            _emptyCellsManager = new DeskMatrixInternal.EmptyCellsManager(_d);
        }
    }
}
