/*
 * Each frame, after Update, sets this object's local rotation to the target's world rotation.
 */
using UnityEngine;
 
namespace ProFlares
{
    public class CopyRotationValue : MonoBehaviour
    {
        public Transform target;
        Transform thisTrans;
 
        void Start()
        {
            thisTrans = transform;
            // Turning itself off when no target is set keeps LateUpdate from reading a null
            // target.
            if (target == null) enabled = false;
        }
 
        void LateUpdate()
        {
            thisTrans.localRotation = target.rotation;
        }
    }
}
