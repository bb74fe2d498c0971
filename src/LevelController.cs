/*
 * LevelController owns the chain of child levels and the room's door pairs. Awake collects the
 * child Levels, drops the last one found, hands the rest to the final entry (a Level11) as its
 * siblings, and finds each level's door objects by level number. Start initializes every level,
 * pools their endless-mode desk settings and activates the level marked as opening. After that,
 * events drive progress: a passed puzzle opens the opening level's door, and a completed board
 * closes it with OnDoorClosed as the iTween callback, which deactivates that level and activates
 * the next. The UsedImplicitly methods all forward to the opening level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Fentalia;

using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Events;
using System.Collections;

using Hashtable = System.Collections.Hashtable;
using JetBrains.Annotations;

public class LevelController : MonoBehaviour
{
    #region Fields

    #region Constants

    private const string Doors = "Doors";
    /// <summary>
    /// These formats build object names from a level number. For example, level 3 gives D3, D3L and
    /// D3R.
    /// </summary>
    private const string DoorFormat = "D{0}";
    private const string LeftDoorFormat = "D{0}L";
    private const string RightDoorFormat = "D{0}R";
    private const string HolesCloser = "HolesCloser";
    /// <summary>
    /// PlayLoopedSfx spatializes door indexes below 6 and above 9, so doors 6 through 9 play
    /// non-spatial loops.
    /// </summary>
    private const int SpatializeBeforeLevelNumber = 6;
    private const int SpatializeAfterLevelNumber = 9;

    #endregion

    #region Inspector

    public Material RoomMaterial;
    public Material DoorsMaterial;
    public PuzzleTarget[] PuzzleTargetPrefabs;
    public GameObject[] PuzzleElementPrefabs;
    public PuzzleBarrier PuzzleBarrierButtonPrefab;

    [SerializeField]
    private GameObject _room;
    [SerializeField]
    private Animator[] _animatorsToSetLevel;
    [SerializeField]
    private string _levelParameter;
    [SerializeField]
    private float _fromPuzzleDoorsDelay = 1;
    [SerializeField]
    private float _doorAngle = 70;
    [SerializeField]
    private iTween.EaseType _doorEasing = iTween.EaseType.easeInOutQuad;
    [Space]
    [SerializeField]
    private int _tooltipProgressNumber = -1;
    [SerializeField]
    private UnityEvent _tooltipProgressReached;

    #endregion

    #region Non-inspector

    [NonSerialized]
    public Transform MyTransform;
    [NonSerialized]
    public int AnimatorLevelNumber;
    [NonSerialized]
    public List<DeskSettings> EndlessModeDeskSettings;

    private GameObject[] _leftDoors;
    private GameObject[] _rightDoors;
    private GameObject[] _holesClosers;

    private Level[] _levels;
    private Level[] _selectableLevels;
    private Level _currentLevel;
    /// <summary>
    /// Index into _levels of the level currently being played toward. Only OnDoorClosed advances
    /// it.
    /// </summary>
    private int _openingLevelIndex;

    private Vector3 _screenCenterPoint;
    private CameraScroll _cameraScroll;

    #endregion

    #endregion

    #region Events

    public event EventHandler<CurrentLevelChangedEventArgs> CurrentLevelChanged;

    #endregion

    #region Properties

    public Level CurrentLevel
    {
        get
        {
            return _currentLevel;
        }
        set
        {
            // Assigning the same level again raises no event and leaves the sound variant
            // unchanged.
            if (_currentLevel == value)
            {
                return;
            }

            _currentLevel = value;

            CurrentLevelChanged.Notify(this, new CurrentLevelChangedEventArgs(_currentLevel));

            // The sound variant is the level number minus one.
            GameScene.Instance.SoundManager.VariantNumber = _currentLevel.Number - 1;
        }
    }

    public bool IsLevel0Opened
    {
        get
        {
            return _levels[0].IsOpened;
        }
    }

    #endregion

    #region Methods

    public void PokeCurrentLevelChanged()
    {
        // Raises the event even when the level has not changed. Level11 uses this after swapping
        // environment scenes.
        CurrentLevelChanged.Notify(this, new CurrentLevelChangedEventArgs(_currentLevel));
    }

    public Level GetNextLevel()
    {
        // Treats level numbers as indexes into _levels. For example, current level 3 returns
        // _levels[4], and the method returns null past the end.
        var nextLevelIndex = _currentLevel.Number + 1;

        if (_levels.Length <= nextLevelIndex)
        {
            return null;
        }

        return _levels[nextLevelIndex];
    }

    public int Progress(int levelIndex, bool isPuzzlePassed, int keyIndex, int keyPartIndex)
    {
        if (0 <= levelIndex && levelIndex < _levels.Length)
        {
            return _levels[levelIndex].Progress(isPuzzlePassed, keyIndex, keyPartIndex);
        }

        // An out-of-range levelIndex falls back to the current level.
        return _currentLevel.Progress(isPuzzlePassed, keyIndex, keyPartIndex);
    }

    public void SetGameProgressForTestImmediate(int progress)
    {
        var i = _levels.Length;

        Level progressLevel = null;

        // Scans from the last level down for the one that owns this progress. If none matches, the
        // loop ends on _levels[0].
        while (--i >= 0)
        {
            progressLevel = _levels[i];

            if (progressLevel.IsPassingProgress(progress))
            {
                break;
            }
        }

        // The hard progress value must be set before every level resyncs its parts from it, and
        // the owning level then updates its states.
        GameScene.Instance.GameProgress.SetProgressHard(progress);

        i = _levels.Length;

        while (--i >= 0)
        {
            _levels[i].SyncGameProgressForTestImmediate();
        }

        progressLevel.UpdateStatesForTestImmediate();
    }

    [UsedImplicitly]
    public void SetProgressDirty(int progress)
    {
        GameScene.Instance.GameProgress.SetProgressHard(progress);
    }

    [UsedImplicitly]
    public void ResetCurrentPassingPuzzle()
    {
        _levels[_openingLevelIndex].Puzzle.Reset();
    }

    [UsedImplicitly]
    public void SkipCurrentPassingPuzzleForTest()
    {
        _levels[_openingLevelIndex].Puzzle.SkipForTest();
    }

    [UsedImplicitly]
    public void RunLevelIntroducing()
    {
        _levels[_openingLevelIndex].RunLevelIntroducing();
    }

    [UsedImplicitly]
    public void RunObstacleIntroducing()
    {
        _levels[_openingLevelIndex].RunObstacleIntroducing();
    }

    [UsedImplicitly]
    public void CleanDesk()
    {
        _levels[_openingLevelIndex].CleanDesk();
    }

    [UsedImplicitly]
    public void GameOverCloseKey()
    {
        _levels[_openingLevelIndex].GameOverCloseKey();
    }

    [UsedImplicitly]
    public void CleanDeskGameOver()
    {
        _levels[_openingLevelIndex].CleanDeskGameOver();
    }

    [UsedImplicitly]
    public void HideCollectedKeys()
    {
        _levels[_openingLevelIndex].HideCollectedKeys();
    }

    [UsedImplicitly]
    public void TogglePuzzleBarrierButtons()
    {
        _levels[_openingLevelIndex].Puzzle.ToggleBarriers();
    }

    [UsedImplicitly]
    public void SimulateTogglePuzzleBarrierButtons()
    {
        _levels[_openingLevelIndex].Puzzle.SimulateToggleBarriers();
    }

    public void ResumeCurrentPuzzleWithDelay()
    {
        _levels[_openingLevelIndex].Puzzle.ResumeWithDelay();
    }

    public void SetBlindMode(bool isEnabled)
    {
        // Blind mode is the inverse of clean tiles. The desk refresh is skipped when no desk
        // exists yet.
        GameScene.Instance.SettingsController.IsCleanTiles = !isEnabled;
        if (GameScene.Instance.DeskController != null)
        {
            GameScene.Instance.DeskController.UpdateBlindMode();
        }
    }

    [UsedImplicitly]
    private void Awake()
    {
        MyTransform = transform;

        _levels = GetComponentsInChildren<Level>();
        // Drops the last Level found among the children. The new last entry is cast to Level11 and
        // receives the others as siblings.
        Array.Resize(ref _levels, _levels.Length - 1);

        var level11 = _levels[_levels.Length - 1] as Level11;
        level11.SetSiblings(_levels);

        FindDoors();

        _screenCenterPoint = new Vector3(0.5f, 0.5f, 0);
        // Level number 0 can never be selected by GetSelectedLevel.
        _selectableLevels = _levels.Where(l => l.Number != 0).ToArray();
        _cameraScroll = GameScene.Instance.CameraController.CameraScroll;

        GameScene.Instance.GameProgress.Changed += GameProgressOnChanged;
    }

    [UsedImplicitly]
    private void Start()
    {
        InitializeLevels();
    }

    [UsedImplicitly]
    private void OnDestroy()
    {
        GameScene.Instance.GameProgress.Changed -= GameProgressOnChanged;
    }

    private void GameProgressOnChanged()
    {
        if (GameScene.Instance.GameProgress.Progress == _tooltipProgressNumber)
        {
            _tooltipProgressReached.Invoke();
        }
    }

    private void InitializeLevels()
    {
        Level openingLevel = null;

        EndlessModeDeskSettings = new List<DeskSettings>();
        for (var i = 0; i < _levels.Length; i++)
        {
            var level = _levels[i];
            // Handlers attach before Initialize, so events that initialization raises are handled.
            level.PuzzleActivated += LevelOnPuzzleActivated;
            level.PuzzleDeactivated += LevelOnPuzzleDeactivated;
            level.DeskActivated += LevelOnDeskActivated;
            level.DeskDeactivated += LevelOnDeskDeactivated;

            level.Initialize();

            // If several levels report opening, the last one wins. If none does, nothing is
            // activated and CurrentLevel stays null.
            if (level.IsOpening)
            {
                _openingLevelIndex = i;
                openingLevel = level;
            }

            EndlessModeDeskSettings.AddRange(level.GetEndlessModeDeskSettings());
        }

        if (openingLevel == null)
        {
            return;
        }

        CurrentLevel = openingLevel;

        openingLevel.Activate();
        SetAnimatorsParameter();

        // A passed puzzle shows this level's door already open. Otherwise, from index 2 on, the
        // previous door's loop plays.
        if (openingLevel.Puzzle.IsPassed && _openingLevelIndex > 0)
        {
            SetDoorOpened(_openingLevelIndex, true);
        }
        else if (_openingLevelIndex > 1)
        {
            PlayLoopedSfx(_openingLevelIndex - 1);
        }
    }

    public void SetAnimatorsParameter()
    {
        AnimatorLevelNumber = _currentLevel.Number;

        if (!_currentLevel.Puzzle.IsPassed)
        {
            // For example, level 4 with an unpassed puzzle sets the animators to 3.
            --AnimatorLevelNumber;
        }

        foreach (var animator in _animatorsToSetLevel)
        {
            animator.SetInteger(_levelParameter, AnimatorLevelNumber);
        }
    }

    private void LevelOnPuzzleActivated(object sender, EventArgs eventArgs)
    {
    }

    private void LevelOnPuzzleDeactivated(object sender, EventArgs eventArgs)
    {
        var level = (Level)sender;

        if (level.Puzzle.IsPassed)
        {
            Analytics.CustomEvent("Passed Puzzle " + level.Number);

            // The door opens before CurrentLevel switches to the opening level.
            SetDoorOpened(_openingLevelIndex, true);
            CurrentLevel = _levels[_openingLevelIndex];
            GameScene.Instance.RoomController.PlayRoomMusic();
        }
    }

    private void LevelOnDeskActivated(object sender, EventArgs eventArgs)
    {
    }

    private void LevelOnDeskDeactivated(object sender, EventArgs eventArgs)
    {
        var level = (Level)sender;
        var openingLevel = _levels[_openingLevelIndex];

        if (level.IsOpened)
        {
            Analytics.CustomEvent("Passed Level " + level.Number);
            GameScene.Instance.AchievementManager.LevelCompleted(level.Number);

            // Closing with a callback defers the holes closer until OnDoorClosed runs at the end
            // of the right door's rotation.
            SetDoorOpened(_openingLevelIndex, false, "OnDoorClosed");
        }
    }

    /// <summary>
    /// doorNumber is the door index passed through oncompleteparams. The index then advances to the
    /// next level.
    /// </summary>
    private void OnDoorClosed(int doorNumber)
    {
        _levels[_openingLevelIndex].Deactivate();

        var openingLevel = _levels[++_openingLevelIndex];
        openingLevel.Activate();

        if (openingLevel.Number != 1)
        {
            // Every level except number 1 starts its puzzle and pauses it at once.
            openingLevel.Puzzle.Play();
            openingLevel.Puzzle.Pause();
        }

        CurrentLevel = _levels[_openingLevelIndex];
        _holesClosers[doorNumber].SetActive(true);
    }

    private void FindDoors()
    {
        if (_room == null)
        {
            Debug.LogError("Please, set Room in AllInOne > Game > LevelController");
        }

        // Expects Doors/D{n} with children HolesCloser, D{n}L and D{n}R. The arrays are indexed by
        // position in _levels, not by number.
        var doorsRoot = _room.transform.Find(Doors);

        _rightDoors = new GameObject[_levels.Length];
        _leftDoors = new GameObject[_levels.Length];
        _holesClosers = new GameObject[_levels.Length];

        for (var i = 0; i < _levels.Length; i++)
        {
            var doorName = string.Format(DoorFormat, _levels[i].Number);
            var door = doorsRoot.Find(doorName);

            var holesCloser = door.Find(HolesCloser).gameObject;
            _holesClosers[i] = holesCloser;

            var leftDoorName = string.Format(LeftDoorFormat, _levels[i].Number);
            var leftDoor = door.Find(leftDoorName).gameObject;
            _leftDoors[i] = leftDoor;

            var rightDoorName = string.Format(RightDoorFormat, _levels[i].Number);
            var rightDoor = door.Find(rightDoorName).gameObject;
            _rightDoors[i] = rightDoor;
        }
    }

    private void SetDoorOpened(int doorIndex, bool isOpened, string onComplete = null)
    {
        float delay;
        float time;
        float z1;
        float z2;

        if (isOpened)
        {
            delay = GameScene.Instance.GameplaySettings.DoorOpeningDelay;
            time = GameScene.Instance.GameplaySettings.DoorOpeningTime;
            // Opening turns the left door to +angle and the right door to -angle. Closing turns
            // both back to 0.
            z1 = _doorAngle;
            z2 = -_doorAngle;

            PlayLoopedSfx(doorIndex);
        }
        else
        {
            delay = GameScene.Instance.GameplaySettings.DoorClosingDelay;
            time = GameScene.Instance.GameplaySettings.DoorClosingTime;
            z1 = z2 = 0;
        }

        // Object swaps happen immediately when opening, and when closing without a callback. With
        // a callback, OnDoorClosed enables the holes closer later.
        if (isOpened)
        {
            SetHolesClosersActive(doorIndex, false);
            SetDoorActive(doorIndex, true);
        }
        else if (onComplete == null)
        {
            SetHolesClosersActive(doorIndex, true);
            SetDoorActive(doorIndex, false);
        }

        var leftArguments = new Hashtable
        {
            { "z", z1 },
            { "islocal", true },
            { "delay", delay },
            { "time", time },
            { "easetype", _doorEasing }
        };

        iTween.RotateTo(_leftDoors[doorIndex], leftArguments);

        Hashtable rightArguments;

        if (onComplete == null)
        {
            rightArguments = new Hashtable
            {
                { "z", z2 },
                { "islocal", true },
                { "delay", delay },
                { "time", time },
                { "easetype", _doorEasing }
            };
        }
        else
        {
            // Only the right door carries the completion callback, so OnDoorClosed fires once per
            // door pair.
            rightArguments = new Hashtable
            {
                { "z", z2 },
                { "islocal", true },
                { "delay", delay },
                { "time", time },
                { "easetype", _doorEasing },
                { "oncomplete", onComplete },
                { "oncompletetarget", gameObject },
                { "oncompleteparams", doorIndex }
            };
        }

        iTween.RotateTo(_rightDoors[doorIndex], rightArguments);

        // Opening or closing the last door also applies the change to every earlier door, without
        // callbacks.
        if (doorIndex == _levels.Length - 1)
        {
            while (--doorIndex >= 0)
            {
                SetDoorOpened(doorIndex, isOpened);
            }

            // The earlier doors' sounds must not replace the last door's own.
            if (isOpened)
                PlayLoopedSfx(_levels.Length - 1);
        }
    }

    private void PlayLoopedSfx(int doorIndex)
    {
        // The sound index is one below the door index. For example, door 7 plays sound 6 without
        // spatialization.
        var spatialize = doorIndex < SpatializeBeforeLevelNumber || doorIndex > SpatializeAfterLevelNumber;
        GameScene.Instance.SoundManager.PlayLoopedSfx(doorIndex - 1, _levels[doorIndex].DoorButton.transform, spatialize);
    }

    private void SetDoorActive(int doorNumber, bool isActive, bool patchMaterials = false)
    {
        var leftDoorTransform = _leftDoors[doorNumber].transform;

        // Child 0 is the moving leaf and child 1 is its counterpart; exactly one of the two is
        // shown.
        var leftTransformLeaf = leftDoorTransform.GetChild(0);

        leftTransformLeaf.gameObject.SetActive(isActive);
        leftDoorTransform.GetChild(1).gameObject.SetActive(!isActive);

        var rightDoorTransform = _rightDoors[doorNumber].transform;

        var rightDoorTransformLeaf = rightDoorTransform.GetChild(0);

        rightDoorTransformLeaf.gameObject.SetActive(isActive);
        rightDoorTransform.GetChild(1).gameObject.SetActive(!isActive);

        if (patchMaterials)
        {
            // Leaves use DoorsMaterial while active and RoomMaterial while hidden.
            var material = isActive ? DoorsMaterial : RoomMaterial;

            leftTransformLeaf.GetComponent<MeshRenderer>().sharedMaterial = material;
            rightDoorTransformLeaf.GetComponent<MeshRenderer>().sharedMaterial = material;
        }
    }

    private void SetHolesClosersActive(int doorNumber, bool isActive)
    {
        _holesClosers[doorNumber].SetActive(isActive);
    }

    public void FromPuzzleStarted()
    {
        // Waits _fromPuzzleDoorsDelay seconds, then hides the current level's door and patches its
        // materials.
        this.StartChainedCoroutine(new IEnumerator[]
        {
            CoroutineTools.Do(new WaitForSeconds(_fromPuzzleDoorsDelay)),
            CoroutineTools.Do(() => SetDoorActive(_currentLevel.Number, false, true))
        });
    }

    public void ToPuzzleStarted()
    {
        // Uses the next door once the current level is opened, because its own door has already
        // been passed.
        var doorNumber = _currentLevel.Number;

        if (_currentLevel.IsOpened)
        {
            ++doorNumber;
        }

        SetDoorActive(doorNumber, true, true);
    }

    public int LevelsCount()
    {
        return _levels.Length;
    }

    public Level GetSelectedLevel()
    {
        var screenCenterWorldPointX = Camera.main.ViewportToWorldPoint(_screenCenterPoint).x;

        if (!_cameraScroll.IsInsideScreenshotScrollArea(screenCenterWorldPointX))
        {
            return null;
        }

        // Picks the selectable level whose door is nearest the screen centre horizontally. The
        // result is null if that level is already opened.
        var selectedLevel = _selectableLevels
            .OrderBy(l => Mathf.Abs(l.GetDoorTransform().position.x - screenCenterWorldPointX))
            .First();
        if (selectedLevel.IsOpened)
        {
            selectedLevel = null;
        }

        return selectedLevel;
    }
    #endregion
}
