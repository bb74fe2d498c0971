/*
 * Component holding a serialized Cell prefab reference, with no methods of its own.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskMatrixAligner : MonoBehaviour
    {
        [SerializeField]
        private Cell _cellPrefab;
    }
}
