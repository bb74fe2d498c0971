/*
 * Moves the main camera rig between named camera points (room, world views, puzzles, cube) and
 * runs each transition's side effects. MoveTo saves the old point in _fromPoint, sets CurrentPoint
 * and runs RunBeforeMoveActions. It then either places the rig at once or builds a path, timing
 * and easing from the from/to pair for a NonCurvedPathMover that finishes through AfterMove.
 * RunAfterMoveActions fires the matching events, restores scrolling and input, raises CameraMoved
 * and ends the move. Until then _isMoving makes further MoveTo calls return at once, with the
 * button blocker on and ButtonClickController off.
 */
using System;
using System.Collections;
using System.Linq;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class CameraController : MonoBehaviour
{
    /// <summary>
    /// Parent whose children, inactive ones included, supply the AspectRatioCameraPoint components
    /// collected in Awake.
    /// </summary>
    public GameObject CameraPoints;
    public Fentalia.CameraScroll CameraScroll;
    public DoorScroller DoorScroller;
    public RoomScrollStateTransition RoomScrollStateTransition;

    /// <summary>
    /// Optional; activated for the length of each move and checked with Unity's bool conversion, so
    /// it may be left unassigned.
    /// </summary>
    [SerializeField] private GameObject _blockAllButtons;
    
    private Cube _cube;
    private Subtitles _subtitles;

    [Space(10)]
    [SerializeField]
    private float _showShopIfNeededDelay = 2f;

    [Space(10)] 
    public float CameraMovementSpeed = 4f;
    /// <summary>
    /// Fixed duration in seconds for room-to-world and world-to-room moves.
    /// </summary>
    public float CameraFromRoomToWorldTime = 2f;
    /// <summary>
    /// Fixed duration for world-to-puzzle moves; RunBeforeMoveActions also derives the key-placing
    /// delay from it.
    /// </summary>
    public float CameraFromWorldToPuzzleTime = 4f;
    public float CameraRotationSpeed = 20f;
    public float CameraDoorScrollSpeed = 8f;

    [SerializeField] private Transform _moveToAboutTransform;

    public UnityEvent
        MovedToPuzzle,
        CubeTold,
        MovedToWorld,
        StartedMovingFromWorld,
        MovedToRoom,
        StartedMovingToWorld,
        StartedMovingToPuzzle,
        CubeStartedTalking,
        StartedMovingFromPuzzle;

    /// <summary>
    /// Raised by RunAfterMoveActions with the point just reached.
    /// </summary>
    public event Fentalia.EventHandlerArgs<CameraPoint> CameraMoved;

    /// <summary>
    /// Looked up with First by CameraPoint, so every point passed to MoveTo needs a matching
    /// component or the lookup throws.
    /// </summary>
    private AspectRatioCameraPoint[] _aspectRatioCameraPoints;
    /// <summary>
    /// The camera's grandparent transform is what gets moved and rotated, so the camera must sit
    /// two levels below it.
    /// </summary>
    private Transform _mainCamera;
    public static readonly CameraPoint[] PuzzlePoints = {
        CameraPoint.Puzzle1,
        CameraPoint.Puzzle2,
        CameraPoint.Puzzle3,
        CameraPoint.Puzzle4,
        CameraPoint.Puzzle5,
        CameraPoint.Puzzle6,
        CameraPoint.Puzzle7,
        CameraPoint.Puzzle8,
        CameraPoint.Puzzle9,
        CameraPoint.Puzzle10,
        CameraPoint.Puzzle11
    };

    private CameraPoint _currentPoint;
    /// <summary>
    /// The point the current or last move started from; most branches below choose behavior from
    /// this and CurrentPoint together.
    /// </summary>
    private CameraPoint _fromPoint;

    /// <summary>
    /// True from MoveTo until RunAfterMoveActions finishes; while set, MoveTo ignores new requests.
    /// </summary>
    private bool _isMoving;

    private LevelController _levelController;
    private UIManager _uiManager;
    private GameplaySettings _gameplaySettings;
    private Fentalia.SoundManager _soundManager;

    private void Awake()
    {
        _mainCamera = Camera.main.transform.parent.parent;
        _aspectRatioCameraPoints = CameraPoints.GetComponentsInChildren<AspectRatioCameraPoint>(true);
        // Scrolling stays off until a move into the room turns it back on in RunAfterMoveActions.
        SetScrollEnabled(false);
    }

    private void Start()
    {
        _levelController = Fentalia.SceneSingleton<GameScene>.Instance.LevelController;
        _uiManager = Fentalia.SceneSingleton<GameScene>.Instance.UIManager;
        _cube = _uiManager.Cube;
        _subtitles = _uiManager.Subtitles;
        _gameplaySettings = Fentalia.SceneSingleton<GameScene>.Instance.GameplaySettings;
        _soundManager = Fentalia.SceneSingleton<GameScene>.Instance.SoundManager;
        // Runs after the scene services above are fetched, because MoveInitial reads the level
        // controller.
        MoveInitial();
    }

    public CameraPoint CurrentPoint
    {
        get { return _currentPoint; }
        // When leaving a puzzle for the Cube, the Cube point is not marked current here;
        // RunAfterMoveActions marks it once the move ends.
        private set
        {
            // Reassigning the same point leaves the IsCurrent flags untouched.
            if (_currentPoint == value) return;
            _currentPoint = value;
            var current = _aspectRatioCameraPoints.FirstOrDefault(p => p.IsCurrent == true);
            if (current != null) current.IsCurrent = false;
            if (!(IsPuzzleCameraPoint(_fromPoint) && _currentPoint == CameraPoint.Cube))
            {
                var point = _aspectRatioCameraPoints.FirstOrDefault(p => p.CameraPoint == _currentPoint);
                if (point != null) point.IsCurrent = true;
            }
        }
    }

    /// <summary>
    /// Global ButtonClickController state saved when a move starts and restored when it ends, so a
    /// move never leaves it changed.
    /// </summary>
    private bool _buttonClickControllerIsEnabled;

    public void SetScrollEnabled(bool isEnabled)
    {
        DoorScroller.IsDisabled = !isEnabled;
        CameraScroll.IsDisabled = !isEnabled;
        RoomScrollStateTransition.IsDisabled = !isEnabled;
    }
    
    [UsedImplicitly]
    private void ShowShopIfNeeded() {
        var showShopStatus = Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.ShowShopStatus;
        if (showShopStatus == ShowShopStatus.None) {
            Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.ShowShopStatus = ShowShopStatus.Need;
            return;
        }
        if (showShopStatus == ShowShopStatus.Need) {
            var isShowingNeeded = CurrentPoint == CameraPoint.Room && Fentalia.SceneSingleton<GameScene>.Instance.GameProgress.Progress > 6;
            if (isShowingNeeded) {
                Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.ShowShopStatus = ShowShopStatus.Shown;
                _uiManager.ShowShop.Invoke();
            }
        }

    }

    [UsedImplicitly]
    public void MoveToAbout()
    {
        _needMoveToAbout = true;
        MoveTo(CameraPoint.Room);
    }
    
    /// <summary>
    /// Places the camera instantly at World0 for level 0 and otherwise in the room, then overrides
    /// only the rig's x to the current level's world view or, for level 1 with its puzzle in
    /// progress, the cube view.
    /// </summary>
    private void MoveInitial() {
        if (_levelController.CurrentLevel != null && _levelController.CurrentLevel.Number == 0) {
            MoveTo(CameraPoint.World0, true);
        } else {
            MoveTo(CameraPoint.Room, true);
        }

        // With no current level the rig keeps the x the instant move gave it.
        if (_levelController.CurrentLevel == null) return;

        var currentLevelIndex = _levelController.CurrentLevel.Number;

        float x;
        if (currentLevelIndex == 1 && _levelController.CurrentLevel.Puzzle.IsPassing)
        {
            var aspectRatioCameraPoint = _aspectRatioCameraPoints.First(p => p.CameraPoint == CameraPoint.Cube);
            // The cube point's position with the flag false, the same value MoveTo would use for
            // the cube.
            x = aspectRatioCameraPoint.GetPosition(false).x;
        }
        else
        {
            x = GetCurrentLevelPosition().x;
        }

        var inStartPosition = new Vector3(x, _mainCamera.position.y, _mainCamera.position.z);
        _mainCamera.position = inStartPosition;

        // Consumes the flag, then half a second later clicks the current level's door button as if
        // the player had.
        if (Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.IsGameplay) {
            Fentalia.SceneSingleton<GameScene>.Instance.SettingsController.IsGameplay = false;
            Fentalia.CoroutineTools.StartChainedCoroutine(this,
                Fentalia.CoroutineTools.Do(new WaitForSeconds(0.5f)),
                Fentalia.CoroutineTools.Do(Fentalia.SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel
                    .DoorButton.onClick.Invoke)
            );
        }
        Invoke(nameof(ShowShopIfNeeded), _showShopIfNeededDelay);
    }
    
    private Vector3 GetCurrentLevelPosition()
    {
        var levelCameraPoint = GetCurrentLevelCameraPoint();
        var aspectRatioCameraPoint = _aspectRatioCameraPoints.First(p => p.CameraPoint == levelCameraPoint);
        return aspectRatioCameraPoint.GetPosition();
    }

    /// <summary>
    /// Builds the enum member name from the level number, e.g. level 3 gives World3; Enum.Parse
    /// throws if no such member exists.
    /// </summary>
    private CameraPoint GetCurrentLevelCameraPoint()
    {
        var levelIndex = _levelController.CurrentLevel.Number;
        return (CameraPoint) Enum.Parse(typeof(CameraPoint), "World" + levelIndex);
    }

    /// <summary>
    /// The first steps run in a fixed order: _fromPoint must be saved before CurrentPoint changes,
    /// since the setter and every helper below compare the two.
    /// </summary>
    public void MoveTo(CameraPoint point, bool moveInstantly = false)
    {
        if (_isMoving) return;

        // A request for Puzzle1 from World0 is redirected to the room.
        if (CurrentPoint == CameraPoint.World0 && point == CameraPoint.Puzzle1)
        {
            point = CameraPoint.Room;
        }

        if (_blockAllButtons)
            _blockAllButtons.SetActive(true);
        _buttonClickControllerIsEnabled = Fentalia.ButtonClickController.IsEnabled;
        Fentalia.ButtonClickController.IsEnabled = false;
        _isMoving = true;
        _fromPoint = CurrentPoint;
        CurrentPoint = point;

        RunBeforeMoveActions();
        
        var aspectRatioCameraPoint = _aspectRatioCameraPoints.First(p => p.CameraPoint == CurrentPoint);
        var aspectRatio = UITools.GetAspectRatio();
        // Stores the current aspect ratio on the target point, except for the very first move from
        // None into the room.
        if (_fromPoint != CameraPoint.None || CurrentPoint != CameraPoint.Room)
            aspectRatioCameraPoint.PreviousAspectRatio = aspectRatio;
        // The room position is taken in door-scroller form unless the camera is coming back from
        // the cube.
        var inDoorScroller = CurrentPoint == CameraPoint.Room &&
                             !(_fromPoint == CameraPoint.Cube);
        var position = aspectRatioCameraPoint.GetPosition(inDoorScroller);
        var rotation = aspectRatioCameraPoint.GetRotation();

        if (!moveInstantly)
        {
            RunMoveAnimation(position, rotation);
            // Only animated moves listen for aspect ratio changes; AfterMove removes the handler
            // again.
            aspectRatioCameraPoint.OnAspectRatioChanging += OnAspectRatioChanging;
        }
        else
        {
            _mainCamera.position = position;
            _mainCamera.eulerAngles = rotation;
            RunAfterMoveActions();
        }
    }

    /// <summary>
    /// Stops the tweens where they are and finishes the move immediately; RunAfterMoveActions then
    /// lets the target point update the camera position.
    /// </summary>
    private void OnAspectRatioChanging(object sender, EventArgs e)
    {
        iTween.Stop(_mainCamera.gameObject);
        AfterMove();
    }

    private void RunMoveAnimation(Vector3 position, Vector3 rotation) {
        var moveHash = GetMoveHash();
        var movePath = GetMovePath(position);
        var moveEvents = GetMoveEvents();
        // A new mover is added for each animated move and AfterMove destroys it, so at most one
        // exists per completed move.
        var moveController = _mainCamera.gameObject.AddComponent<NonCurvedPathMover>();
        moveController.Move(movePath, _mainCamera.gameObject, moveHash, nameof(AfterMove), gameObject, moveEvents);

        var rotateHash = iTween.Hash(
            "rotation", rotation,
            "speed", CameraRotationSpeed,
            "easetype", GetCameraEasing()
        );
        // Rotation runs as a separate tween at CameraRotationSpeed, independent of the path's time
        // or speed.
        iTween.RotateTo(_mainCamera.gameObject, rotateHash);
    }

    /// <summary>
    /// Chooses duration or speed by transition: room to world or back takes a fixed 2 s by default,
    /// world to puzzle 4 s, room to room moves at the door-scroll speed of 8, and anything else at
    /// the movement speed of 4.
    /// </summary>
    private Hashtable GetMoveHash()
    {
        var hash = iTween.Hash(
            "easetype", GetCameraEasing()
        );
        var fromRoomToWorld = _fromPoint == CameraPoint.Room && IsWorldCameraPoint(CurrentPoint);
        var fromWorldToRoom = IsWorldCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room;
        var fromWorldToPizzle = IsWorldCameraPoint(_fromPoint) && IsPuzzleCameraPoint(CurrentPoint);
        var fromRoomToRoom = _fromPoint == CameraPoint.Room && CurrentPoint == CameraPoint.Room;
        if (fromRoomToWorld || fromWorldToRoom)
        {
            hash.Add("time", CameraFromRoomToWorldTime);
        }
        else if (fromWorldToPizzle)
        {
            hash.Add("time", CameraFromWorldToPuzzleTime);
        }
        else if (fromRoomToRoom)
        {
            hash.Add("speed", CameraDoorScrollSpeed);
        }
        else
        {
            hash.Add("speed", CameraMovementSpeed);
        }

        return hash;

    }

    /// <summary>
    /// Cube to room has its own easing; puzzle or world to room and room to puzzle or world share
    /// the puzzle-room easing; every other pair uses the general camera easing.
    /// </summary>
    private iTween.EaseType GetCameraEasing()
    {
        if (_fromPoint == CameraPoint.Cube && CurrentPoint == CameraPoint.Room)
            return _gameplaySettings.CameraCubeToRoomEasing;
        if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
            return _gameplaySettings.CameraPuzzleRoomEasing;
        if (_fromPoint == CameraPoint.Room && IsPuzzleCameraPoint(CurrentPoint))
            return _gameplaySettings.CameraPuzzleRoomEasing;
        if (IsWorldCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
            return _gameplaySettings.CameraPuzzleRoomEasing;
        if (_fromPoint == CameraPoint.Room && IsWorldCameraPoint(CurrentPoint))
            return _gameplaySettings.CameraPuzzleRoomEasing;
        return _gameplaySettings.CameraEasing;
    }

    private bool _needMoveToAbout;
    
    /// <summary>
    /// Returns waypoints ending at the target, ordered so that horizontal and depth/height changes
    /// happen in separate legs.
    /// </summary>
    private Vector3[] GetMovePath(Vector3 finalPosition)
    {
        if (_fromPoint == CameraPoint.Room && CurrentPoint != CameraPoint.Room)
        {
            // Leaving the room: first slide sideways to the target x at the current height and
            // depth, then go to the target.
            var middlePosition = new Vector3(finalPosition.x, _mainCamera.position.y, _mainCamera.position.z);
            return new[] {middlePosition, finalPosition};
        }

        if (IsWorldCameraPoint(_fromPoint) && IsPuzzleCameraPoint(CurrentPoint))
        {
            // World to puzzle runs in three legs: back to the room line, sideways to the puzzle's
            // x, then in to the puzzle.
            var roomPosition = _aspectRatioCameraPoints
                .First(p => p.CameraPoint == CameraPoint.Room)
                .GetPosition(true);
            var middlePosition = new Vector3(finalPosition.x, roomPosition.y, roomPosition.z);
            return new[] {roomPosition, middlePosition, finalPosition};
        }

        if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Cube)
        {
            // Puzzle to cube: keep the current x while reaching the cube's height and depth, then
            // finish at the cube.
            var middlePosition = new Vector3(_mainCamera.position.x, finalPosition.y, finalPosition.z);
            return new[] {middlePosition, finalPosition};
        }

        if (_fromPoint == CameraPoint.Cube && CurrentPoint == CameraPoint.Room)
        {
            // Cube to room has a single waypoint that only changes depth, so x and y stay where
            // the cube view left them.
            var middlePosition = new Vector3(_mainCamera.position.x, _mainCamera.position.y, finalPosition.z);
            return new[] {middlePosition};
        }
        
        if (_fromPoint == CameraPoint.Room && CurrentPoint == CameraPoint.Room)
        {
            float x;
            if (_needMoveToAbout)
            {
                _needMoveToAbout = false;
                x = _moveToAboutTransform.position.x;
            }
            else if (_levelController.CurrentLevel.Number == _levelController.LevelsCount() - 1 &&
                _levelController.CurrentLevel.Puzzle.IsPassed)
            {
                var level11 = (Level11) _levelController.CurrentLevel;
                x = level11.About.transform.position.x;
            }
            else
            {
                x = GetCurrentLevelPosition().x;
            }

            // Room to room keeps the room's height and depth and only replaces x.
            finalPosition = new Vector3(x, finalPosition.y, finalPosition.z);
            return new[] {finalPosition};
        }

        return new[] {finalPosition};
    }

    /// <summary>
    /// Each non-null array has one entry per waypoint of the path GetMovePath builds for the same
    /// transition (2, 3 and 2), with the start event in the last slot.
    /// </summary>
    private UnityEvent[] GetMoveEvents()
    {
        if (_fromPoint == CameraPoint.Room && IsPuzzleCameraPoint(CurrentPoint))
            return new UnityEvent[] {null, StartedMovingToPuzzle};
        if (IsWorldCameraPoint(_fromPoint) && IsPuzzleCameraPoint(CurrentPoint))
            return new UnityEvent[] {null, null, StartedMovingToPuzzle};
        if (_fromPoint == CameraPoint.Room && IsWorldCameraPoint(CurrentPoint))
            return new UnityEvent[] {null, StartedMovingToWorld};

        return null;
    }

    /// <summary>
    /// Reached by name from the mover on arrival or directly from OnAspectRatioChanging; unhooks
    /// the handler, removes the mover and runs the after-move actions.
    /// </summary>
    private void AfterMove()
    {
        var aspectRatioCameraPoint = _aspectRatioCameraPoints.First(p => p.CameraPoint == CurrentPoint);
        aspectRatioCameraPoint.OnAspectRatioChanging -= OnAspectRatioChanging;
        var mover = _mainCamera.gameObject.GetComponent<NonCurvedPathMover>();
        Destroy(mover);
        RunAfterMoveActions();
    }

    private void RunBeforeMoveActions()
    {
        // Door scrolling is off during every move; RunAfterMoveActions turns it back on only on
        // arrival in the room.
        DoorScroller.IsDisabled = true;
        
        if (IsWorldCameraPoint(_fromPoint))
        {
            StartedMovingFromWorld.Invoke();
            _soundManager.PlaySound("DoorOut");
        }

        if (IsPuzzleCameraPoint(_fromPoint))
        {
            StartedMovingFromPuzzle.Invoke();
            _soundManager.PlaySound("PuzzleOut");
        }

        if (IsPuzzleCameraPoint(CurrentPoint))
        {
            _levelController.ToPuzzleStarted();
        }

        // World to puzzle, or World0 to the room, schedules key placement at six sevenths of the
        // world-to-puzzle time (about 3.43 s with the default 4 s) and skips the remaining
        // branches.
        if (IsWorldCameraPoint(_fromPoint) && IsPuzzleCameraPoint(CurrentPoint) ||
            _fromPoint == CameraPoint.World0 && CurrentPoint == CameraPoint.Room)
        {
            Invoke(nameof(PlaceKeysAtTheirPlaces), CameraFromWorldToPuzzleTime * 6 / 7);
            return;
        }

        // These transitions need nothing beyond the leave events above.
        if (IsWorldCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
            return;
        if (IsPuzzleCameraPoint(_fromPoint) && IsWorldCameraPoint(CurrentPoint))
            return;
        
        if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
        {
            _levelController.FromPuzzleStarted();
        }
        else if (_fromPoint == CameraPoint.Room && IsPuzzleCameraPoint(CurrentPoint))
        {
            SetScrollEnabled(false);
        }
        else if (_fromPoint == CameraPoint.Room && IsWorldCameraPoint(CurrentPoint))
        {
            SetScrollEnabled(false);
        }
        else if (_fromPoint == CameraPoint.Room && CurrentPoint == CameraPoint.Room)
        {
            CameraScroll.IsDisabled = true;
        }
        else if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Cube)
        {
            // Subtitle background is shown before the camera reaches the cube.
            _subtitles.ShowBackground(-1);
        }
        else if (_fromPoint == CameraPoint.Cube && CurrentPoint == CameraPoint.Room)
        {
            Fentalia.SceneSingleton<GameScene>.Instance.AppRater.RequestReview();
            CubeTold.Invoke();
        }
        else if (_fromPoint == CameraPoint.None && IsWorldCameraPoint(CurrentPoint))
        {
            StartedMovingToWorld.Invoke();
        }
    }

    public void RunAfterMoveActions()
    {
        // The initial move from None into the room leaves door scrolling off.
        if (CurrentPoint == CameraPoint.Room && _fromPoint != CameraPoint.None)
        {
            DoorScroller.IsDisabled = false;
        }

        if (IsPuzzleCameraPoint(CurrentPoint))
        {
            MovedToPuzzle.Invoke();
        }

        if (CurrentPoint != CameraPoint.Cube)
        {
            var aspectRatioCameraPoint = _aspectRatioCameraPoints.First(p => p.CameraPoint == CurrentPoint);
            aspectRatioCameraPoint.UpdateCameraPosition();
        }

        // Scrolling returns after any world-to-room move except from World0.
        if (IsWorldCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
        {
            if (_fromPoint != CameraPoint.World0)
                SetScrollEnabled(true);
            MovedToRoom.Invoke();
        }
        else if (IsPuzzleCameraPoint(_fromPoint) && IsWorldCameraPoint(CurrentPoint))
        {
        }
        else if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Room)
        {
            SetScrollEnabled(true);
            _levelController.CurrentLevel.UpdateStates(true);
        }
        else if (_fromPoint == CameraPoint.Room && IsPuzzleCameraPoint(CurrentPoint))
        {
            _levelController.ResumeCurrentPuzzleWithDelay();
        }
        else if ((_fromPoint == CameraPoint.Room || _fromPoint == CameraPoint.None) && IsWorldCameraPoint(CurrentPoint))
        {
            MovedToWorld.Invoke();
        }
        else if (IsPuzzleCameraPoint(_fromPoint) && CurrentPoint == CameraPoint.Cube)
        {
            // Completes the cube marking that the CurrentPoint setter deferred for puzzle-to-cube
            // moves.
            var point = _aspectRatioCameraPoints.FirstOrDefault(p => p.CameraPoint == _currentPoint);
            if (point != null) point.IsCurrent = true;
            CubeStartedTalking.Invoke();
        }
        else if (_fromPoint == CameraPoint.Cube && CurrentPoint == CameraPoint.Room)
        {
            SetScrollEnabled(true);
            Fentalia.SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.SetDoorButtonActive(true);
            _subtitles.HideBackground();
        }
        else if (_fromPoint == CameraPoint.Room && CurrentPoint == CameraPoint.Room)
        {
            CameraScroll.IsDisabled = false;
        }

        Fentalia.EventTools.Notify(CameraMoved, CurrentPoint);
        // The move counts as finished only here, after the events above, so handlers that call
        // MoveTo during those events are ignored.
        _isMoving = false;
        if (_blockAllButtons)
            _blockAllButtons.SetActive(false);
        Fentalia.ButtonClickController.IsEnabled = _buttonClickControllerIsEnabled;

    }

    [UsedImplicitly]
    private void PlaceKeysAtTheirPlaces()
    {
        var nextLevel = Fentalia.SceneSingleton<GameScene>.Instance.LevelController.GetNextLevel();
        if (nextLevel != null) nextLevel.Puzzle.PlaceKeysAtTheirPlaces();
    }

    /// <summary>
    /// Classifies by the member's name, so any CameraPoint whose name starts with World counts.
    /// </summary>
    public static bool IsWorldCameraPoint(CameraPoint point)
    {
        return point.ToString().StartsWith("World");
    }

    public static bool IsPuzzleCameraPoint(CameraPoint point)
    {
        return point.ToString().StartsWith("Puzzle");
    }

    public void SetCenterActive(bool isActive)
    {
        // Takes the first root object of the current level's loaded scene as its center, so it
        // relies on that object being first in the scene's root order.
        var scene = Fentalia.SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.LevelSceneLoader.Scene;
        var rootGameObjects = scene.GetRootGameObjects();
        var center = rootGameObjects[0];
        center.SetActive(isActive);
        center.SetActive(isActive);
    }
}
