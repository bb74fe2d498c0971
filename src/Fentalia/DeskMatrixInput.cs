/*
 * Component whose Start method runs no statements, so it adds no behavior to its object.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskMatrixInput : MonoBehaviour
    {
        private void Start()
        {

        }
    }
}
