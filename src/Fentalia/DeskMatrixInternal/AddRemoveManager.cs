/*
 * Places elements into the shared DeskData grid and takes them out again. Adding a simple element
 * reparents it under TilesRoot at the cell's local position and records it in the cell. Adding a
 * complex element places each of its parts at the base cell plus the part's offset. Removal either
 * detaches and destroys one part, destroying the complex once it has no parts left, or destroys
 * the whole complex and clears every cell it occupies.
 */
using System;
using UnityEngine;

namespace Fentalia.DeskMatrixInternal
{
    class AddRemoveManager
    {
        private readonly DeskData _d;


        public AddRemoveManager(DeskData data)
        {
            _d = data;
        }


        public void Add(Index2 index, SimpleElement simple)
        {
            AddSimple(_d.Desk[index.X][index.Y], simple);
        }

        public void AddPrefab(Index2 index, SimpleElement simplePrefab)
        {
            AddSimple(_d.Desk[index.X][index.Y], UnityEngine.Object.Instantiate(simplePrefab));
        }


        public void Add(Index2 index, ComplexElement complex)
        {
            AddComplex(_d.Desk[index.X][index.Y], complex);
        }

        public void AddPrefab(Index2 index, ComplexElement complexPrefab)
        {
            AddComplex(_d.Desk[index.X][index.Y], UnityEngine.Object.Instantiate(complexPrefab));
        }



        public void Remove(Index2 index)
        {
            Remove(_d.Desk[index.X][index.Y]);
        }

        public void RemoveWithLinkedComplex(Index2 index)
        {
            RemoveWithLinkedComplex(_d.Desk[index.X][index.Y]);
        }




        #region add impl

        private void AddSimple(DeskCell cell, SimpleElement simple)
        {
            // Row and Col are overwritten with the cell's absolute position, which
            // RemoveWithLinkedComplex later uses to find each part's cell.
            simple.Row = cell.Row;
            simple.Col = cell.Col;

            // Passing false to SetParent keeps local values, so the localPosition set next is
            // relative to TilesRoot.
            simple.transform.SetParent(_d.TilesRoot, false);
            simple.transform.localPosition = cell.Position;

            cell.Element = simple;
        }

        private void AddComplex(DeskCell baseCell, ComplexElement complex)
        {
            complex.transform.SetParent(_d.TilesRoot, false);
            int idx = complex.Count;
            while (--idx >= 0)
            {
                var simple = complex[idx];
                // Offsets are added without bounds checks; RandomEmptyCellIndex2(complex) returns
                // base cells where every part fits. Example: base (2,3) and a part at offset (0,1)
                // go to cell (2,4).
                AddSimple(_d.Desk[baseCell.Row + simple.Row][baseCell.Col + simple.Col], simple);
            }
        }
        #endregion

        #region remove impl

        private void Remove(DeskCell cell)
        {
            // The cell must hold an element; an empty cell throws NullReferenceException here.
            var complex = cell.Element.Complex;
            if (complex != null)
            {
                complex.Detach(cell.Element);
                if (complex.Count == 0)
                {
                    UnityEngine.Object.Destroy(complex.gameObject);
                }
            }

            UnityEngine.Object.Destroy(cell.Element.gameObject);
            cell.Element = null;
        }

        private void RemoveWithLinkedComplex(DeskCell cell)
        {
            var complex = cell.Element.Complex;
            if (complex == null)
            {
                UnityEngine.Object.Destroy(cell.Element.gameObject);
                cell.Element = null;
                return;
            }

            int idx = complex.Count;
            while (--idx >= 0)
            {
                var simple = complex[idx];
                _d.Desk[simple.Row][simple.Col].Element = null;
                UnityEngine.Object.Destroy(simple.gameObject);
            }
            UnityEngine.Object.Destroy(complex.gameObject);
        }
        #endregion
    }
}
