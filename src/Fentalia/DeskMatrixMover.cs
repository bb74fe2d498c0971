/*
 * Time-driven animation of an add move along an AnimationCurve. Add records the start time and
 * enables the component, and Update then samples the curve each frame. Once the last keyframe's
 * time is reached, Update applies the final key once and disables the component.
 */
using UnityEngine;

namespace Fentalia
{
    public class DeskMatrixMover : MonoBehaviour
    {
        [SerializeField]
        private DeskMatrix _deskMatrix;

        [SerializeField]
        private MoveCurve _addCurve;


        [System.Serializable]
        private class MoveCurve
        {
            public AnimationCurve Curve;
            public float TimeScale = 1f;

            [System.NonSerialized]public float LastKeyframeTime;
            [System.NonSerialized]public float LastKeyframeValue;
            
            public void Sync()
            {
                // This reads the last key, so the curve must have at least one keyframe.
                var lastKeyframe = Curve[Curve.length - 1];
                LastKeyframeTime = lastKeyframe.time;
                LastKeyframeValue = lastKeyframe.value;
            }
        }

        public enum Direction
        {
            None = 0,
            Left,
            Right,
            Up,
            Down
        }


        private float _startTime;



        public void Add(SimpleElement[] elements, Direction direction)
        {
            _startTime = Time.time;
            enabled = true;
        }


        private void Awake()
        {
            _addCurve.Sync();

            _startTime = Time.time;
            // Starting disabled keeps Update from running until Add is called.
            enabled = false;
        }

        private void Update()
        {
            float time = Time.time - _startTime;

            if (time < _addCurve.LastKeyframeTime)
            {
                float value = _addCurve.Curve.Evaluate(time);
                Evaluate(time, value);
            }
            else
            {
                // Past the end, the exact last keyframe is used. For example, with a last key at
                // 0.5 s, an Update at 0.6 s passes time 0.5 and that key's value.
                Evaluate(_addCurve.LastKeyframeTime, _addCurve.LastKeyframeValue);
                enabled = false;
            }
        }

        private void Evaluate(float time, float value)
        {

        }
    }
}
