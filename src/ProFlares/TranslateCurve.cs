/*
 * Offsets the object from its starting local position along axis, by a curve value sampled at
 * scaled game time.
 */
using UnityEngine;
 
namespace ProFlares
{
    public class TranslateCurve : MonoBehaviour
    {
        public float speed = 0.3f;
        Transform thisTransform;
        public Vector3 axis = Vector3.one;
        Vector3 pos;
        public WrapMode wrapMode;
        public AnimationCurve Curve = new AnimationCurve(new Keyframe(0, 0.1f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0.1f));
        void Start()
        {
            thisTransform = transform;
            pos = thisTransform.localPosition;
            // Only the post-wrap mode is set; it governs the curve past its last key at time 1. At
            // speed 0.3 that point is reached after about 3.3 seconds.
            Curve.postWrapMode = wrapMode;
        }
        void Update()
        {
            thisTransform.localPosition = pos + axis * Curve.Evaluate(Time.time * speed);
        }
    }
}
