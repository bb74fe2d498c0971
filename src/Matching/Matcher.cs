/*
 * Finds lines of three or more matching tiles and records them for the match handling that
 * follows. Scan walks every row, then every column, through a shared run tracker, LineMatchState.
 * It marks each cell of a long enough run in a bit mask, then turns the mask into Indices,
 * highlight flags and HasKeyPart. ScanBorder is a separate pass that sets each bordered tile's
 * border state. Both passes use the cells, rows and columns captured from the DeskController, with
 * index Cols*row+col.
 */
using UnityEngine;
using Fentalia;

namespace Matching
{
    public class Matcher
    {
        /// <summary>
        /// Set by Scan: None when nothing matched, the run's own type when one run matched, and
        /// Combo when two or more runs did, even if they share cells.
        /// </summary>
        public MatchType CommonMatchType;
        /// <summary>
        /// Only the first IndicesCount entries are valid after Scan, in descending cell index.
        /// </summary>
        public int[] Indices;
        public int IndicesCount;

        public bool HasKeyPart;

        private readonly DeskController _deskController;
        private readonly Cell[] _cells;
        private readonly int _rows;
        private readonly int _cols;
        private readonly int _count;
        /// <summary>
        /// One bit per cell index; cell 7 sets bit 128.
        /// </summary>
        private uint _mask;

        public Matcher(DeskController deskController)
        {
            _deskController = deskController;
            _cells = _deskController.Cells;
            _rows = _deskController.Rows;
            _cols = _deskController.Cols;
            _count = _cells.Length;
            Indices = new int[_count];
        }

        public bool HasMatches { get { return !(IndicesCount == 0); } }

        public bool HasFigures { get { return (int)CommonMatchType > (int)MatchType.Three; } }

        /// <summary>
        /// Resets every public result first, so those results are only meaningful after this call.
        /// Cells without a tile are skipped entirely.
        /// </summary>
        public void Scan()
        {
            CommonMatchType = MatchType.None;
            IndicesCount = 0;
            HasKeyPart = false;
            _mask = 0;

            ScanRows();
            ScanColumns();

            int i = _count;
            while (--i >= 0)
            {
                Cell c = _cells[i];
                if (c.Tile == null) continue;

                uint bit = (uint)1 << i;

                if ((_mask & bit) == bit)
                {
                    c.Tile.IsInMatchHighlighting = true;
                    Indices[IndicesCount++] = i;

                    // Only a Special bonus with no ice left counts as a key part.
                    if (c.Tile.Bonus == Bonus.Special && c.Tile.IceCounter == 0)
                        HasKeyPart = true;
                }
                else
                    c.Tile.IsInMatchHighlighting = false;
            }
        }

        /// <summary>
        /// Counts same-type tiles in an unbroken line through each cell, stopping at an empty cell
        /// or a different type; unlike Scan, this ignores borders and energy. The horizontal count
        /// is taken only when the vertical count is below 3. For example, same-type tiles at rows
        /// 1, 2 and 3 of a column give the row-2 cell a count of 3.
        /// </summary>
        public void ScanBorder(bool isMoving)
        {
            int i = _count;
            while (--i >= 0)
            {
                Cell c = _cells[i];

                if (c.Tile == null || c.Tile.Border == null)
                    continue;

                if (c.Tile.IsInMatchHighlighting)
                {
                    c.Tile.Border.MatchType = TileBorder.Match.None;
                    continue;
                }

                int hrow, vrow;
                Cell hc, vc;

                int vcount = 1;

                // check down
                vrow = c.Row - 1;
                for (; vrow >= 0; vrow--)
                {
                    vc = _cells[_cols * vrow + c.Col];

                    if (vc.Tile == null)
                        break;

                    if (vc.Tile.Type != c.Tile.Type)
                        break;

                    vcount++;
                }

                // check up
                vrow = c.Row + 1;
                for (; vrow < _rows; vrow++)
                {
                    vc = _cells[_cols * vrow + c.Col];

                    if (vc.Tile == null)
                        break;

                    if (vc.Tile.Type != c.Tile.Type)
                        break;

                    vcount++;
                }

                if (vcount < 3)
                {
                    vcount = 1;
                    // check left
                    vrow = _cols * c.Row;
                    hrow = c.Col - 1;
                    for (; hrow >= 0; hrow--)
                    {
                        hc = _cells[vrow + hrow];

                        if (hc.Tile == null)
                            break;

                        if (hc.Tile.Type != c.Tile.Type)
                            break;

                        vcount++;
                    }

                    // check right
                    hrow = c.Col + 1;
                    for (; hrow < _cols; hrow++)
                    {
                        hc = _cells[vrow + hrow];

                        if (hc.Tile == null)
                            break;

                        if (hc.Tile.Type != c.Tile.Type)
                            break;

                        vcount++;
                    }
                }

                // While moving, Match drops to Losing when the line is gone, and None rises to
                // Gathering when a line appears; other states stay. When not moving, the state is
                // set directly to Match or None.
                if (isMoving)
                {
                    if (vcount < 3)
                    {
                        if (c.Tile.Border.MatchType == TileBorder.Match.Match)
                            c.Tile.Border.MatchType = TileBorder.Match.Losing;
                    }
                    else
                    if (c.Tile.Border.MatchType == TileBorder.Match.None)
                        c.Tile.Border.MatchType = TileBorder.Match.Gathering;
                }
                else
                    c.Tile.Border.MatchType = vcount >= 3 ? TileBorder.Match.Match : TileBorder.Match.None;
            }
        }

        private void ScanRows()
        {
            // In a row, a cell's Left border ends the run before it and its Right border ends the
            // run after it; the end of the row flushes the last run.
            LineMatchState state = new LineMatchState(_count, TileSide.Left, TileSide.Right);

            for (int row = 0; row < _rows; row++)
            {
                for (int col = 0; col < _cols; col++)
                    ScanNextCellOnTheLine(state, row, col);

                AddLineMatch(state);
            }
        }

        private void ScanColumns()
        {
            // Columns use the Top border before a cell and the Bottom border after it, in
            // increasing row order.
            LineMatchState state = new LineMatchState(_count, TileSide.Top, TileSide.Bottom);

            for (int col = 0; col < _cols; col++)
            {
                for (int row = 0; row < _rows; row++)
                    ScanNextCellOnTheLine(state, row, col);

                AddLineMatch(state);
            }
        }

        /// <summary>
        /// A cell whose type is None flushes the run and starts nothing. Borders are ignored when
        /// the tile has none, or when the cell has Energy and its border type is O.
        /// </summary>
        private void ScanNextCellOnTheLine(LineMatchState state, int row, int col)
        {
            int index = _cols * row + col;
            Cell cell = _cells[index];
            TileType type = cell.TileTypeForMatcher;
            bool openBorder;
            bool closedBorder;

            if (type == TileType.None)
            {
                AddLineMatch(state);
                return;
            }

            if (cell.Tile.Border == null || (cell.Energy && cell.Tile.Border.Type == BorderType.O))
            {
                openBorder = closedBorder = false;
            }
            else
            {
                openBorder = cell.Tile.Border.HasBorder(state.OpenBorder);
                closedBorder = cell.Tile.Border.HasBorder(state.ClosedBorder);
            }

            // A different type, or a border on the open side, ends the run before this cell. A
            // cell with a border on the closed side starts nothing, since no run could grow past
            // it. Otherwise the cell extends the run, and a closed-side border flushes the run
            // straight after it.
            if (type != state.TileType || openBorder)
            {
                AddLineMatch(state);

                if (closedBorder == false)
                    state.Start(type, index);
            }
            else
            {
                state.Add(type, index);

                if (closedBorder)
                    AddLineMatch(state);
            }
        }

        /// <summary>
        /// Runs of 3, 4 or 5 set their cells' bits and raise CommonMatchType; shorter runs are
        /// dropped. For example, a row of 3 and a column of 4 in one scan give Combo.
        /// </summary>
        private void AddLineMatch(LineMatchState state)
        {
            if (state.TileType == TileType.None)
                return;

            MatchType lineMatchType = LineMatchState.CountToMatchType[state.Count];

            if (lineMatchType != MatchType.None)
            {
                for (int i = 0; i < state.Count; i++)
                {
                    int index = state.Indices[i];
                    _mask |= (uint)1 << index;
                }

                if (CommonMatchType == MatchType.None)
                    CommonMatchType = lineMatchType;
                else
                    CommonMatchType = MatchType.Combo;
            }

            state.Reset();
        }

        private class LineMatchState
        {
            public TileType TileType;
            public int[] Indices;
            public int Count;
            public readonly TileSide OpenBorder;
            public readonly TileSide ClosedBorder;

            /// <summary>
            /// Indexed by run length: lengths 0 to 2 give None, and lengths 3, 4 and 5 give Three,
            /// Four and Five.
            /// </summary>
            public readonly static MatchType[] CountToMatchType = new[]
            {
                MatchType.None,
                MatchType.None,
                MatchType.None,
                MatchType.Three,
                MatchType.Four,
                MatchType.Five
            };

            public LineMatchState(int cellsCount, TileSide openBorder, TileSide closedBorder)
            {
                TileType = TileType.None;
                Indices = new int[cellsCount];
                Count = 0;
                OpenBorder = openBorder;
                ClosedBorder = closedBorder;
            }

            public void Reset()
            {
                TileType = TileType.None;
                Count = 0;
            }

            /// <summary>
            /// Count is 0 here, because Start only follows an AddLineMatch, which leaves no run
            /// open.
            /// </summary>
            public void Start(TileType tileType, int index)
            {
                TileType = tileType;
                Indices[0] = index;
                Count++;
            }

            /// <summary>
            /// The caller has already checked that the type matches the run's type.
            /// </summary>
            public void Add(TileType tileType, int index)
            {
                Indices[Count++] = index;
            }
        }
    }
}
