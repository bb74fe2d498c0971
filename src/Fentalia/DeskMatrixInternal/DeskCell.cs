/*
 * One board slot: a fixed index, row, column and local position, plus the element currently in it,
 * or null when empty.
 */
using UnityEngine;

namespace Fentalia.DeskMatrixInternal
{
    class DeskCell
    {
        public readonly int Index;
        public readonly int Row;
        public readonly int Col;
        public readonly Vector3 Position;


        public SimpleElement Element;   // can contain simple element belongs to complex element


        public DeskCell(int index, int row, int col, Vector3 position)
        {
            Index = index;
            Row = row;
            Col = col;
            Position = position;
        }

        public override string ToString()
        {
            // Doubled braces are literal, so index 6 at row 1, column 2 prints [6]{1;2}.
            return string.Format("[{0}]{{{1};{2}}}", Index, Row, Col);
        }
    }
}
