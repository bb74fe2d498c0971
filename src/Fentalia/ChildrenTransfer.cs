/*
 * Moves every child of this object under another transform, keeping their world placement.
 */
using UnityEngine;

namespace Fentalia
{
    public class ChildrenTransfer : MonoBehaviour
    {
        public void Transfer(Transform newRoot)
        {
            var oldRoot = transform;
            if (oldRoot == newRoot)
            {
                return;
            }

            while (oldRoot.childCount > 0)
            {
                // Index 0 each time, because reparenting removes that child and shrinks childCount
                // toward zero.
                oldRoot.GetChild(0).SetParent(newRoot, true);
            }
        }
    }
}
