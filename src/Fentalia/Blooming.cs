/*
 * Scales a set of flowers from nothing up to their authored size, driven by one progress value,
 * State. Awake records each flower's scale as its bloomed scale, then applies state 0, which hides
 * every flower. Each flower grows across its own [Start, End] window of State, shaped by _curve.
 * At or below a small threshold, every flower's GameObject is deactivated instead.
 */
using UnityEngine;

namespace Fentalia
{
    public class Blooming : MonoBehaviour
    {
        public enum Mode
        {
            RandomOld = 0,
            Random = 1,
            Sequential = 2
        }
        
        private const float DeactivateThreshold = 0.001f;
        private static readonly Vector3 ZeroVector = new Vector3(0, 0, 0);
		
        [SerializeField] private float _autoPlaySpeed = 0.5f;
		[SerializeField] private bool _autoPlay;
        [SerializeField] private BloomingFlower[] _flowers;
		[SerializeField] private AnimationCurve _curve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 1));
        [SerializeField] private Mode _mode;
        [SerializeField] private RangeFloat _delay = new RangeFloat(0.0f, 0.2f);
		[SerializeField] private RangeFloat _blooming = new RangeFloat(0.8f, 1.0f);
        [SerializeField] private bool _randomize;
        [SerializeField] private float _blooming2 = 0.8f;
		[SerializeField] private float _blooming3 = 0.8f;
        [SerializeField] private float _delay2;
        [SerializeField] private float _delay3;
        private float _state;
        private bool _isActive = true;
		
        /// <summary>
        /// Setting the same value again does nothing; any change goes through SetState.
        /// </summary>
        public float State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    SetState(value);
                }
            }
        }
		
        private void Awake()
        {
            // Recorded before any state is applied, so the authored scale stays the target of
            // every later lerp, even after flowers have been shrunk to zero.
            SetBloomedScale();
            SetState(0);
        }
        
        private void SetBloomedScale()
        {
            for (var i = _flowers.Length - 1; i >= 0; i--)
            {
                var flower = _flowers[i];
                flower.BloomedScale = flower.Transform.localScale;
            }
        }

        private void SetState(float state)
        {
            _state = state;
			
            // _isActive remembers the last activation applied, so GameObjects are toggled only
            // when State crosses the threshold. While hidden, the scales are left untouched.
            if (_state <= DeactivateThreshold)
            {
                if (_isActive)
                {
                    for (var i = _flowers.Length - 1; i >= 0; i--)
                    {
                        var flower = _flowers[i];
                        flower.Transform.gameObject.SetActive(false);
                    }
                    _isActive = false;
                }
            }
            else
            {
                if (!_isActive)
                {
                    for (var i = _flowers.Length - 1; i >= 0; i--)
                    {
                        var flower = _flowers[i];
                        flower.Transform.gameObject.SetActive(true);
                    }
                    _isActive = true;
                }
				
                // Below its window a flower has zero scale, above its window it has full scale.
                // Only inside the window is it interpolated, so Start equal to End never reaches
                // the division.
                for (var i = _flowers.Length - 1; i >= 0; i--)
                {
                    var flower = _flowers[i];
                    if (_state <= flower.Start)
                    {
                        flower.Transform.localScale = ZeroVector;
                    }
                    else if (_state >= flower.End)
                    {
                        flower.Transform.localScale = flower.BloomedScale;
                    }
                    else
                    {
                        // For example, Start 0.2, End 0.6 and state 0.4 give a curve input of 0.5,
                        // and the default linear curve then yields half the bloomed scale.
                        // LerpUnclamped lets a curve that goes above 1 overshoot the bloomed
                        // scale.
                        var t = _curve.Evaluate((_state - flower.Start) / (flower.End - flower.Start));
                        flower.Transform.localScale = Vector3.LerpUnclamped(ZeroVector, flower.BloomedScale, t);
                    }
                }
            }
        }
    }

    [System.Serializable]
    public class BloomingFlower
    {
        public Transform Transform;
        public float Start;
        public float End;
        /// <summary>
        /// Filled from the transform's scale in Awake at runtime and not saved with the scene.
        /// </summary>
        [System.NonSerialized] public Vector3 BloomedScale;
    }
}
