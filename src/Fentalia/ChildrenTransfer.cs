using UnityEngine;

namespace Fentalia
{
    public class ChildrenTransfer : MonoBehaviour
    {
        public void Transfer(Transform newRoot)
        {
            var part = transform;
            // Moving children onto their own parent would never empty the list.
            if (part == newRoot)
            {
                return;
            }

            // Always takes child 0, because reparenting removes it and shrinks the count. World
            // pose is kept.
            while (part.childCount > 0)
            {
                var sub = part.GetChild(0);
                sub.SetParent(newRoot, true);
            }
        }
    }
}
