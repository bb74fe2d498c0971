/*
 * Component that only holds a DeskManager reference and has no behaviour.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskInputController : MonoBehaviour
    {
        public DeskManager Manager;
    }
}
