/*
 * Holds inspector-set lists of simple and complex prefabs and a flag choosing between
 * whole-complex removal and single-part detach; it defines no methods.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskMatrixPlayground : InspectorPropertiesBehaviour
    {
        [SerializeField]
        private SimpleElement[] _simplePrefabs;
        [SerializeField]
        private ComplexElement[] _complexPrefabs;

        [SerializeField, Tooltip("If checked, removing element from cell will cause removing all complex element; otherwise simple element will be detached")]
        private bool _removeComplexComplete;
    }
}
