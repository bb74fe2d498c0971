/*
 * Drives one level's life cycle: a puzzle that must be passed, then a series of key stones
 * collected by matching tiles on a shared desk controller, after which the next level's puzzle is
 * shown. Awake splits the serialized stones into opened and closed buffers, and Initialize, run
 * after Awake, sets the lock state, wires button, puzzle and UI manager events and fires load-time
 * UnityEvents. Clicking the door attaches this level to the desk controller's events until the
 * desk deactivates; match events open parts of the front closed stone and move finished stones to
 * the opened buffer. The same counts drive theme state, desk settings selection, introducing
 * prompts and the key-part info reported to other code.
 */
using Fentalia;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.Serialization;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

/// <summary>
/// Subclasses override the virtual members to change desk settings, the completion event and
/// activation; Level00 is one of them.
/// </summary>
public class Level : MonoBehaviour
{
    public event EventHandler PuzzleActivated;
    public event EventHandler PuzzleDeactivated;
    public event EventHandler DeskActivated;
    public event EventHandler DeskDeactivated;
    public event EventHandlerSender<Level> DoorOpened;

    public int Number;
    public Puzzle Puzzle;

    [SerializeField, FormerlySerializedAs("_theme"), FormerlySerializedAs("Theme")]
    private Theme _theme;

    [SerializeField, FormerlySerializedAs("_puzzleButton"), FormerlySerializedAs("PuzzleButton")]
    public Button PuzzleButton;

    [SerializeField, FormerlySerializedAs("_doorButton"), FormerlySerializedAs("DoorButton")]
    public Button DoorButton;

    public Button LockedButton;

    [NonSerialized]
    private LevelSceneLoader _levelSceneLoader;
    [SerializeField]
    private LevelStone[] _levelStones;

    /// <summary>
    /// Fixed-size buffers of _levelStones.Length; only the first _closedLevelStonesCount or
    /// _openedLevelStonesCount slots are in use, index 0 of the closed buffer is the key currently
    /// being collected, and after Awake the two counts sum to the number of stones.
    /// </summary>
    private LevelStone[] _closedLevelStones;
    private int _closedLevelStonesCount;
    private LevelStone[] _openedLevelStones;
    private int _openedLevelStonesCount;

    [SerializeField, Tooltip("Во время активизации пазла, это происходит, когда собрали все ключи с предыдущего уровня либо во время загрузки игры, если прогресс в данный момент на пазле.")] private UnityEvent _puzzleActivated;
    [SerializeField, Tooltip("В момент прохождения сразу, не после анимаций.")] private UnityEvent _puzzlePassedRightNow;
    [SerializeField, Tooltip("После анимаций прохождения пазла")] private UnityEvent _puzzlePassed;
	[SerializeField, Tooltip("После анимаций прохождения пазла и во время загрузки.")] private UnityEvent _activeLevel;
    [SerializeField, Tooltip("Когда собрали все ключи и для всех завершенных при загрузке.")] private UnityEvent _levelCompleted;
    
    private bool _isLocked;
    [SerializeField] private UnityEvent _locked;
    [SerializeField] private UnityEvent _unlocked;
    [SerializeField] private UnityEvent _doorSelected;
    [SerializeField] private UnityEvent _doorDeselected;

    /// <summary>
    /// Opening means the puzzle is passing or passed but stones remain closed; opened means every
    /// stone is collected as well. Both are false before the puzzle starts passing.
    /// </summary>
    public bool IsOpening => _closedLevelStonesCount != 0 && Puzzle.IsPassingOrPassed;
    public bool IsOpened => _closedLevelStonesCount == 0 && Puzzle.IsPassingOrPassed;

    public int RoomMusicNumber = 11;
    private bool _isPuzzleActive;
    public bool IsPuzzleActive
    {
        get => _isPuzzleActive;
        private set
        {
            if (_isPuzzleActive == value)
                return;
            
            // The assignment inside the condition both stores and tests the new value, so only a
            // change to true raises _puzzleActivated and deactivation is stored silently.
            if( _isPuzzleActive = value )
                _puzzleActivated.Invoke();
        } 
    }

    public virtual Theme Theme => _theme;
    /// <summary>
    /// Opened stones plus the reserved state count, minus one once no stone is closed. Example with
    /// 2 reserved states and 3 stones: 1 opened gives 3, and all 3 opened gives 3 + 2 - 1 = 4.
    /// </summary>
    public virtual int ThemeStateNumber => (_openedLevelStonesCount + SceneSingleton<GameScene>.Instance.GameplaySettings.ReservedStatesCount) - (_closedLevelStonesCount == 0 ? 1 : 0);
    public virtual LevelSceneLoader LevelSceneLoader => _levelSceneLoader;
    public int KeysCount => _levelStones.Length;
    public int OpenedKeysCount => _openedLevelStonesCount;
    public int ClosedKeysCount => _closedLevelStonesCount;

    protected DeskController DeskController;
    private DeskSettings[] _deskSettings;
    /// <summary>
    /// Index into _deskSettings in use on the desk; after a key is collected it lags behind
    /// _openedLevelStonesCount until DeskOnRemoved catches up, and that difference is how the
    /// removal handler detects a freshly collected key.
    /// </summary>
    private int _currentDeskSettingsIndex;
    /// <summary>
    /// Two-call handshake flag for CleanDesk: the first call only sets it, the second runs the
    /// cleanup and clears it.
    /// </summary>
    private bool _isReadyForCleanDesk;
    protected virtual DeskSettings CurrentDeskSettings => _deskSettings[_currentDeskSettingsIndex];

    /// <summary>
    /// Level00 overrides this to raise a different UI manager event when its last stone is
    /// collected.
    /// </summary>
    protected virtual UnityEvent LevelCompletedEvent => SceneSingleton<GameScene>.Instance.UIManager.Level;

    public bool IsLocked
    {
        get { return _isLocked; }
        set
        {
			if (_isLocked == value)
				return;
			
            _isLocked = value;

            if (_isLocked)
                _locked.Invoke();
            else
                _unlocked.Invoke();
        }
    }

    /// <summary>
    /// Lock state is written to the field and its event invoked directly, so _locked or _unlocked
    /// fires once at load even when the value already matches; the IsLocked assignment inside
    /// UpdateStates then sees no change and stays quiet.
    /// </summary>
    public virtual void Initialize()
    {
        DeskController = SceneSingleton<GameScene>.Instance.DeskController;

        if (IsOpening || IsOpened)
        {
            _isLocked = false;
            _unlocked.Invoke();
        }
        else
        {
            _isLocked = true;
            _locked.Invoke();
        }

        UpdateStates();

        InvokeLoadedEventsIfNeeded();

        PuzzleButton.onClick.AddListener(PuzzleButtonOnClick);
        DoorButton.onClick.AddListener(DoorButtonOnClick);

        Puzzle.Activated += PuzzleOnActivated;
		Puzzle.Deactivated += PuzzleOnDeactivated;
        Puzzle.Passed += PuzzleOnPassed;

        SceneSingleton<GameScene>.Instance.UIManager.BackButtonClicked += UiManagerOnBackButtonClicked;
        SceneSingleton<GameScene>.Instance.UIManager.PauseCloseButtonClicked += UiManagerOnPauseCloseButtonClicked;
    }

    /// <summary>
    /// Replays what a save already reached: a passed puzzle with all stones collected raises
    /// _levelCompleted, a passed puzzle with stones left raises _activeLevel, and an unpassed
    /// puzzle raises nothing.
    /// </summary>
    private void InvokeLoadedEventsIfNeeded()
    {
        if (Puzzle.IsPassed)
        {
            if (IsOpened)
                InvokeUnityEvent(_levelCompleted);
            else
                InvokeUnityEvent(_activeLevel);
        }
    }

    public virtual void Activate()
    {
        LoadMyScene();
        UpdateStates();
        // With GoToStory set and the puzzle still passing, the flag is cleared so this runs once,
        // time scale goes to 100, and a chain clicks the puzzle button after 1 second and calls
        // Puzzle.SkipForTest 20 seconds after that.
        if (SceneSingleton<GameScene>.Instance.SettingsController.GoToStory)
        {
            if (Puzzle.IsPassing)
            {
                SceneSingleton<GameScene>.Instance.SettingsController.GoToStory = false;
                SceneSingleton<GameScene>.Instance.TimeScaleCheater.TimeScale = 100f;
                this.StartChainedCoroutine(
	                CoroutineTools.Do(new WaitForSeconds(1.0f)),
	                CoroutineTools.Do(PuzzleButton.onClick.Invoke),
	                CoroutineTools.Do(new WaitForSeconds(20.0f)),
	                CoroutineTools.Do(Puzzle.SkipForTest)
	            );
            }
        }
    }

    public void Deactivate()
    {
        UnloadMyScene();
        UpdateStates();
    }

    public virtual void LoadMyScene() { _levelSceneLoader.Load(); }
    public virtual void UnloadMyScene() { _levelSceneLoader.Unload(); }

    private void Awake()
    {
        _levelSceneLoader = GetComponent<LevelSceneLoader>();

        SetupOpenedAndClosedKeys();
        LoadDeskSettings();
    }

    private void SetupOpenedAndClosedKeys()
    {
        // Each stone lands in one buffer by its own IsOpened, in serialized order.
        // GetObstacleIntroducingId indexes _levelStones by the opened count, which matches the
        // front closed stone only when opened stones precede closed ones in that order.
        var count = _levelStones.Length;
        _openedLevelStones = new LevelStone[count];
        _closedLevelStones = new LevelStone[count];
        _openedLevelStonesCount = _closedLevelStonesCount = 0;

        for (var i = 0; i < count; i++)
        {
            var key = _levelStones[i];
            if (key.IsOpened)
                _openedLevelStones.AddLast(ref _openedLevelStonesCount, key);
            else
                _closedLevelStones.AddLast(ref _closedLevelStonesCount, key);
        }
    }

    protected virtual void LoadDeskSettings()
    {
	    // Desk layouts come from the child at index Number + 1 of the shared settings root, in
	    // hierarchy order; _deskSettings[i] is the layout used while i stones are opened.
	    _deskSettings = SceneSingleton<GameScene>.Instance.DesksSettings.GetChild(Number + 1).GetComponentsInChildren<DeskSettings>();
    }

    protected virtual void OnDestroy()
    {
        PuzzleButton.onClick.RemoveListener(PuzzleButtonOnClick);
        DoorButton.onClick.RemoveListener(DoorButtonOnClick);
        
        Puzzle.Activated -= PuzzleOnActivated;
		Puzzle.Deactivated -= PuzzleOnDeactivated;
        Puzzle.Passed -= PuzzleOnPassed;
        
        // Puzzle and button handlers are removed first because the scene singleton or its UI
        // manager may already be gone during teardown; Unity's overloaded bool on the UI manager
        // treats a destroyed object as false.
        if (SceneSingleton<GameScene>.Instance == null)
            return;
        if (!SceneSingleton<GameScene>.Instance.UIManager)
            return;
        
        SceneSingleton<GameScene>.Instance.UIManager.BackButtonClicked -= UiManagerOnBackButtonClicked;
        SceneSingleton<GameScene>.Instance.UIManager.PauseCloseButtonClicked -= UiManagerOnPauseCloseButtonClicked;
    }

    public void UpdateStonesAndStonePartsCount(bool withSound) => 
        SceneSingleton<GameScene>.Instance.UIManager.UpdateKeys(_levelStones, withSound);

    private void PuzzleButtonOnClick()
    {
        // Starts the puzzle and pauses it straight away, leaving it loaded but not running until
        // something resumes it.
        Puzzle.Play();
        Puzzle.Pause();
    }

    private void PuzzleOnActivated(object sender, EventArgs eventArgs)
    {
        DisableButtons();
        PuzzleActivated.Notify(this);
    }

    private void PuzzleOnDeactivated(object sender, EventArgs eventArgs)
    {
        // Passing false leaves the puzzle button's visibility as it is.
        UpdateStates(false);

        // On a pass the door stays hidden, the camera returns to the cube, then the
        // after-animation event and the active-level event fire in that order.
        if (Puzzle.IsPassed)
        {
            SetDoorButtonActive(false);
            SceneSingleton<GameScene>.Instance.CameraController.MoveTo(CameraPoint.Cube, false);
            InvokeUnityEvent(_puzzlePassed);
			InvokeUnityEvent(_activeLevel);
		}

        PuzzleDeactivated.Notify(this);
    }

    private void PuzzleOnPassed(Puzzle puzzle) { InvokeUnityEvent(_puzzlePassedRightNow); }

    protected void DoorButtonOnClick()
    {
        PlayLevelMusic();
        
        // An already opened level only switches music and raises DoorOpened; otherwise the desk is
        // attached and gameplay prepared before listeners hear of it.
        if (!IsOpened)
            StartLevelGameplay();

        DoorOpened.Notify(this);
    }

    protected void PlayLevelMusic()
    {
	    var soundManager = SceneSingleton<GameScene>.Instance.SoundManager;
	    // Music track index is Number - 1 while the snapshot name uses Number itself, e.g. level 3
	    // plays track 2 and snapshot "Level 3".
	    soundManager.PlayMusic(Number-1);
	    soundManager.SetLoopedSfxMode(LoopedSfxMode.Game);
	    soundManager.TransitSnapshot(1, "Level "+Number);
    }

    protected void StartLevelGameplay()
    {
        // Attaching sets the settings index to the opened count first, so CurrentDeskSettings on
        // the next line is the layout for the current key; the desk is played then paused, like
        // the puzzle.
        AttachToTheDesk();
        DeskController.Play(CurrentDeskSettings);
        DeskController.Pause();
        PrepareLevelIntroducingIfNeeded();
        SceneSingleton<GameScene>.Instance.UIManager.UpdateScore();
        SceneSingleton<GameScene>.Instance.UIManager.Door.Invoke();
    }

    /// <summary>
    /// While stones remain, _levelStones[_openedLevelStonesCount] is the stone being collected,
    /// e.g. 1 opened stone of 3 gives the second stone's id; after the last stone Nope is returned.
    /// </summary>
    public virtual IntroducingId GetObstacleIntroducingId() =>
        IsOpened ? IntroducingId.Nope : _levelStones[_openedLevelStonesCount].IntroducingId;

    private void DeskOnActivating(object sender, EventArgs eventArgs)
    {
        DisableButtons();
        DeskActivated(this, EventArgs.Empty);
        UpdateStonesAndStonePartsCount(false);
    }

    public virtual void DeskOnDeactivated(object sender, EventArgs eventArgs)
    {
        // State is refreshed before detaching; DetachFromTheDesk then removes every desk handler
        // and hides the desk object.
        UpdateStates();
        DetachFromTheDesk();
        DeskDeactivated(this, EventArgs.Empty);
    }

    private void DeskOnFilled(object sender, EventArgs eventArgs)
    {
        // Outcome of a full desk depends on the front closed stone: no parts yet gives the plain
        // game-over event, otherwise the pieces variant, using the first-time variant once and
        // then clearing its setting.
        var progress = _closedLevelStones[0].OpenedPartsCount;
        if (progress == 0)
            SceneSingleton<GameScene>.Instance.UIManager.GameOver.Invoke();
        else if (SceneSingleton<GameScene>.Instance.SettingsController.IsGameOverPiecesFirst)
        {
            SceneSingleton<GameScene>.Instance.UIManager.GameOverPiecesFirst.Invoke();
            SceneSingleton<GameScene>.Instance.SettingsController.IsGameOverPiecesFirst = false;
        }
        else
            SceneSingleton<GameScene>.Instance.UIManager.GameOverPieces.Invoke();
    }
    
	protected virtual void DeskOnMatched(DeskController deskController, DeskControllerMatchedEventArgs args)
    {
        // Score is added for every match; only matches carrying a key part go on to open a part of
        // the front closed stone.
        SceneSingleton<GameScene>.Instance.SettingsController.Score += args.Score;
        SceneSingleton<GameScene>.Instance.UIManager.UpdateScore();

        if (!args.HasKeyPart)
            return;

		var key = OpenCurrentKeyPart();
        // If that part finished the stone it moves to the opened buffer; otherwise only the
        // key-part UI event fires.
        var hasKey = key.IsOpened;

        if (hasKey)
            OnKeyCollected(key);
        else
            SceneSingleton<GameScene>.Instance.UIManager.KeyPart.Invoke();

        if (!args.IsSilently)
        {
            var soundId = hasKey ? "KeyCollected" : "KeyPieceCollected";
            SceneSingleton<GameScene>.Instance.SoundManager.PlaySound(soundId);
        }
    }

    protected virtual void OnKeyCollected(LevelStone key)
    {
        // The key passed from DeskOnMatched is the front closed stone, so it is appended to opened
        // and removed from the front of closed, keeping both in collection order.
        _openedLevelStones.AddLast(ref _openedLevelStonesCount, key);
        _closedLevelStones.RemoveFirst(ref _closedLevelStonesCount);

        // With the last stone collected the level opens; otherwise the next obstacle introduction,
        // or a tutorial, is prepared for the new key.
        if (IsOpened)
            OnLevelWillOpen();
        else 
        {
            PrepareObstacleIntroducingIfNeeded();
            SceneSingleton<GameScene>.Instance.UIManager.Key.Invoke();
        }
    }

    protected virtual void OnLevelWillOpen()
    {
	    LevelCompletedEvent.Invoke();
		// The next level's puzzle object is activated so it shows once this level completes.
		var nextLevel = SceneSingleton<GameScene>.Instance.LevelController.GetNextLevel();
        nextLevel.Puzzle.gameObject.SetActive( true );
    }

    protected LevelStone OpenCurrentKeyPart()
    {
        var key = _closedLevelStones[0];
        key.OpenPart();
        return key;
    }

    protected virtual void DeskOnRemoved(object sender, DeskControllerRemovedEventArgs deskControllerRemovedEventArgs)
    {
	    // A mismatch means a key was collected since the layout was chosen, so tile generation
	    // stops and the desk is cleared for the next level or the next key's layout. Example:
	    // index 1, a key completes making the opened count 2, and the next removal enters this
	    // branch.
	    if (_currentDeskSettingsIndex != _openedLevelStonesCount)
	    {
            deskControllerRemovedEventArgs.ShouldStopGeneratingNewTiles = true;

			if (IsOpened)
				OnCleanDeskForNewLevel();
			else
				OnCleanDeskForNewKey();
        }
    }

	protected virtual void OnCleanDeskForNewLevel()
	{
		// Score resets to zero for the next level; the settings index is not advanced here.
		SceneSingleton<GameScene>.Instance.SettingsController.Score = 0;
		CleanDeskIfReady();
	}

	protected virtual void OnCleanDeskForNewKey()
	{
		// Switches to the layout for the newly current key before cleaning, so the cleanup uses
		// it.
		_currentDeskSettingsIndex = _openedLevelStonesCount;
		CleanDeskIfReady();
	}

    /// <summary>
    /// Pauses the desk and counts as one of the two calls CleanDesk needs; two calls in total, from
    /// here or from CleanDesk directly, start the animated cleanup.
    /// </summary>
    protected void CleanDeskIfReady()
    {
        DeskController.Pause();

        if (!_isReadyForCleanDesk)
            _isReadyForCleanDesk = true;
        else
            CleanDesk();
    }
    
    private void DeskOnWillShow(DeskController deskController) { }

    private void DeskOnShown(DeskController deskController) { SceneSingleton<GameScene>.Instance.UIManager.TutorialController.RunTutorialForCurrentProgressIfNeeded(); }

    private void AttachToTheDesk()
    {
	    var controller = DeskController;
	    
        controller.gameObject.SetActive(true);
	    controller.Activating += DeskOnActivating;
	    controller.Deactivated += DeskOnDeactivated;
	    controller.Filled += DeskOnFilled;
	    controller.Matched += DeskOnMatched;
	    controller.Removed += DeskOnRemoved;
	    controller.WillShow += DeskOnWillShow;
	    controller.Shown += DeskOnShown;

	    _currentDeskSettingsIndex = _openedLevelStonesCount;
    }

    private void DetachFromTheDesk()
    {
	    var controller = DeskController;
	    
        controller.Activating -= DeskOnActivating;
        controller.Deactivated -= DeskOnDeactivated;
        controller.Filled -= DeskOnFilled;
        controller.Matched -= DeskOnMatched;
        controller.Removed -= DeskOnRemoved;
        controller.WillShow -= DeskOnWillShow;
        controller.Shown -= DeskOnShown;
        controller.gameObject.SetActive(false);
	}  
    
    protected virtual void UiManagerOnBackButtonClicked(object sender, EventArgs eventArgs)
    {
	    DeskController.Stop();
        Puzzle.Stop();
    }

    private void UiManagerOnPauseCloseButtonClicked(object sender, EventArgs eventArgs)
	{
		DeskController.Resume();
	}

	public void CleanDeskGameOver()
    { 
        SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("GameOverSadSound");
        // Plays the sad sound and runs the desk's game-over cleanup with the current key's layout
        // as a coroutine on this object.
        StartCoroutine(DeskController.GameOverCleanupWithAnimation(CurrentDeskSettings));
    }

    public void GameOverCloseKey()
    {
        // Closes the key in progress and refreshes the key UI without sound; nothing happens when
        // every stone is collected.
        if (_closedLevelStonesCount == 0)
            return;

        _closedLevelStones[0].Close();
        UpdateStonesAndStonePartsCount(false);
    }

    public void DisableButtons()
    {
	    PuzzleButton.gameObject.SetActive(false);
	    SetDoorButtonActive(false);
    }

    public void UpdateStates( bool updatePuzzleButton = true)
    {
        // Puzzle object and button show only while the puzzle is passing; the door shows only
        // after the puzzle is passed while stones remain; the level stays locked until the puzzle
        // starts passing.
        Puzzle.gameObject.SetActive(Puzzle.IsPassing);
        
        if( updatePuzzleButton )
            PuzzleButton.gameObject.SetActive(Puzzle.IsPassing);
        
        SetDoorButtonActive(IsOpening && Puzzle.IsPassed);
        IsPuzzleActive = Puzzle.IsPassing;
		IsLocked = !(IsOpening || IsOpened );
	}

    public virtual void SetDoorButtonActive(bool isActive) => DoorButton.gameObject.SetActive(isActive);

    public void HideCollectedKeys()
    { 
        GoToNextPuzzle();
    }

    /// <summary>
    /// Raises _levelCompleted, stops the desk, hides the next level's puzzle keys and moves the
    /// camera to the puzzle point indexed by this level's Number.
    /// </summary>
    private void GoToNextPuzzle()
    {
        InvokeUnityEvent(_levelCompleted);
        DeskController.Stop();
		var nextLevel = SceneSingleton<GameScene>.Instance.LevelController.GetNextLevel();
        nextLevel.Puzzle.HideKeys();
        SceneSingleton<GameScene>.Instance.CameraController.MoveTo(CameraController.PuzzlePoints[Number], false);
    }

    /// <summary>
    /// Parts already opened on the key in progress; it reads _closedLevelStones[0], so it needs at
    /// least one closed stone.
    /// </summary>
    public int GetCurrentKeyPartNumber() => _closedLevelStones[0].OpenedPartsCount;

    public virtual Transform GetDoorTransform() => DoorButton.transform;

	private void InvokeUnityEvent(UnityEvent evt)
	{
		if( evt != null)
			evt.Invoke();
	}

    /// <summary>
    /// Identifies a key part by stone index and part index; -1 in either field makes IsValid false.
    /// </summary>
    public struct KeyPartInfo
	{
		public int KeyNumber;
		public int PartNumber;
        public bool IsLastKey;
        public bool IsLastPart;
		public bool IsValid => KeyNumber >= 0 && PartNumber >= 0;

        public override string ToString() =>
            $"{nameof(KeyNumber)}={KeyNumber}; {nameof(PartNumber)}={PartNumber}; {nameof(IsLastKey)}={IsLastKey}; {nameof(IsLastPart)}={IsLastPart}";
    }
	
    /// <summary>
    /// Reports the most recently opened part. Example with 3 stones: nothing opened gives -1/-1,
    /// which is invalid; 1 stone opened and 2 parts on the next gives key 1, part 1; 1 stone opened
    /// and 0 parts on the next gives key 0 and its final part index; all opened gives the last
    /// stone's final part with both flags set.
    /// </summary>
    public KeyPartInfo GetLastCollectedKeyPartInfo()
    {
    	var keyPart = new KeyPartInfo();

        if (_closedLevelStonesCount == 0)
        {
            keyPart.KeyNumber = _openedLevelStonesCount - 1;
            keyPart.PartNumber = _openedLevelStones[keyPart.KeyNumber].TotalPartsCount - 1;
            keyPart.IsLastKey = true;
            keyPart.IsLastPart = true;
			return keyPart;
		}
		
        var currentKey = _closedLevelStones[0];
		var progress = currentKey.OpenedPartsCount;
        if (_openedLevelStonesCount == 0)
		{
			keyPart.KeyNumber = (progress == 0) ? -1 : 0;
			keyPart.PartNumber = progress - 1;
            keyPart.IsLastKey = false;
            keyPart.IsLastPart = false;
			return keyPart;
		}

		if (progress == 0)
		{
			keyPart.KeyNumber = _openedLevelStonesCount - 1;
	        keyPart.PartNumber = _openedLevelStones[keyPart.KeyNumber].TotalPartsCount - 1;
            keyPart.IsLastKey = false;
            keyPart.IsLastPart = true;
            return keyPart;
		}

		keyPart.KeyNumber = _openedLevelStonesCount;
		keyPart.PartNumber = progress - 1;
        keyPart.IsLastKey = _closedLevelStonesCount == 1;
        keyPart.IsLastPart = false;
		return keyPart;
	}

    /// <summary>
    /// Reports the part the next key-part match will open. Example: 1 of 3 stones opened and the
    /// next has 3 of 4 parts gives key 1, part 3, IsLastPart true, IsLastKey false; with all stones
    /// opened both numbers are -1.
    /// </summary>
    public KeyPartInfo GetExpectedKeyPartInfo()
    {
    	var keyPart = new KeyPartInfo();

        if (_closedLevelStonesCount == 0)
		{
			keyPart.KeyNumber = -1;
			keyPart.PartNumber = -1;
            keyPart.IsLastKey = false;
            keyPart.IsLastPart = false;
			return keyPart;
		}

        keyPart.KeyNumber = _openedLevelStonesCount;
        keyPart.IsLastKey = _closedLevelStonesCount == 1;
	
        var key = _closedLevelStones[0];
        keyPart.PartNumber = key.OpenedPartsCount;
        keyPart.IsLastPart = (keyPart.PartNumber + 1 == key.TotalPartsCount);
        return keyPart;
	}

	/// <summary>
	/// Before the puzzle is passed the puzzle's own progress is returned; a key index outside
	/// 0..Length-1, such as -1, falls back to the key in progress.
	/// </summary>
	public int Progress(bool isPuzzlePassed, int keyIndex, int keyPartIndex)
	{
        if (!isPuzzlePassed)
            return Puzzle.Progress;
        
        if (0 <= keyIndex && keyIndex < _levelStones.Length)
            return _levelStones[keyIndex].Progress(keyPartIndex);
        else
            return _closedLevelStones[0].Progress(keyPartIndex);
	}

	/// <summary>
	/// True if the puzzle or any stone, checked from the last stone down, reports the value as
	/// passing.
	/// </summary>
	public virtual bool IsPassingProgress(int progress)
	{
		if (Puzzle.IsPassingProgress(progress))
			return true;
		
		var i = _levelStones.Length;
		while(--i >= 0)
		{
			if (_levelStones[i].IsPassingProgress(progress))
                return true;
		}

		return false;
	}

    /// <summary>
    /// Each stone re-reads its progress first, so the opened/closed split is rebuilt from the
    /// stones' new IsOpened values before states refresh.
    /// </summary>
    public virtual void SyncGameProgressForTestImmediate()
	{
		var i = _levelStones.Length;
		while(--i >= 0)
			_levelStones[i].SyncGameProgressForTestImmediate();

		SetupOpenedAndClosedKeys();
		UpdateStates();
	}

	public void UpdateStatesForTestImmediate()
	{
		UpdateStonesAndStonePartsCount(false);

		// Only an active desk is touched. If its layout still matches the opened count, each
		// special-bonus tile is removed and re-placed with the same type at its cell position;
		// otherwise the layout switches to the current key and the desk is reset.
		if (DeskController.gameObject.activeSelf)
		{
			if (_currentDeskSettingsIndex == _openedLevelStonesCount)
			{
				var i = DeskController.Cells.Length;
				while(--i >= 0)
				{
					var cell = DeskController.Cells[i];
		            if ((cell.Tile == null) || (cell.Tile.Bonus != Bonus.Special))
		                continue;
            
		            var type = cell.Tile.Type;
					DeskController.RemoveTileImmediate(cell, true);
					var tile = DeskController.PlaceNewTile(cell, type, Bonus.Special, true);
                    tile.transform.localPosition = cell.transform.localPosition;
				}
			}
			else
			{
				_currentDeskSettingsIndex = _openedLevelStonesCount;
				DeskController.ResetImmediate(CurrentDeskSettings);
            }
		}
	}

	#region Introducing

	/// <summary>
	/// Preparation runs a chain: level intro for this Number, then obstacle intro for the key in
	/// progress, then tutorial, then none; the first that applies sets ExplanationUI and stops. The
	/// Run methods pass the next step as the callback that continues the chain.
	/// </summary>
	private void PrepareLevelIntroducingIfNeeded()
	{
		if (SceneSingleton<GameScene>.Instance.UIManager.IntroducingController.PrepareLevelIntroducingIfNeeded((IntroducingId) Number))
			SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI = ExplanationUI.Intro;
		else
			PrepareObstacleIntroducingIfNeeded();
	}

	public void RunLevelIntroducing()
	{
		SceneSingleton<GameScene>.Instance.UIManager.IntroducingController.RunLevelIntroducing(PrepareObstacleIntroducingIfNeeded);
	}

	protected void PrepareObstacleIntroducingIfNeeded()
	{
		if (SceneSingleton<GameScene>.Instance.UIManager.IntroducingController.PrepareObstacleIntroducingIfNeeded(GetObstacleIntroducingId()))
			SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI = ExplanationUI.Obstacle;
		else
			PrepareTutorialIfNeeded();
	}

    public void RunObstacleIntroducing()
    {
	    SceneSingleton<GameScene>.Instance.UIManager.IntroducingController.RunObstacleIntroducing(PrepareTutorialIfNeeded);
    }

    private void PrepareTutorialIfNeeded()
    {
        var tutorialController = SceneSingleton<GameScene>.Instance.UIManager.TutorialController;
        if (tutorialController.PrepareTutorialForCurrentProgressIfNeeded())
            SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI = ExplanationUI.Tutorial;
        else
            PrepareGameplayIfNeeded();
    }

    private void PrepareGameplayIfNeeded() { SceneSingleton<GameScene>.Instance.UIManager.ExplanationUI = ExplanationUI.None; }
    
    #endregion

    /// <summary>
    /// The first call only arms the flag; the second clears it and starts the animated desk cleanup
    /// with the current layout.
    /// </summary>
    public void CleanDesk()
    {
	    if (!_isReadyForCleanDesk)
		    _isReadyForCleanDesk = true;
	    else
	    {
		    _isReadyForCleanDesk = false;
		    StartCoroutine( DeskController.CleanupWithAnimation(CurrentDeskSettings));
	    }
    }

    /// <summary>
    /// Filters the loaded layouts down to those flagged for endless mode, keeping their order.
    /// </summary>
    public DeskSettings[] GetEndlessModeDeskSettings() =>
	    _deskSettings.Where(ds => ds.UseInEndlessMode).ToArray();

    /// <summary>
    /// Moves every opened stone back to the closed buffer, closing each. Popping from the end and
    /// inserting at the front keeps order: opened [A, B] with closed [C] becomes closed [A, B, C].
    /// </summary>
    protected void Close()
    {
	    while (_openedLevelStonesCount > 0)
	    {
            var key = _openedLevelStones[--_openedLevelStonesCount];
            key.Close();
            _closedLevelStones.AddFirst(ref _closedLevelStonesCount, key);
	    }
    }
    
    public void SelectDoor()
    {
	}

	public void DeselectDoor()
	{
	}
}
