/*
 * Component that only holds a DeskManager reference and has no behaviour.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Fentalia
{
    public class DeskMoveController : MonoBehaviour
    {
        public DeskManager Manager;
    }
}
