/*
 * While enabled, checks every frame whether the current level's door lies left or right of the
 * camera viewport and fires show or hide events only when that changes. It also keeps the selected
 * level's door highlighted and points an added ButtonClick at the button that suits that level's
 * state. Setting IsDisabled resets both sides to hidden, deselects the door and turns off both
 * this component and the ButtonClick; CameraController sets it around camera moves.
 */
using UnityEngine;

public class DoorScroller : MonoBehaviour
{
    [SerializeField] private UnityEngine.Events.UnityEvent _rightButtonShowing;
    [SerializeField] private UnityEngine.Events.UnityEvent _rightButtonHiding;
    [SerializeField] private UnityEngine.Events.UnityEvent _leftButtonShowing;
    [SerializeField] private UnityEngine.Events.UnityEvent _leftButtonHiding;

    private bool _isDoorRight;
    private bool _isDoorLeft;
    
    private Level _selectedLevel;

    private Fentalia.ButtonClick _buttonClick;

    private void Awake()
    {
        AddButtonClickIfNeeded();
    }

    private void Update()
    {
        if (IsDisabled) return;
        var currentDoor = Fentalia.SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetDoorTransform();
        UpdateButtonsVisibility(currentDoor);
        UpdateSelectedLevel();
    }
 
    private void UpdateButtonsVisibility(Transform currentDoor)
    {
        // Viewport x runs from 0 to 1 across the screen, so a door at x 1.2 with a full-screen
        // camera rect (xMax 1) counts as right.
        var doorViewport = Camera.main.WorldToViewportPoint(currentDoor.position);
        var cameraViewport = Camera.main.rect;
        IsDoorRight = doorViewport.x > cameraViewport.xMax;
        IsDoorLeft = doorViewport.x < cameraViewport.xMin;
    }
    
    
    private void UpdateSelectedLevel()
    {
        SelectedLevel = Fentalia.SceneSingleton<GameScene>.Instance.LevelController.GetSelectedLevel();
    }

    /// <summary>
    /// Setter fires its show or hide event only when the value changes.
    /// </summary>
    private bool IsDoorRight
    {
        get
        {
            return _isDoorRight;
        }
        set
        {
            if (_isDoorRight == value) return;
            _isDoorRight = value;
            if (_isDoorRight)
            {
                _rightButtonShowing.Invoke();
            }
            else
            {
                _rightButtonHiding.Invoke();
            }
        }
    }

    private bool IsDoorLeft
    {
        get
        {
            return _isDoorLeft;
        }
        set
        {
            if (_isDoorLeft == value) return;
            _isDoorLeft = value;
            if (_isDoorLeft)
            {
                _leftButtonShowing.Invoke();
            }
            else
            {
                _leftButtonHiding.Invoke();
            }
        }
    }

    /// <summary>
    /// Deselects the previous door before selecting the new one, then picks the button:
    /// LockedButton if locked, DoorButton if opening with the puzzle passed, PuzzleButton if the
    /// puzzle is in progress, otherwise none.
    /// </summary>
    private Level SelectedLevel
    {
        get
        {
            return _selectedLevel;
        }
        set
        {
            if (_selectedLevel == value) return;
            if (_selectedLevel != null)
            {
                _selectedLevel.DeselectDoor();
            }

            _selectedLevel = value;

            if (_selectedLevel != null)
            {
                _selectedLevel.SelectDoor();
                UnityEngine.UI.Button button = null;
                if (_selectedLevel.IsLocked)
                {
                    button = _selectedLevel.LockedButton;
                }
                else if (_selectedLevel.IsOpening && _selectedLevel.Puzzle.IsPassed)
                {
                    button = _selectedLevel.DoorButton;
                }
                else if (_selectedLevel.Puzzle.IsPassing)
                {
                    button = _selectedLevel.PuzzleButton;
                }

                _buttonClick.Button = button;
            }
            else
            {
                _buttonClick.Button = null;
            }
        }
    }

    private void AddButtonClickIfNeeded()
    {
        if (_buttonClick == null)
            _buttonClick = gameObject.AddComponent<Fentalia.ButtonClick>();
    }

    /// <summary>
    /// A room-to-room move, which CameraController scrolls back to the current level's door.
    /// </summary>
    public void OnButtonPressed()
    {
        Fentalia.SceneSingleton<GameScene>.Instance.CameraController.MoveTo(CameraPoint.Room);
    }

    private bool _isDisabled;
    /// <summary>
    /// The setter can run before this component's Awake, for example from CameraController.Awake,
    /// so it creates the ButtonClick itself if missing.
    /// </summary>
    public bool IsDisabled
    {
        get { return _isDisabled; }
        set
        {
            if (_isDisabled == value) return;
            _isDisabled = value;
            if (_isDisabled)
            {
                // Reset while still enabled so the hide events fire and the door is deselected
                // before the component stops updating.
                IsDoorRight = false;
                IsDoorLeft = false;
                SelectedLevel = null;
            }
            AddButtonClickIfNeeded();
            _buttonClick.enabled = !_isDisabled;
            enabled = !_isDisabled;
        }
    }

}
