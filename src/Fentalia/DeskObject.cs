/*
 * Desk object whose Awake reads its grid size from Layout: Rows is the number of rows and Cols the
 * length of the first row.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskObject : MonoBehaviour
    {
        public GameObject[] Pieces;
        public HorizontalArrayBool[] Layout;

        [ReadOnlyInInspector]
        public int Rows;
        [ReadOnlyInInspector]
        public int Cols;

        private DeskMatrix _desk;

        private GameObject[][] _layout;

        private void Awake()
        {
            // Needs at least one Layout row; later rows aren't checked against the first.
            Rows = Layout.Length;
            Cols = Layout[0].Elements.Length;
        }

        public enum Kind
        {
            Tile,
            Stone
        }
    }
}
