/*
 * Each frame, moves this object to the scaled mouse position and copies that position into
 * VRInputModule. Trigger contacts become pointer enter and exit calls, and the collider last
 * entered is remembered. A left mouse press while a collider is held submits on that collider's
 * GameObject.
 */
using UnityEngine;

namespace UnityEngine.UI.Extensions
{
    [AddComponentMenu("UI/Extensions/VR Cursor")]
    public class VRCursor : MonoBehaviour
    {

        /// <summary>
        /// Multiply raw mouse pixel coordinates into this object's world X and Y.
        /// </summary>
        public float xSens, ySens;
        Collider currentCollider;

        // Update is called once per frame
        void Update()
        {
            // Y is lowered by one after scaling, and Z keeps its current value so the cursor stays
            // in its plane.
            transform.position = new Vector3(Input.mousePosition.x * xSens, Input.mousePosition.y * ySens - 1, transform.position.z);

            VRInputModule.cursorPosition = transform.position;

            // The check fails after any exit, so a click with no current collider does nothing.
            if (Input.GetMouseButtonDown(0) && currentCollider)
            {
                VRInputModule.PointerSubmit(currentCollider.gameObject);
            }

        }

        void OnTriggerEnter(Collider other)
        {
            VRInputModule.PointerEnter(other.gameObject);
            currentCollider = other;
        }

        void OnTriggerExit(Collider other)
        {
            VRInputModule.PointerExit(other.gameObject);
            // Clears the reference even when another overlapping collider is still inside, so no
            // submit happens until a new enter.
            currentCollider = null;
        }
    }
}
