/*
 * Drives horizontal scrolling of a moving object from the mouse wheel, arrow or joystick buttons
 * and left-button drags, and a Klak SmoothFollow is pointed at that object in Awake. Each Update
 * reads wheel, keys and mouse in that order, and every step funnels through TranslateCamera, which
 * resists or blocks motion past the scroll limits. Releasing a drag either starts an iTween
 * inertia glide or goes straight to CheckBounds, and each tween calls CheckBounds on completion to
 * spring back inside the limits. Screenshot mode swaps in a second pair of limits.
 */
using Klak.Motion;
using UnityEngine;

namespace Fentalia
{
    public class CameraScroll : MonoBehaviour
    {
        [SerializeField]
        private float _minScrollX = -1.5f;
        [SerializeField]
        private float _maxScrollX = 45.5f;
        [SerializeField]
        private float _minScreenshotScrollX = -1.5f;
        [SerializeField]
        private float _maxScreenshotScrollX = 45.5f;
        /// <summary>
        /// World z of the plane that drag distances are measured on; see GetTranslateInWorldSpace.
        /// </summary>
        [SerializeField]
        private float _wallZ;
        [SerializeField]
        private float _wheelScrollSpeed = 0.1f;
        [SerializeField]
        private float _buttonsScrollSpeed = 0.2f;
        /// <summary>
        /// Screen pixels the pointer must travel from where the press began before a press becomes
        /// a drag.
        /// </summary>
        [SerializeField]
        private float _touchTreshold = 5.0f;
        [SerializeField]
        private iTween.EaseType _scrollEasing = iTween.EaseType.linear;
        [SerializeField]
        private float _inertiaCoefficient = 0.2f;
        /// <summary>
        /// Capacity for the queue of recent drag speeds that are averaged on release.
        /// </summary>
        [SerializeField]
        private int _speedFramesCount = 5;
        [SerializeField]
        private float _minimalScrollSpeed = 1.0f;
        [SerializeField]
        private float _boundsSpeed = 0.5f;
        /// <summary>
        /// Factor applied to steps that land between a limit and the limit plus _bounds, giving a
        /// rubber-band feel.
        /// </summary>
        [SerializeField]
        private float _boundsScale = 0.1f;
        /// <summary>
        /// Overshoot allowed past either limit; nothing moves further out than this.
        /// </summary>
        [SerializeField]
        private float _bounds = 1.0f;
        [SerializeField]
        private GameObject _movingObject;
        [SerializeField]
        private SmoothFollow _smoothFollow;

        /// <summary>
        /// Shared by every tween here so StopByName on a new press cancels a running glide or
        /// spring-back.
        /// </summary>
        private const string ScrollTweenName = "ScrollTween";

        private Camera _mainCamera;
        private bool _isDisabled;
        private bool _isPaused;
        private bool _isScrolling;
        /// <summary>
        /// True from the first pressed frame until release, while the pointer is still inside the
        /// touch threshold.
        /// </summary>
        private bool _isStartedScrolling;
        private bool _isTween;
        /// <summary>
        /// Pointer x from the previous pressed frame, the reference point for the next drag step.
        /// </summary>
        private float _mouseX;
        private float _startMouseX;
        private LimitedQueue<float> _speedQueue;
        private bool _isScreenshotMode;

        void Awake()
        {
            _mainCamera = Camera.main;
            _speedQueue = new LimitedQueue<float>(_speedFramesCount);
            // Rebinding the follower to the moving object means it trails whatever the scroll code
            // moves.
            _smoothFollow.target = _movingObject.transform;
            UpdateIsDisabled();
        }

        void Update()
        {
            // Paused keeps the component and follower enabled but ignores input; disabled turns
            // both off.
            if (_isDisabled || _isPaused)
                return;

            ProcessWheel();
            ProcessKeyboard();
            ProcessMouse();
        }

        private void ProcessWheel()
        {
            float wheel = Input.GetAxis("Mouse ScrollWheel");
            if (wheel != 0)
            {
                TranslateCamera(wheel * _wheelScrollSpeed);
            }
        }

        private void ProcessKeyboard()
        {
            if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.JoystickButton5))
            {
                TranslateCamera(_buttonsScrollSpeed);
            }
            if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.JoystickButton7))
            {
                TranslateCamera(-_buttonsScrollSpeed);
            }
        }

        private void ProcessMouse()
        {
            bool isLeftMouseClicked = Input.GetMouseButton(0);

            if (isLeftMouseClicked)
            {
                ProcessMouseClicked();
            }
            else
            {
                ProcessMouseReleased();
            }
        }

        /// <summary>
        /// First pressed frame records the start x and halts any glide; later frames wait for the
        /// threshold, and once dragging, each frame's world delta moves the object opposite to the
        /// pointer and its speed is queued.
        /// </summary>
        private void ProcessMouseClicked()
        {
            float mouseX = Input.mousePosition.x;
            if (_isScrolling == false)
            {
                if (_isStartedScrolling == false)
                {
                    _isStartedScrolling = true;
                    _startMouseX = mouseX;
                    iTween.StopByName(_movingObject, ScrollTweenName);
                    _isTween = false;
                }
                else if (Mathf.Abs(mouseX - _startMouseX) >= _touchTreshold)
                {
                    _isScrolling = true;
                }
            }
            else
            {
                float translate = GetTranslateInWorldSpace(mouseX);
                float speed = translate/ Time.deltaTime;
                _speedQueue.Enqueue(speed);

                // Because _mouseX is refreshed every pressed frame, the first drag frame measures
                // only the last frame's movement, not the whole threshold distance.
                if (MathTools.FuzzyIsZero(translate) == false)
                {
                    TranslateCamera(-translate);
                }
            }
            _mouseX = mouseX;
        }

        /// <summary>
        /// Projects the new and previous screen x onto the same depth and returns their world x
        /// difference, so a drag moves the object by the distance the pointer covers on the wall
        /// plane.
        /// </summary>
        private float GetTranslateInWorldSpace(float newMouseX)
        {
            float deltaZ = _wallZ - _movingObject.transform.position.z;
            Vector3 fromMouse = new Vector3(newMouseX, 0, deltaZ);
            fromMouse = _mainCamera.ScreenToWorldPoint(fromMouse);

            Vector3 toMouse = new Vector3(_mouseX, 0, deltaZ);
            toMouse = _mainCamera.ScreenToWorldPoint(toMouse);

            return (fromMouse - toMouse).x;
        }

        private float GetMinScrollX()
        {
            return _isScreenshotMode ? _minScreenshotScrollX : _minScrollX;
        }

        private float GetMaxScrollX()
        {
            return _isScreenshotMode ? _maxScreenshotScrollX : _maxScrollX;
        }

        /// <summary>
        /// Only a real drag yields inertia; a plain click just clears the started flag.
        /// </summary>
        private void ProcessMouseReleased()
        {
            if (_isScrolling)
            {
                _isScrolling = false;
                
                float meanSpeed = 0;
                float lastSpeed = 0;
                foreach (float speed in _speedQueue)
                {
                    meanSpeed += speed;
                    lastSpeed = speed;
                }
                meanSpeed /= _speedQueue.Count;

                var minScrollX = GetMinScrollX();
                var maxScrollX = GetMaxScrollX();

                // Inertia needs both the average and the final queued speed fast enough, and the
                // object strictly inside the limits; otherwise it springs back at once.
                if (Mathf.Abs(meanSpeed) >= _minimalScrollSpeed && Mathf.Abs(lastSpeed) >= _minimalScrollSpeed && 
                    _movingObject.transform.position.x > minScrollX && _movingObject.transform.position.x < maxScrollX)
                {
                    // Glide length saturates toward 10 units: mean speed 20 gives 10*(1-e^-1) ≈
                    // 6.32, negated to -6.32 because a rightward drag moves the object left, at
                    // tween speed 20*0.2 = 4.
                    float translate = 10 * (1 - Mathf.Exp(-0.05f * Mathf.Abs(meanSpeed)));
                    if (meanSpeed > 0)
                    {
                        translate *= -1;
                    }

                    float speed = Mathf.Abs(meanSpeed * _inertiaCoefficient);

                    // The glide target is clamped to the overshoot band so CheckBounds only has a
                    // short way back.
                    if (_movingObject.transform.position.x + translate < minScrollX - _bounds)
                    {
                        translate = minScrollX - _bounds - _movingObject.transform.position.x;
                    }
                    if (_movingObject.transform.position.x + translate > maxScrollX + _bounds)
                    {
                        translate = maxScrollX + _bounds - _movingObject.transform.position.x;
                    }

                    _isTween = true;
                    var args = iTween.Hash(
                        "name", ScrollTweenName,
                        "x", translate,
                        "speed", speed,
                        "easetype", _scrollEasing,
                        "oncompletetarget", gameObject,
                        "oncomplete", "CheckBounds"
                        );
                    iTween.MoveBy(_movingObject, args);
                }
                else
                {
                    CheckBounds();
                }
                
                _speedQueue.Clear();
            }

            if (_isStartedScrolling)
            {
                _isStartedScrolling = false;
            }
        }

        /// <summary>
        /// Beyond limit plus _bounds a step is dropped; between limit and band it is scaled. With
        /// min -1.5, bounds 1 and scale 0.1, from -2.0 a step of -0.2 becomes -0.02, and from -2.45
        /// it becomes 0. Steps back toward the range are never reduced.
        /// </summary>
        private void TranslateCamera(float x)
        {
            var minScrollX = GetMinScrollX();
            var maxScrollX = GetMaxScrollX();
            if (_movingObject.transform.position.x + x < minScrollX - _bounds && x < 0)
            {
                x = 0;
            }
            else if (_movingObject.transform.position.x + x > maxScrollX + _bounds && x > 0)
            {
                x = 0;
            }
            else if (_movingObject.transform.position.x + x < minScrollX && x < 0)
            {
                x *= _boundsScale;
            }
            else if (_movingObject.transform.position.x + x > maxScrollX && x > 0)
            {
                x *= _boundsScale;
            }
            _movingObject.transform.Translate(x, 0, 0);
        }

        /// <summary>
        /// Called directly and by name as each tween's oncomplete message to this game object, so
        /// the method name must match that string; it tweens back to the nearest limit at
        /// _boundsSpeed and ends once inside.
        /// </summary>
        private void CheckBounds()
        {
            var objPosition = _movingObject.transform.position;
            var minScrollX = GetMinScrollX();
            var maxScrollX = GetMaxScrollX();

            if (objPosition.x < minScrollX)
            {
                _isTween = true;
                var args = iTween.Hash(
                    "name", ScrollTweenName,
                    "x", minScrollX,
                    "speed", _boundsSpeed,
                    "easetype", _scrollEasing,
                    "oncompletetarget", gameObject,
                    "oncomplete", "CheckBounds"
                );
                iTween.MoveTo(_movingObject, args);
            }
            else if (objPosition.x > maxScrollX)
            {
                _isTween = true;
                var args = iTween.Hash(
                    "name", ScrollTweenName,
                    "x", maxScrollX,
                    "speed", _boundsSpeed,
                    "easetype", _scrollEasing,
                    "oncompletetarget", gameObject,
                    "oncomplete", "CheckBounds"
                );
                iTween.MoveTo(_movingObject, args);
            }
            else
            {
                _isTween = false;
            }
        }

        public bool IsDisabled
        {
            get { return _isDisabled; }
            set
            {
                if (_isDisabled == value)
                    return;

                _isDisabled = value;
                UpdateIsDisabled();
            }
        }

        /// <summary>
        /// On enabling, the object's x is snapped to the follower's x so scrolling resumes from
        /// where the follower is.
        /// </summary>
        private void UpdateIsDisabled()
        {
            enabled = !_isDisabled;
            if (enabled)
            {
                _movingObject.transform.position = new Vector3(_smoothFollow.transform.position.x, _movingObject.transform.position.y, _movingObject.transform.position.z);
            }
            _smoothFollow.enabled = enabled;
        }

        public void Pause()
        {
            _isPaused = true;
        }

        public void Resume()
        {
            _isPaused = false;
        }

        public void SetMovingObjectYZ(Vector3 vector3)
        {
            _movingObject.transform.position = new Vector3(_movingObject.transform.position.x, vector3.y, vector3.z);
        }

        public void SetIsScreenshotMode(bool isScreenshotMode)
        {
            _isScreenshotMode = isScreenshotMode;
        }

        /// <summary>
        /// Always checks the screenshot limits, whatever the current mode, with both ends
        /// exclusive.
        /// </summary>
        public bool IsInsideScreenshotScrollArea(float x)
        {
            return x > _minScreenshotScrollX && x < _maxScreenshotScrollX;
        }
    }
}
