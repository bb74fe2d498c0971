/*
 * Runs a square grid of cells on which tiles slide one step in a swipe or key direction, match,
 * explode, and are followed by a new tile flying in from the screen edge. Pointer input in
 * Input_Update drives StartMoving and UpdateMoving while dragging and FinishMoving on release, and
 * arrow keys call Move. Both paths fill MovingContexts through
 * InitializeTilesToMoveBySwipeOrKeyboard, which relinks cells and tiles at once; MoveTilesAnimated
 * then tweens the transforms and runs a stored AfterMoveAction when done. After a move, coroutines
 * remove matches, a new tile is placed or broken at the edge, and the desk pauses and raises
 * Filled when no free cell remains. In PlayPuzzle mode matching, new tiles and desk tilting are
 * skipped.
 */
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using Fentalia;
using Matching;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

// ReSharper disable once CheckNamespace
/// <summary>
/// Contains a game logic behind the desk.
/// </summary>
public class DeskController : MonoBehaviour
{
	/// <summary>
	/// Only PlayPuzzle is tested in this class, through IsPuzzleMode; any other value takes the
	/// match-and-refill path.
	/// </summary>
	public enum DeskControllerMode
	{
		MainGameplay,
		CreateStones,
		PlayPuzzle
	}

	/// <summary>
	/// Run by OnTilesMovingCompleted when a tween ends. Returning true ends the move sequence, so
	/// _isMovingAnimation is cleared; returning false means a coroutine or a follow-up tween still
	/// owns the desk and input stays blocked.
	/// </summary>
	private delegate bool AfterMoveAction();

	/// <summary>
	/// When set, Start calls Play(null), so play begins with no DeskSettings assigned.
	/// </summary>
	[SerializeField]
	private bool _autoStart;

	public DeskControllerMode Mode;
	public SettingsController Settings;

	/// <summary>
	/// Side length of the grid: SetupDeskObjects copies it into both _rows and _cols, so the desk
	/// is always square.
	/// </summary>
	[SerializeField]
    [FormerlySerializedAs("DeskSize")] [FormerlySerializedAs("_deskSize")]
    private int _deskSize;

	/// <summary>
	/// Range of random starting tiles, used by PlaceInitialTilesRandom when there are no desk
	/// settings or their RandomTilesCount has an Expectation of zero.
	/// </summary>
	[SerializeField]
	// ReSharper disable once InconsistentNaming
	private Fentalia.RangeInt _initialTilesCount = new Fentalia.RangeInt(5, 5);

	[Space]
    [Header("Prefabs")]
	public Cell CellPrefab;
	public TrapSkin TrapPrefab;
	public EnergySkin EnergyPrefab;
	public PortalInSkin PortalInPrefab;
	public PortalOutSkin PortalOutPrefab;

	/// <summary>
	/// Per-colour tile prefab pools; GetRandomTilePrefab picks one at random and switches to
	/// TileCleanPrefabs for every colour when the settings ask for clean tiles.
	/// </summary>
	[Space]
    public GameObject[] Tile1Prefabs;
	public GameObject[] Tile2Prefabs;
	public GameObject[] Tile3Prefabs;
	public GameObject[] TileCleanPrefabs;

	/// <summary>
	/// Key pools, used instead of the tile pools when the requested bonus is Special, with
	/// KeyCleanPrefabs standing in for all colours in clean mode.
	/// </summary>
	[Space]
    public GameObject[] Key1Prefabs;
	public GameObject[] Key2Prefabs;
	public GameObject[] Key3Prefabs;
	public GameObject[] KeyCleanPrefabs;

	/// <summary>
	/// Vertical and horizontal stones share OneDirectionStonePrefabs, while both sub-stone types
	/// return the single OneDirectionSubStonePrefab.
	/// </summary>
	[Space]
    public GameObject[] StonePrefabs;
	public GameObject[] BarrierStonePrefabs;
	public GameObject[] OneDirectionStonePrefabs;
	public GameObject OneDirectionSubStonePrefab;
    public GameObject[] PhantomStonePrefabs;
	public GameObject[] LizardStonePrefabs;

	/// <summary>
	/// Computes and shows the score for each match wave, given the cells, the matcher and the
	/// current streak.
	/// </summary>
	public ScoreController ScoreController;

	public event EventHandler Instantiated;
	public event EventHandler Destroyed;
	public event EventHandler Activating;
	public event EventHandler Deactivated;
	public event EventHandler Filled;
	public event EventHandler MoveStarted;
	/// <summary>
	/// Moved fires after tiles land and cells are updated, before any matching; Matched fires per
	/// match wave with index count, score and key flag; Removed fires once per sequence only when
	/// at least one tile was removed.
	/// </summary>
	public event EventHandlerSender<DeskController> Moved;
	public event Fentalia.EventHandler<DeskController, DeskControllerMatchedEventArgs> Matched;
	public event Fentalia.EventHandler<DeskController, DeskControllerRemovedEventArgs> Removed;
	public event EventHandlerSender<DeskController> WillShow;
	public event EventHandlerSender<DeskController> Shown;

	// ReSharper disable once InconsistentNaming
	public bool IsPlaying { get; private set; }
	// ReSharper disable once InconsistentNaming
	public bool IsPaused { get; private set; }
	/// <summary>
	/// The single test that separates puzzle behaviour from the match-and-refill game throughout
	/// this class.
	/// </summary>
	private bool IsPuzzleMode { get { return Mode == DeskControllerMode.PlayPuzzle; } }

	/// <summary>
	/// ReturnTileTreshold is the fraction of CellSize a drag must exceed on release to complete the
	/// move: with 0.33 and a cell size of 1, the squared drag length must be above 0.1089,
	/// otherwise tiles spring back.
	/// </summary>
	[Space]
	public float ReturnTileTreshold = 0.33f;
    /// <summary>
    /// Speed handed to iTween for player moves and for springing tiles back after a normal drag.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("MoveSpeed")]
    [FormerlySerializedAs("_moveSpeed")]
    private float _moveSpeed = 2f;
    /// <summary>
    /// Speed of a new tile that finds the entry edge full and flies to its break point.
    /// </summary>
    [SerializeField]
    private float _breakSpeed = 6f;
    /// <summary>
    /// Speed of a new tile flying in from the screen edge to its chosen cell.
    /// </summary>
    [SerializeField]
    [FormerlySerializedAs("MoveFromBordersSpeed")]
    [FormerlySerializedAs("_moveFromBordersSpeed")]
    private float _moveFromBordersSpeed = 3f;
    /// <summary>
    /// Offset subtracted from the camera's z in desk space to get the depth where keys wait before
    /// appearing and where HideDesk sends objects.
    /// </summary>
    [SerializeField]
    private float _showDeskTilesBehindCameraZ = 0.5f;
    [SerializeField]
    private iTween.EaseType _moveEase = iTween.EaseType.easeOutQuad;
    [SerializeField]
    private iTween.EaseType _breakEase = iTween.EaseType.linear;
    [SerializeField]
    private iTween.EaseType _moveFromBordersEase = iTween.EaseType.easeInOutQuad;

    /// <summary>
    /// Current Desk Rows count
    /// </summary>
    public int Rows
    {
        get { return _rows; }
    }

    /// <summary>
    /// Current Desk Cols count
    /// </summary>
    public int Cols
    {
        get { return _cols; }
    }

    /// <summary>
    /// Current count of all Desk Cells (Rows * Cols)
    /// </summary>
    public int Count
    {
        get { return _count; }
    }

    /// <summary>
    /// Current direction of moving Tiles
    /// </summary>
    [NonSerialized]
    public MoveDirection MoveDirection;

    /// <summary>
    /// Current opposite move direction
    /// </summary>
    public MoveDirection OppositeMoveDirection
    {
        get
        {
            switch (MoveDirection)
            {
                case MoveDirection.Up:
                    return MoveDirection.Down;
                case MoveDirection.Right:
                    return MoveDirection.Left;
                case MoveDirection.Down:
                    return MoveDirection.Up;
                case MoveDirection.Left:
                    return MoveDirection.Right;
                // None, or any value not listed, maps to itself.
                default:
                    return MoveDirection;
            }
        }
    }

    /// <summary>
    /// Row-major: index = row * Cols + col, with row 0 at the top because CreateDeskCells places
    /// rows at decreasing y.
    /// </summary>
    [NonSerialized]
    public Cell[] Cells;
    /// <summary>
    /// Tiles placed through AddTileToCell with assignTile set, plus portal clones; the waste tile
    /// of a failed placement is never added.
    /// </summary>
    [NonSerialized]
    public List<Tile> Tiles;
    [NonSerialized]
    public Transform TilesTransform;
    [NonSerialized]
    public Transform CellsTransform;

    private Transform _transform;
    /// <summary>
    /// Colour of the tile that enters after the next move; PlaceTilesAfterMove uses it and
    /// GenerateNextTileType replaces it only after a successful placement.
    /// </summary>
    private TileType _nextTileType = TileType.First;
    /// <summary>
    /// Pool for GenerateNextTileType; only the first _allowedTileTypesCount entries are drawn from.
    /// </summary>
    private TileType[] _allowedTileTypes = {TileType.First, TileType.Second, TileType.Third};
    private int _allowedTileTypesCount = 3;
    /// <summary>
    /// Running counter appended to each tile GameObject's name; ResetStates sets it back to zero.
    /// </summary>
    private int _tileNumber;

    /// <summary>
    /// Sized to the cell count in SetupDeskObjects; entries below MovingContextsCount describe the
    /// tiles of the current animation and are overwritten by every new move.
    /// </summary>
    public MoveTileContext[] MovingContexts;
    public int MovingContextsCount;
    /// <summary>
    /// Set by MoveTilesAnimated and run once the tween completes.
    /// </summary>
    private AfterMoveAction _afterTilesMovingAction;
    /// <summary>
    /// Clamped drag offset that UpdateTilesPosition adds to each moving tile's SrcPos.
    /// </summary>
    private Vector3 _movingVector;
    /// <summary>
    /// Cells[1] minus Cells[_cols], which is one column right and one row up; on a grid from
    /// CreateDeskCells with CellSize 1 it is (1, 1, 0) and caps the drag at one cell.
    /// </summary>
    private Vector3 _neigbourCellsDeltaLocalPosition;
    /// <summary>
    /// True while a drag has moved tiles, so Update keeps pushing the move distance to the cells.
    /// </summary>
    private bool _isMovingInput;
    /// <summary>
    /// True while a tween or its follow-up owns the desk; Move, StartMoving and UpdateMoving ignore
    /// input meanwhile.
    /// </summary>
    private bool _isMovingAnimation;
    /// <summary>
    /// True during a match wave's delayed removals, blocking input in the same way.
    /// </summary>
    private bool _isRemovingMatchingTiles;

    [SerializeField]
    private NextTileController _nextTileController;
    [SerializeField]
    private bool _generateNextTileOrdered;
    /// <summary>
    /// Indexed by BorderType and used to give key tiles a border chosen by the desk settings.
    /// </summary>
    [SerializeField]
    [EnumArray(typeof(BorderType), IsLastElementMeansCount = true)]
    private TileBorder.EnumArray _tileBorderPrefabs;

    /// <summary>
    /// Volume of this source eases toward the current move distance while any tile shows a match
    /// highlight, and toward zero otherwise.
    /// </summary>
    [SerializeField]
    private AudioSource _highlightAudioSource;
    [SerializeField]
    private float _highlightAudioVelocity = 0.75f;

    private Camera _mainCamera;
    private Transform _mainCameraTransform;
    /// <summary>
    /// Per-direction reorderings of the grid built by InitCellsAlongDirections, with their row and
    /// column counts in _mdRows and _mdCols.
    /// </summary>
    private Cell[][] _mdCells;
    private int[] _mdRows;
    private int[] _mdCols;
    /// <summary>
    /// Edge cells per direction into which a new tile may enter, and the points just outside them
    /// where a blocked tile breaks.
    /// </summary>
    private Cell[][] _cellsToAddNewTile;
    private Vector3[][] _positionsToBreakNewTile;
    private int _cols, _rows, _count;

    [SerializeField]
	private UnityEvent _combo;

    [SerializeField]
    // ReSharper disable once InconsistentNaming
    public bool UseScaleInPortals;

    private Matcher _matcher;
    /// <summary>
    /// Probe tile put into candidate cells by PlaceTileAfterMove to count the matches a new tile
    /// would cause; it is never added to Tiles.
    /// </summary>
    private Tile _fakeInvisibleTile;
    private Vector3[] _forcesToBreakNewTile;
    /// <summary>
    /// Scratch cell list sized to the cell count; GetEmptyCellsToTempBuffer and the cleanup
    /// ordering both overwrite it from the start.
    /// </summary>
    private Cell[] _tempCellsBuffer;
    private int _tempCellsBufferCount;
    /// <summary>
    /// Consecutive moves with a match: each wave increments it before scoring, and a move without a
    /// match resets it to zero.
    /// </summary>
    private int _matchesStreak;

	private DeskSettings _deskSettings;

	/// <summary>
	/// Bit mask tested against 1 &lt;&lt; direction in InitializeTilesToMoveBySwipeOrKeyboard; the
	/// SetCan* methods switch it.
	/// </summary>
	private MoveDirectionPolicy _moveDirectionPolicy = MoveDirectionPolicy.All;
	/// <summary>
	/// Last move distance pushed to the cells, so UpdateInputMoveDistance only notifies them on
	/// change.
	/// </summary>
	private float _moveDistance;
	/// <summary>
	/// Set when a puzzle move has nothing to move: the keys nudge part of a cell and then spring
	/// back.
	/// </summary>
	private bool _isNoMove;

	[NonSerialized]
	public PortalInSkin MyPortalInSkin;
	[NonSerialized]
	public PortalOutSkin MyPortalOutSkin;
	private readonly StringBuilder _stringBuilder = new StringBuilder();
	/// <summary>
	/// Pending tutorial highlight request, applied to matching tiles when the next tween completes
	/// and then cleared.
	/// </summary>
	private BitArray _tutorialHighlightTileTypes;

	[Space]
    [Header("Debug Settings")]
    [Tooltip("If enabled press '[' to undo and ']' to redo")]
    [SerializeField]
    private bool _allowUndo;

	/// <summary>
	/// Transforms and camera are cached before SetupDeskObjects, which needs CellsTransform and
	/// TilesTransform; _mainCamera.transform is read at once, so a main camera must be present.
	/// </summary>
	private void Awake()
	{
        _transform = transform;
		TilesTransform = transform.Find("Tiles");
		CellsTransform = transform.Find("Cells");
		Tiles = new List<Tile>();

        _mainCamera = Camera.main;
        _mainCameraTransform = _mainCamera.transform;

        SetupDeskObjects();
	}

	/// <summary>
	/// Instantiated is raised from Start, after Awake has built the cell tables.
	/// </summary>
	private void Start()
	{
		EventTools.Notify(Instantiated, this);

		if (_autoStart)
		{
			Play(null);
		}
	}

    /// <summary>
    /// Input is switched off before Destroyed is raised.
    /// </summary>
    private void OnDestroy()
    {
        Input_OnDestroy();
		EventTools.Notify(Destroyed, this);
    }

    /// <summary>
    /// The index tables are built in dependency order: SetupCellsIndices sets Row and Col read by
    /// the Down ordering, and InitPositionsToBreakNewTile reads the edges from
    /// InitCellsToAddNewTile.
    /// </summary>
    private void SetupDeskObjects()
    {
        _rows = _cols = _deskSize;

        // Existing Cell children are reused; SetupCellsIndices then treats them as _rows * _cols
        // cells in row-major order.
        Cells = CellsTransform.GetComponentsInChildren<Cell>(true);
        if (Cells.IsNullOrEmpty())
        {
            CreateDeskCells();
        }
        _count = Cells.Length;
        _tempCellsBuffer = new Cell[_count];
        _tempCellsBufferCount = 0;

        MovingContexts = new MoveTileContext[_count];
        MovingContextsCount = 0;

        SetupCellsIndices();
        InitCellsAlongDirections();
        InitCellsToAddNewTile();
        InitPositionsToBreakNewTile();
        SetupNeigbourCellsDeltaLocalPosition();

		_matcher = new Matcher(this);

        // Puzzle desks stop here without the probe tile, as they never run PlaceTileAfterMove.
        if (IsPuzzleMode)
        {
            return;
        }

        var fakeGo = new GameObject("Fake Invisible Tile");
        fakeGo.transform.SetParent(TilesTransform, false);
        _fakeInvisibleTile = fakeGo.AddComponent<Tile>();
    }

	/// <summary>
	/// Centres the grid on the local origin: for size 3 and CellSize 1, addX is -1 and addY is 1,
	/// so cell (0,0) sits at (-1, 1) and cell (2,2) at (1, -1).
	/// </summary>
	public void CreateDeskCells()
	{
		Cells = new Cell[_rows * _cols];

		float addX = -0.5f * (Settings.CellSize * (_cols - 1));
		float addY = 0.5f * (Settings.CellSize * (_rows - 1));
		for (int row = 0; row < _rows; row++)
		{
			float y = addY - row * Settings.CellSize;
			for (int col = 0; col < _cols; col++)
			{
				Cell cell = Instantiate(CellPrefab, CellsTransform, false);
				Cells[row * _cols + col] = cell;
				cell.transform.localPosition = new Vector3(addX + col * Settings.CellSize, y, 0f);
			}
		}
	}

	/// <summary>
	/// Walks Cells in array order, so Index equals row * _cols + col for each cell.
	/// </summary>
	private void SetupCellsIndices()
	{
		int index = 0;
		for (int row = 0; row < _rows; row++)
		{
			for (int col = 0; col < _cols; col++)
			{
				Cell cell = Cells[index];
				cell.Row = row;
				cell.Col = col;
				cell.Index = index;
                cell.MyDesk = this;
				index++;
			}
		}
	}

    private void SetupNeigbourCellsDeltaLocalPosition()
    {
        _neigbourCellsDeltaLocalPosition = Cells[1].transform.localPosition - Cells[_cols].transform.localPosition;
    }

	/// <summary>
	/// Returns empty cells in array order, as judged by Cell.IsEmpty.
	/// </summary>
	private IList<Cell> GetEmptyCells()
	{
		var result = new List<Cell>(Cells.Length);
		for (int i = 0, l = Cells.Length; i < l; ++i)
		{
			Cell cell = Cells[i];
			if (cell.IsEmpty)
			{
				result.Add(cell);
			}
		}

		return result;
	}

	/// <summary>
	/// Keyboard path: starts and completes a move in one call with no drag phase, and is ignored
	/// while another move, tween or removal is under way.
	/// </summary>
	public void Move(MoveDirection direction)
	{
        if (MoveDirection != MoveDirection.None || _isMovingAnimation || _isRemovingMatchingTiles || direction == MoveDirection.None)
        {
            return;
        }

        // Fails when the move policy forbids this direction.
        if(!InitializeTilesToMoveBySwipeOrKeyboard(direction))
        {
            return;
        }

        DoMove();
	}

	/// <summary>
	/// Called on pointer release: completes the move if the drag passed the threshold, otherwise
	/// springs the tiles back.
	/// </summary>
	public void FinishMoving()
	{
        if (_isMovingAnimation || _isRemovingMatchingTiles || MoveDirection == MoveDirection.None)
        {
            return;
        }

        if (NeedFinishMove())
        {
            DoMove();
        }
        else
        {
            ReturnTiles();
        }
    }

    /// <summary>
    /// Curve animations of tiles bound for a trap are stopped first, then the tiles tween to their
    /// new cells and the tilted desk eases back level.
    /// </summary>
    private void DoMove()
    {
        StopCurveAnimationsOfTilesGoingToPliers();
        MoveTilesAnimated(AfterMove, _moveEase, _moveSpeed);
        RotateDeskBack();
    }

    /// <summary>
    /// Compares squared lengths to avoid a square root: CellSize 1 and threshold 0.33 give a limit
    /// of 0.1089, so a drag of 0.4 (0.16) completes the move.
    /// </summary>
    private bool NeedFinishMove()
    {
        float max = Settings.CellSize * ReturnTileTreshold;
        return _movingVector.sqrMagnitude > max * max;
    }

	/// <summary>
	/// With no contexts only the direction is reset; otherwise the tiles tween back and their cell
	/// links are restored afterwards.
	/// </summary>
	public void ReturnTiles()
	{
        if (MovingContextsCount == 0)
        {
			ResetMoveDirection();
            return;
        }

		iTween.EaseType ease;
		float speed;
        
        // A puzzle nudge returns with the gameplay no-move speed and ease rather than the normal
        // move values.
        if (_isNoMove)
        {
			speed = SceneSingleton<GameScene>.Instance.GameplaySettings.NoMoveSpeed;
			ease = SceneSingleton<GameScene>.Instance.GameplaySettings.NoMoveEase;
        }
		else
        {
			speed = _moveSpeed;
			ease = _moveEase;
		}
        
		MoveTilesAnimated(() =>
		{
			// A teleport started with the move is cancelled and the clone placed at the out portal
			// is destroyed; false keeps the out portal's cell type.
			if (MyPortalInSkin != null && MyPortalInSkin.IsTeleporting)
			{
				MyPortalInSkin.CancelTelepot();
				RemoveTileImmediate(MyPortalOutSkin.Cell, false);
			}

			// Walking backwards clears each destination before refilling its source, so when a
			// later context's destination is an earlier context's source, the restored tile is not
			// wiped afterwards.
			for (int i = MovingContextsCount; --i >= 0; )
			{
				MoveTileContext context = MovingContexts[i];
				context.DstCell.SetTile(null, true, false);
				context.SrcCell.SetTile(context.Tile, true, false);
			}

			ResetMoveDirection();
			return true;
		}, ease, speed, AnimationDirection.Backward);
	}

	/// <summary>
	/// Returns false in the match path so input stays blocked while the removal coroutine and the
	/// new tile's tween run.
	/// </summary>
	private bool AfterMove()
	{
		// A blocked puzzle key press nudged the keys forward: they spring back as a blocked swipe does.
		if (_isNoMove)
		{
			ReturnTiles();
			return false;
		}

		// Cells settle first, then tile skins react, then listeners hear Moved, all before matches
		// are removed.
		CellsAfterMove();
		ProcessTilesAfterMove();
		Moved.Notify(this);
        
        if (IsPuzzleMode)
        {
            ResetMoveDirection();
            return true;
        }

        StartCoroutine(RemoveMatchingTilesAndPlaceNewAfterMove());
        return false;
    }

    private void CellsAfterMove(bool isSilent = false)
    {
        foreach (Cell cell in Cells)
        {
		    // A teleport that finished leaves the original tile in the in-portal cell; it is
		    // dropped from Tiles and unlinked, since its clone already sits at the out portal.
		    if (cell.Type == CellType.PortalIn && MyPortalInSkin.IsTeleporting)
		    {
			    MyPortalInSkin.EndTelepot();
				Tiles.Remove(cell.Tile);
				cell.SetTile(null, false, false);
		    }

            cell.AfterMove(isSilent);
        }
    }

    /// <summary>
    /// Gives each tile skin a reaction after the move; the only reaction handled is a jump to a
    /// random empty cell, done instantly without a tween.
    /// </summary>
    private void ProcessTilesAfterMove()
	{
        for (int i = Tiles.Count; --i >= 0; )
        {
            Tile tile = Tiles[i];
            if (tile.Skin == null)
            {
                continue;
            }

            AfterMoveResult result = tile.Skin.AfterMove();

            switch (result)
            {
                case AfterMoveResult.MoveToEmptyCell:
                    GetEmptyCellsToTempBuffer();
                    if (_tempCellsBufferCount > 0)
                    {
                        Cell cell = _tempCellsBuffer[UnityEngine.Random.Range(0, _tempCellsBufferCount)];
                        tile.Cell.SetTile(null, false, false);
                        cell.SetTile(tile, false, false);
                        tile.transform.localPosition = cell.transform.localPosition;
                    }
                    break;
            }
        }
    }

	/// <summary>
	/// ShouldStopGeneratingNewTiles is read after Removed has been raised with the same args, so a
	/// handler of Removed can stop the new tile for this move.
	/// </summary>
	private IEnumerator RemoveMatchingTilesAndPlaceNewAfterMove()
    {
        var deskControllerRemovedEventArgs = new DeskControllerRemovedEventArgs();
        yield return RemoveMatchingTiles(deskControllerRemovedEventArgs);

        if (deskControllerRemovedEventArgs.TilesCount != 0)
        {
			Removed.Notify(this, deskControllerRemovedEventArgs);
        }

        if ( deskControllerRemovedEventArgs.ShouldStopGeneratingNewTiles )
        {
            ResetMoveDirection();
        }
        else
        {
            PlaceNewTilesAfterMove();
        }
    }

	/// <summary>
	/// Works from the scan CalculateMatch made when the move began, after the cell links had
	/// already been updated. With no match it plays the move sound, resets the streak and only
	/// ticks key counters.
	/// </summary>
	private IEnumerator RemoveMatchingTiles(DeskControllerRemovedEventArgs deskControllerRemovedEventArgs)
    {
        if (!_matcher.HasMatches)
        {
            SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("Move");
            _matchesStreak = 0;
            SceneSingleton<GameScene>.Instance.DeskEvents.TilesMoved.Invoke();

            AnnihilateKeyIfNeeded();
            yield break;
        }

		switch (_matcher.CommonMatchType)
		{
			case MatchType.Three:
				SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("Match");
				break;
			case MatchType.Four:
			case MatchType.Five:
			case MatchType.Combo:
				SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("ComboMatch");
				break;
		}

        // Set before scoring and cleared only after every delayed removal, so the keys and drags
        // stay ignored throughout the wave.
        _isRemovingMatchingTiles = true;
        if ( _matcher.CommonMatchType == MatchType.Combo )
        {
            _combo.Invoke();
        }

        // The streak is incremented before scoring: the first matching move scores with 1, a
        // second consecutive one with 2.
        int score = ScoreController.ShowScoreForMatchedTiles(Cells, _matcher, ++_matchesStreak);
		Matched.Notify(this, new DeskControllerMatchedEventArgs(_matcher.IndicesCount, score, _matcher.HasKeyPart));

        yield return RemoveMatchingTiles();

        // Totals accumulate on the shared args across waves.
        deskControllerRemovedEventArgs.TilesCount += _matcher.IndicesCount;
        deskControllerRemovedEventArgs.HasKeyPart |= _matcher.HasKeyPart;
		
        AnnihilateKeyIfNeeded();
        _isRemovingMatchingTiles = false;
    }

    /// <summary>
    /// Runs once per move or match wave. When the annihilation setting is positive, each key counts
    /// down and leaves the desk at zero or below: a key with a counter of 2 survives the first call
    /// and explodes on the second.
    /// </summary>
    private void AnnihilateKeyIfNeeded()
    {
        if (SceneSingleton<GameScene>.Instance.GameplaySettings.AnnihilationCounter > 0)
        {
            for (int i = Tiles.Count; --i >= 0; )
            {
                var tile = Tiles[i];
                if (tile.Bonus == Bonus.Special && --tile.AnnihilationCounter <= 0)
                {
                    ClearCellTile(tile.Cell);
                    tile.RegularExplode(_matcher.HasFigures, false);
                }
            }
        }
    }

    /// <summary>
    /// The first matched tile explodes at once and each further one after RegularTilesDelay: three
    /// tiles with a delay of 0.1 finish 0.2 seconds after the first.
    /// </summary>
    private IEnumerator RemoveMatchingTiles()
	{
        RemoveTileWithExplosion(Cells[_matcher.Indices[0]].Tile);

        for (int i = 1; i < _matcher.IndicesCount; i++)
        {
            yield return new WaitForSeconds(SceneSingleton<GameScene>.Instance.GameplaySettings.RegularTilesDelay);
            RemoveTileWithExplosion(Cells[_matcher.Indices[i]].Tile);
        }
    }

    /// <summary>
    /// A tile with ice loses one layer instead of exploding and stays on its cell.
    /// </summary>
    private void RemoveTileWithExplosion(Tile tile)
    {
        if (tile.IceCounter > 0)
        {
            tile.IceCounter--;
        }
        else
        {
            tile.RegularExplode(_matcher.HasFigures, true);
            Tiles.Remove(tile);
            if (tile.Cell != null)
            {
                tile.Cell.SetTile(null, false, true);
            }
        }
    }

    /// <summary>
    /// An empty desk is refilled at random; otherwise the layout is saved and a new next colour
    /// drawn only when the tile actually landed, so after a broken tile the same colour comes
    /// again.
    /// </summary>
    private void PlaceNewTilesAfterMove()
    {
		bool firstTile = Tiles.Count == 0;
	    if (PlaceTilesAfterMove(firstTile))
	    {
            SceneSingleton<GameScene>.Instance.SettingsController.SaveTileMap(GetPersistentDeskSettings());
            GenerateNextTileType();
	    }
    }

	/// <summary>
	/// Ends a move: clears the tween and input flags and the direction, which is what Move and
	/// StartMoving wait for.
	/// </summary>
	private void ResetMoveDirection()
	{
		_isMovingAnimation = false;
        _isMovingInput = false;
        _moveDistance = 0;
		MoveDirection = MoveDirection.None;
	}

	/// <summary>
	/// Returns null for positions outside the grid, which CheckCell and GetCellTo rely on at the
	/// edges.
	/// </summary>
	private Cell GetCell(int row, int col)
	{
		if (0 <= row && row < _rows && 0 <= col && col < _cols)
		{
			return Cells[_cols * row + col];
		}

		return null;
	}

	/// <summary>
	/// Destroys the tile's GameObject at once, without any explosion, and by default also resets
	/// the cell type.
	/// </summary>
	public bool RemoveTileImmediate(Cell cell, bool clearCellType = true)
	{
        if (clearCellType)
		{
			cell.Type = CellType.None;
        }

		if (cell.Tile == null)
		{
			return false;
		}

		Tiles.Remove(cell.Tile);
		Destroy(cell.Tile.gameObject);
		cell.SetTile(null, false, false);
		return true;
	}

	/// <summary>
	/// Returns true also when a move is already in progress, so the drag keeps following the
	/// pointer.
	/// </summary>
	public bool StartMoving(MoveDirection direction)
    {
	    if ( _isMovingAnimation || _isRemovingMatchingTiles )
	    {
	        return false;
	    }

        if (MoveDirection == MoveDirection.None)
        {
            if (direction == MoveDirection.None)
            {
                return false;
            }

            if (!InitializeTilesToMoveBySwipeOrKeyboard(direction))
            {
                return false;
            }
        }

        return true;
	}

    /// <summary>
    /// Ignored during tweens and match removals; otherwise the drag offset is clamped, applied to
    /// the tiles and reflected in the desk tilt.
    /// </summary>
    public void UpdateMoving(Vector3 delta)
    {
        if (_isMovingAnimation || _isRemovingMatchingTiles)
        {
            return;
        }

        UpdateMovingVector(delta);
        UpdateTilesPosition();
        UpdateDeskRotation();
    }

    /// <summary>
    /// Tilts the desk with the drag: an offset of 0.5 on y gives 20 degrees around x, and the clamp
    /// in UpdateMovingVector keeps it at 40 when a cell is one unit wide.
    /// </summary>
    private void UpdateDeskRotation()
    {
        if (IsPuzzleMode)
        {
            return;
        }

        float maxAngle = 40;
        _transform.localEulerAngles = new Vector3(_movingVector.y * maxAngle, -_movingVector.x * maxAngle, 0);
    }

    private void RotateDeskBack()
    {
        if (IsPuzzleMode)
        {
            return;
        }

        // Eases the rotation back to zero over 0.2 seconds in local space.
        var hash = iTween.Hash("islocal", true, "time", 0.2f, "rotation", Vector3.zero, "easetype", iTween.EaseType.easeOutQuad);
        iTween.RotateTo(gameObject, hash);
    }

    /// <summary>
    /// Only tiles bound for a trap cell whose type the trap catches are affected, so their curve
    /// animation does not fight the move tween.
    /// </summary>
    private void StopCurveAnimationsOfTilesGoingToPliers()
    {
        for (int i = MovingContextsCount; --i >= 0; )
        {
            MoveTileContext context = MovingContexts[i];
            if (context.DstCell.Type == CellType.Trap && Cell.IsTrapCatchingTileType(context.Tile.Type))
            {
                MainGameplayTileSkin tileSkin = context.Tile.Skin;
                if (tileSkin != null)
                {
                    tileSkin.StopCurveAnimations();
                }
            }
        }
    }

	/// <summary>
	/// Relinks tiles to their destination cells straight away and records each move in
	/// MovingContexts; the transforms follow later through the drag or a tween.
	/// </summary>
	private bool InitializeTilesToMoveBySwipeOrKeyboard(MoveDirection moveDirection)
    {
        // Fails when the policy lacks the bit for this direction, before any state is touched.
        if (((int)_moveDirectionPolicy & (1 << (int)moveDirection)) == 0)
        {
            return false;
        }

        MovingContextsCount = 0;
        _isNoMove = false;
	    MoveDirection = moveDirection;

        var oppositeMoveDirection = OppositeMoveDirection;

        // The cells are read in the opposite direction's ordering, whose row 0 lies on the edge
        // the tiles move toward, so a single column routine serves all four directions.
        var oppositeRows = _mdRows[(int)oppositeMoveDirection];
        var oppositeCols = _mdCols[(int)oppositeMoveDirection];
        var oppositeCells = _mdCells[(int)oppositeMoveDirection];

        // Each tile moves at most one cell, and a cell vacated by one tile can take the tile
        // behind it in the same pass, so a full line of tiles shifts together.
        for (var col = 0; col < oppositeCols; col++)
        {
            DoThreesMoveInColumn(oppositeCells, oppositeCols, col, 0, oppositeRows - 1);
        }

        // A tile on the in portal is cloned onto an empty out portal and the teleport starts; the
        // original stays linked until CellsAfterMove or ReturnTiles resolves it.
        if (MyPortalInSkin != null && MyPortalInSkin.Cell.Tile != null && MyPortalOutSkin.Cell.Tile == null)
        {
            var portalInTile = MyPortalInSkin.Cell.Tile.Clone();
            portalInTile.MyTransform.localPosition = MyPortalOutSkin.Cell.MyTransform.localPosition;
            Tiles.Add(portalInTile);

            MyPortalOutSkin.Cell.SetTile(portalInTile, false, false);

            MyPortalInSkin.StartTeleport();
        }

        // A puzzle move with nothing able to move becomes a nudge that later springs back.
        if (IsPuzzleMode && MovingContextsCount == 0)
        {
            DoPuzzleNoMove(oppositeCells, oppositeRows, oppositeCols);
        }

        // Only a move with tiles in motion feeds move distances to the cells.
        _isMovingInput = MovingContextsCount > 0;
        // Scans the relinked grid now, so matches are known and can be highlighted during the drag
        // and reused by RemoveMatchingTiles.
        CalculateMatch();

        _matcher.ScanBorder(true);

        for (int i = 0; i < _count; i++)
        {
            Cell cell = Cells[i];
            cell.DontCatchMatchingTiles();
        }

        MoveStarted.Notify(this);

        return true;
    }
	
    /// <summary>
    /// Uses the flat index row * cols + col of the reordered array; prev is the cell one step
    /// closer to the target edge and becomes the current cell after each step.
    /// </summary>
    private void DoThreesMoveInColumn(Cell[] cells, int cols, int col, int start, int end)
    {
        if (start >= end)
        {
            return;
        }

        Cell prev = cells[start*cols + col];

        for (int row = start + 1; row <= end; row++)
        {
            Cell cell = cells[row*cols + col];
            // A tile moves only when it can move in this direction and the cell ahead accepts it.
            if (cell.Tile != null && cell.HasMoveableTile(MoveDirection) && prev.CanAcceptTile)
            {
                MovingContexts[MovingContextsCount++] = new MoveTileContext
                {
	                Tile = cell.Tile,
					SrcPos = cell.transform.localPosition,
					DstPos = prev.transform.localPosition,
					SrcCell = cell,
	                DstCell = prev
                };

                prev.SetTile(cell.Tile, false, false);
                cell.SetTile(null, false, false);
            }

            prev = cell;
        }
    }

    /// <summary>
    /// Each tile except those on the target edge gets a context whose source and destination cell
    /// are the same, so no link changes. The tween target lies part of the way toward the next
    /// cell: with a coefficient of 0.2 and a one-unit cell, a tile shifts 0.2.
    /// </summary>
    private void DoPuzzleNoMove(Cell[] cells, int rows, int cols)
    {
        _isNoMove = true;
        for (int col = 0; col < cols; col++)
        {
            Cell prev = cells[col];

            for (int row = 1; row < rows; row++)
            {
                Cell cell = cells[row * cols + col];
                if (cell.Tile != null)
                {
                    var src = cell.transform.localPosition;
                    var dst = src + (prev.transform.localPosition - src) * SceneSingleton<GameScene>.Instance.GameplaySettings.NoMoveCoefficient;

                    MovingContexts[MovingContextsCount++] = new MoveTileContext
                    {
                        Tile = cell.Tile,
                        SrcPos = src,
                        DstPos = dst,
                        SrcCell = cell,
                        DstCell = cell
                    };
                }

                prev = cell;
            }
        }
    }

    /// <summary>
    /// Puzzle mode never matches, so it reports false without scanning.
    /// </summary>
    private bool CalculateMatch()
	{
        if (IsPuzzleMode)
        {
            return false;
        }

		_matcher.Scan();
		return _matcher.HasMatches;
	}

	/// <summary>
	/// Sets each moving tile directly from its source plus the clamped offset, so the tiles track
	/// the pointer without a tween.
	/// </summary>
	private void UpdateTilesPosition()
	{
        for (int i = MovingContextsCount; --i >= 0; )
        {
            MoveTileContext context = MovingContexts[i];
            context.Tile.transform.localPosition = context.SrcPos + _movingVector;
        }
    }

    /// <summary>
    /// Keeps the drag on the move axis and between zero and one cell, scaled by the no-move
    /// coefficient for a puzzle nudge. Moving Right with a one-unit cell, a delta.x of 1.4 gives 1
    /// and -0.3 gives 0.
    /// </summary>
    private void UpdateMovingVector(Vector3 delta)
    {
        float coeff = _isNoMove ? SceneSingleton<GameScene>.Instance.GameplaySettings.NoMoveCoefficient : 1f;

		switch (MoveDirection)
        {
	        case MoveDirection.Up:
                _movingVector.x = 0;
                if (delta.y < 0)
                {
                    _movingVector.y = 0;
                }
                else if (delta.y > _neigbourCellsDeltaLocalPosition.y * coeff)
                {
                    _movingVector.y = _neigbourCellsDeltaLocalPosition.y * coeff;
                }
                else
                {
                    _movingVector.y = delta.y;
                }
                break;
	        case MoveDirection.Right:
                if (delta.x < 0)
                {
                    _movingVector.x = 0;
                }
                else if (delta.x > _neigbourCellsDeltaLocalPosition.x * coeff)
                {
                    _movingVector.x = _neigbourCellsDeltaLocalPosition.x * coeff;
                }
                else
                {
                    _movingVector.x = delta.x;
                }
                _movingVector.y = 0;
				break;
	        case MoveDirection.Down:
                _movingVector.x = 0;
                if (delta.y < -_neigbourCellsDeltaLocalPosition.y * coeff)
                {
                    _movingVector.y = -_neigbourCellsDeltaLocalPosition.y * coeff;
                }
                else if (delta.y > 0)
                {
                    _movingVector.y = 0;
                }
                else
                {
                    _movingVector.y = delta.y;
                }
                break;
	        case MoveDirection.Left:
				if (delta.x < -_neigbourCellsDeltaLocalPosition.x * coeff)
                {
                    _movingVector.x = -_neigbourCellsDeltaLocalPosition.x * coeff;
                }
                else if (delta.x > 0)
                {
                    _movingVector.x = 0;
                }
                else
                {
                    _movingVector.x = delta.x;
                }
                _movingVector.y = 0;
				break;
	        default:
			    _movingVector.x = 0;
			    _movingVector.y = 0;
		        break;
        }
    }

	/// <summary>
	/// Returns the neighbour in the current direction, or null at the edge or when the direction is
	/// None.
	/// </summary>
	private Cell GetCellTo(Cell cellFrom)
	{
		int row = -1, col = -1;

		switch (MoveDirection)
		{
			case MoveDirection.Up:
				row = cellFrom.Row - 1;
				col = cellFrom.Col;
				break;

			case MoveDirection.Right:
				row = cellFrom.Row;
				col = cellFrom.Col + 1;
				break;

			case MoveDirection.Down:
				row = cellFrom.Row + 1;
				col = cellFrom.Col;
				break;

			case MoveDirection.Left:
				row = cellFrom.Row;
				col = cellFrom.Col - 1;
				break;
		}

		return GetCell(row, col);
	}

    /// <summary>
    /// Stores the new settings, clears the desk and places its tiles at their cells without
    /// animation.
    /// </summary>
    public void ResetImmediate(DeskSettings settings)
    {
		_deskSettings = settings;
	    CleanupImmediate();
		ShowDeskImmediate();
    }

	/// <summary>
	/// Clears the desk at once and then animates the tiles in through ShowDesk.
	/// </summary>
	public void ResetDesk()
	{
	    CleanupImmediate();
		ShowDesk();
	}

	/// <summary>
	/// Puzzle desks keep their tiles and only reset state; returns whether any tile was removed.
	/// </summary>
	public bool CleanupImmediate()
	{
		bool removedTile = IsPuzzleMode ? false : RemoveTilesImmediate();
		ResetStates();
		return removedTile;
	}

    /// <summary>
    /// Clears all cell types, then explodes tiles one by one starting from the top-right cell and
    /// ending at the bottom-left, before clearing the saved map.
    /// </summary>
    public IEnumerator CleanupWithAnimation(DeskSettings deskSettings)
	{
		_deskSettings = deskSettings;
        CleanupCellsPliersAndPlaceCellsWithTilesToTempBufferInOrderSuitableForRemoving();

        if ( _tempCellsBufferCount != 0 )
        {
            int i = _tempCellsBufferCount - 1;
            Cell cell = _tempCellsBuffer[i];
            
			cell.Tile.RenewExplode();
            ClearCellTile(cell);

            while ( --i >= 0 )
            {
                yield return new WaitForSeconds(SceneSingleton<GameScene>.Instance.GameplaySettings.TilesRemovingDelay);

                cell = _tempCellsBuffer[ i ];
				cell.Tile.RenewExplode();
				ClearCellTile(cell);
			}
		}

		SceneSingleton<GameScene>.Instance.SettingsController.ClearTileMap();
        ResetStates();
	}

	/// <summary>
	/// Also resets every cell type, since RemoveTileImmediate does so by default.
	/// </summary>
	public bool RemoveTilesImmediate()
	{
		bool removedTile = false;
		for (int i = Cells.Length; --i >= 0; )
		{
            removedTile |= RemoveTileImmediate(Cells[i]);
        }

		return removedTile;
	}

	/// <summary>
	/// Stores the completion action, then tweens a shared factor from the first tile's current
	/// progress: a tile dragged 0.4 of a one-unit step runs from 0.4 to 1 forward or from 0.4 to 0
	/// backward. Every context is assumed to be at the same progress.
	/// </summary>
	private void MoveTilesAnimated(AfterMoveAction afterMoveAction, iTween.EaseType ease, float speed, AnimationDirection animationDirection = AnimationDirection.Forward)
    {
        _afterTilesMovingAction = afterMoveAction;

        // With no contexts the completion runs at once while _isMovingAnimation is still false, so
        // only the action itself is run.
        if (MovingContextsCount == 0)
        {
            OnTilesMovingCompleted(animationDirection);
            return;
        }

        _isMovingAnimation = true;

        if (IsPuzzleMode)
        {
            if (animationDirection == AnimationDirection.Forward)
            {
                SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("PuzzleMove");
                SceneSingleton<GameScene>.Instance.PuzzleEvents.KeysMoved.Invoke();
            }
            else
            {
                SceneSingleton<GameScene>.Instance.PuzzleEvents.KeysMoveDisabled.Invoke();
            }
        }

        var firstContext = MovingContexts[0];

        // A zero-length first move completes at once instead of dividing by zero.
        if (firstContext.SrcPos == firstContext.DstPos)
        {
            OnTilesMovingCompleted(animationDirection);
        }
        else
        {
			float from = Vector3.Distance(firstContext.Tile.transform.localPosition, firstContext.SrcPos) / Vector3.Distance(firstContext.SrcPos, firstContext.DstPos);
            float to = animationDirection == AnimationDirection.Forward ? 1f : 0f;

            // iTween calls the update and completion handlers by name on this GameObject, so they
            // must keep these names.
            var hash = iTween.Hash(
				"from", from,
                "to", to,
                "speed", speed,
                "easetype", ease,
                "onupdate", "OnTilesMovingUpdate",
                "oncomplete", "OnTilesMovingCompleted",
                "oncompleteparams", animationDirection
            );

            iTween.ValueTo(gameObject, hash);
        }
    }

    /// <summary>
    /// LerpUnclamped lets an overshooting ease carry tiles past their endpoints.
    /// </summary>
    private void OnTilesMovingUpdate(float factor)
    {
        for (int i = MovingContextsCount; --i >= 0; )
        {
            MoveTileContext context = MovingContexts[i];
            context.Tile.transform.localPosition = Vector3.LerpUnclamped(context.SrcPos, context.DstPos, factor);
        }
    }

    /// <summary>
    /// Snaps tiles to their final positions, runs the action and rescans the border. The action may
    /// start another tween, which sets _isMovingAnimation again; its return value then decides
    /// whether the flag stays set.
    /// </summary>
    private void OnTilesMovingCompleted(AnimationDirection animationDirection)
    {
        if (_isMovingAnimation)
        {
            if (animationDirection == AnimationDirection.Forward)
            {
                for (int i = MovingContextsCount; --i >= 0; )
                {
                    MoveTileContext context = MovingContexts[i];
                    context.Tile.transform.localPosition = context.DstPos;
                }
            }
            else
            {
                for (int i = MovingContextsCount; --i >= 0; )
                {
                    MoveTileContext context = MovingContexts[i];
                    context.Tile.transform.localPosition = context.SrcPos;
                }
            }

            if (_isMovingInput)
            {
                UpdateInputMoveDistance();
            }

            bool nextActionIsFinished = _afterTilesMovingAction == null || _afterTilesMovingAction();

            _matcher.ScanBorder(false);

            for (int i = _count; --i >= 0; )
            {
                Cell cell = Cells[i];
                if (cell.Tile != null)
                {
                    cell.Tile.IsInMatchHighlighting = false;

                    // A pending tutorial request is applied here: the TileType.None bit stands for
                    // key tiles, any other bit for that tile type.
                    if (cell.Tile.Skin != null && _tutorialHighlightTileTypes != null)
                    {
	                    if ((cell.Tile.Bonus == Bonus.Special && _tutorialHighlightTileTypes[(int) TileType.None]) ||
	                        _tutorialHighlightTileTypes[(int) cell.Tile.Type])
	                    {
		                    cell.Tile.Skin.TurnOnTutorialHighlight();
		                }
                    }
                }
            }

            _tutorialHighlightTileTypes = null;

			_isMovingAnimation = !nextActionIsFinished;
        }
        else
        {
            if(_afterTilesMovingAction != null)
            {
                _afterTilesMovingAction();
            }
        }

        _isMovingInput = false;

        _isNoMove = false;
    }

    /// <summary>
    /// Input is read first, so move distance and highlight audio use this frame's drag.
    /// </summary>
    public void Update()
    {
        Input_Update();

        if (_isMovingInput)
        {
            UpdateInputMoveDistance();
        }

        UpdateHighlightingAudio();
    }

    /// <summary>
    /// Cells are notified only when the value changes.
    /// </summary>
    private void UpdateInputMoveDistance()
    {
        var moveDistance = CalculateMoveDistance();
        if (moveDistance == _moveDistance)
        {
            return;
        }

        _moveDistance = moveDistance;

        for (int i = _count; --i >= 0; )
        {
            Cells[i].UpdateMoveDistance(_moveDistance);
        }
    }

    /// <summary>
    /// Returns squared progress of the first moving tile: halfway along its step gives 0.25, the
    /// full step gives 1.
    /// </summary>
    private float CalculateMoveDistance()
    {
        var context = MovingContexts[0];
        
        var sqrDstDistance = (context.DstPos - context.SrcPos).sqrMagnitude;
        var sqrTileDistance = (context.Tile.MyTransform.localPosition - context.SrcPos).sqrMagnitude;
        return sqrTileDistance / sqrDstDistance;
    }

    /// <summary>
    /// Moves the volume toward the target by at most deltaTime * velocity per frame: with 0.75 and
    /// a frame of 0.02 seconds, the step is 0.015.
    /// </summary>
    private void UpdateHighlightingAudio()
    {
        var moveDistance = _moveDistance;

        if (!Tiles.Any(t => t.IsInMatchHighlighting))
        {
            moveDistance = 0;
        }

        var delta = Time.deltaTime * _highlightAudioVelocity;
        var volume = _highlightAudioSource.volume;

        if (volume < moveDistance)
        {
            volume+= delta;
            if (volume > moveDistance)
            {
                volume = moveDistance;
            }
        }
        else
        {
            volume-=delta;
            if (volume < moveDistance)
            {
                volume = moveDistance;
            }
        }

        _highlightAudioSource.volume = volume;
    }

	/// <summary>
	/// Stores the settings even when already playing. A match game loads or builds the tile map and
	/// draws the next colour; puzzle mode only enables input.
	/// </summary>
	public bool Play(DeskSettings settings)
	{
		_deskSettings = settings;

		if (IsPlaying)
		{
			return false;
		}

		Activating.Notify(this);

	    if (!IsPuzzleMode)
	    {
            LoadTileMap();
	    }

		Input_Activate();

	    if (!IsPuzzleMode)
	    {
            GenerateNextTileType();
	    }

		IsPlaying = true;
		return true;
	}

	/// <summary>
	/// Resuming first clears the paused state before input is switched off and the desk cleared.
	/// </summary>
	public bool Stop()
	{
		if (!IsPlaying)
		{
			return false;
		}

		if (IsPaused)
		{
			Resume();
		}

		Input_Deactivate();

		IsPlaying = false;

		CleanupImmediate();
		Deactivated.Notify(this);
		return true;
	}

	/// <summary>
	/// Only input is stopped; running tweens and coroutines carry on.
	/// </summary>
	public void Pause()
	{
		if (!IsPlaying)
		{
			return;
		}

		if (IsPaused)
		{
			return;
		}

		Input_Deactivate();

		IsPaused = true;
	}

	public void Resume()
	{
		if (!IsPlaying)
		{
			return;
		}

		if (!IsPaused)
		{
			return;
		}

		Input_Activate();

		IsPaused = false;
	}

	/// <summary>
	/// Scans cells from last to first and collects coloured tiles as key candidates; a cell already
	/// marked Special ends the scan and becomes the only candidate. When key parts are allowed, one
	/// candidate is turned into a key. Random placement happens only when the matrix holds no
	/// coloured tile.
	/// </summary>
	private void PlaceInitialTilesByDeskSettingsMatrix()
	{
        WillShow.Notify(this);

		var specialTilesIndices = new List<int>();
        int desksSettingsCellsCount = _deskSettings.Cells.Count;

        for (var i = desksSettingsCellsCount; --i >= 0; )
		{
			CellSettings cellSettings = _deskSettings.Cells[i];

			if (cellSettings.TileType == TileType.None)
			{
				continue;
			}

			if (cellSettings.TileType != TileType.First && cellSettings.TileType != TileType.Second && cellSettings.TileType != TileType.Third)
			{
				continue;
			}

			if (cellSettings.Bonus == Bonus.Special)
			{
                specialTilesIndices.Clear();
                specialTilesIndices.Add(i);
                break;
            }
            else
            {
                specialTilesIndices.Add(i);
            }
		}

        int keyPartIndex;
	    if (_deskSettings.CanGenerateKeyParts)
	    {
            keyPartIndex = specialTilesIndices.Count == 0 ? -1 : specialTilesIndices[UnityEngine.Random.Range(0, specialTilesIndices.Count)];
	    }
	    else
	    {
            keyPartIndex = -1;
	    }

        ApplyCellsSettingsToDesk(_deskSettings.Cells.RawData, keyPartIndex);

        if (keyPartIndex < 0 && specialTilesIndices.Count == 0)
        {
            PlaceInitialTilesRandom();
        }

        SceneSingleton<GameScene>.Instance.SettingsController.SaveTileMap(GetPersistentDeskSettings());

        CellsAfterMove();
        NotifyDeskLoaded();
	}

	private void PlaceInitialTilesRandom()
	{
        // Each of the count placements may place nothing when the desk has no free cell.
        var count = (_deskSettings == null || _deskSettings.RandomTilesCount.Expectation == 0) ? _initialTilesCount.Random : _deskSettings.RandomTilesCount.Random;
        for (int i = count; --i >= 0; )
        {
            Cell tmp;
            PlaceRandomTile(out tmp);
        }

        SceneSingleton<GameScene>.Instance.SettingsController.SaveTileMap(GetPersistentDeskSettings());
    }

    private Tile PlaceRandomTile(out Cell cell)
    {
        var freeCells = GetEmptyCells();
        if (!freeCells.Any())
        {
            cell = null;
            return null;
        }

        return PlaceRandomTileAmongCells(freeCells, out cell, TileType.None, RecommendedBonus());
    }

    /// <summary>
    /// A TileType of None makes the colour random among those not used by the four neighbours.
    /// </summary>
    private Tile PlaceRandomTileAmongCells(IList<Cell> cells, out Cell cell, TileType tileType, Bonus bonus)
    {
        cell = cells[UnityEngine.Random.Range(0, cells.Count)];

        if (tileType == TileType.None)
        {
            var freeTileTypes = GetFreeTileTypes(cell);
            tileType = freeTileTypes[UnityEngine.Random.Range(0, freeTileTypes.Count)];
        }

        return PlaceNewTile(cell, tileType, bonus);
    }

    /// <summary>
    /// Asks for a key when the desk settings allow key parts and no key is on the desk.
    /// </summary>
    private Bonus RecommendedBonus()
    {
        if (_deskSettings != null && _deskSettings.CanGenerateKeyParts && !IsAnySpecialTile())
        {
            return Bonus.Special;
        }

        return Bonus.None;
    }

    public bool IsAnySpecialTile()
    {
        return Tiles.Count(t => t.Bonus == Bonus.Special) >= 1;
    }

	/// <summary>
	/// Removes each neighbour's colour: with First on the left and Second above, only Third
	/// remains. When all three are taken, all three are allowed again.
	/// </summary>
	private IList<TileType> GetFreeTileTypes(Cell cell)
	{
		var freeTileTypes = new List<TileType>();
		freeTileTypes.Add(TileType.First);
		freeTileTypes.Add(TileType.Second);
		freeTileTypes.Add(TileType.Third);

        CheckCell(cell, freeTileTypes, 0, 1);
        CheckCell(cell, freeTileTypes, 0, -1);
        CheckCell(cell, freeTileTypes, 1, 0);
        CheckCell(cell, freeTileTypes, -1, 0);

	    if (freeTileTypes.Count == 0)
	    {
            freeTileTypes.Add(TileType.First);
            freeTileTypes.Add(TileType.Second);
            freeTileTypes.Add(TileType.Third);
        }

        return freeTileTypes;
	}

    /// <summary>
    /// The implicit bool test on a Unity object treats null and destroyed cells alike.
    /// </summary>
    private void CheckCell(Cell checkingCell, List<TileType> freeTileTypes, int rowShift, int columnShift)
    {
        Cell cell = GetCell(checkingCell.Row + rowShift, checkingCell.Col  + columnShift);

        if (!cell || cell.Tile == null)
        {
            return;
        }

        freeTileTypes.Remove(cell.Tile.Type);
    }

    /// <summary>
    /// Builds a tile named after its type and a running number, with " (Key)" appended for keys,
    /// and places it off-screen according to the current direction. With assignTile false it joins
    /// neither the cell nor Tiles, as for a waste tile; a key with a skin reads its border and
    /// rotation from _deskSettings.
    /// </summary>
    public Tile PlaceNewTile(Cell cell, TileType tileType, Bonus bonus, bool assignTile = true)
    {
        var tilePrefab = GetRandomTilePrefab(tileType, bonus);
        var go = Instantiate(tilePrefab);

        _stringBuilder.Length = 0;
        _stringBuilder.Append(tileType);
        _stringBuilder.Append(" ");
        _stringBuilder.Append(_tileNumber++);

        var tile = go.GetComponent<Tile>();
        tile.MyDesk = this;

		AddTileToCell(cell, tile, assignTile);

		if (bonus == Bonus.Special)
        {
			_stringBuilder.Append(" (Key)");

            if (tile.Skin != null)
            {
                BorderType borderType;
                TileRotation tileRotation;

                TileBorder tileBorderPrefab;
                if (_deskSettings.RandomBorderAndRotation(out borderType, out tileRotation))
                {
                    tileBorderPrefab = _tileBorderPrefabs.Data[(int)borderType];
                }
                else
                {
                    tileBorderPrefab = null;
                }

                ((KeySkin)tile.Skin).MakeTileSpecial(tilePrefab, tileBorderPrefab, tileRotation);
            }
        }

        // A bordered tile on an energy cell fires the key-in effect on both the cell's energy and
        // the tile's border.
        if (cell.Type == CellType.Energy && cell.Energy != null && tile != null && tile.Border != null)
	    {
            cell.Energy.InvokeKeyIn(true);
            tile.Border.InvokeKeyIn();
        }

        go.name = _stringBuilder.ToString();
		// The type is assigned only after the tile is linked to its cell.
		tile.Type = tileType;
        
        // A tile created directly on a trap that catches its type has its curve animation stopped.
        if (cell.Type == CellType.Trap && assignTile && Cell.IsTrapCatchingTileType(tile.Type))
        {
            if (tile.Skin != null)
            {
                tile.Skin.StopCurveAnimations();
            }
        }

        PlaceTileBeforeAppear(cell, tile, MoveDirection);
		return tile;
	}

    public void AddTileToCell(Cell cell, Tile tile, bool assignTile = true)
    {
        tile.transform.SetParent(TilesTransform, false);

        if (assignTile)
        {
            Tiles.Add(tile);
            cell.SetTile(tile, false, false);
        }
    }

	/// <summary>
	/// The clean-tiles setting replaces every colour's pool with the same clean pool, keyed only by
	/// the bonus.
	/// </summary>
	private GameObject GetRandomTilePrefab(TileType tileType, Bonus bonus)
	{
		GameObject[] prefabs = null;

		switch (tileType)
		{
			case TileType.First:
                if (SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles)
                {
                    prefabs = bonus == Bonus.Special ? KeyCleanPrefabs : TileCleanPrefabs;
                }
                else
                {
                    prefabs = bonus == Bonus.Special ? Key1Prefabs : Tile1Prefabs;
                }
				break;
			case TileType.Second:
                if (SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles)
                {
                    prefabs = bonus == Bonus.Special ? KeyCleanPrefabs : TileCleanPrefabs;
                }
                else
                {
                    prefabs = bonus == Bonus.Special ? Key2Prefabs : Tile2Prefabs;
                }
				break;
			case TileType.Third:
                if (SceneSingleton<GameScene>.Instance.SettingsController.IsCleanTiles)
                {
                    prefabs = bonus == Bonus.Special ? KeyCleanPrefabs : TileCleanPrefabs;
                }
                else
                {
                    prefabs = bonus == Bonus.Special ? Key3Prefabs : Tile3Prefabs;
                }
                break;
            case TileType.Stone:
                prefabs = StonePrefabs;
                break;
            case TileType.BarrierStone:
                prefabs = BarrierStonePrefabs;
                break;
            case TileType.VerticalStone:
            case TileType.HorizontalStone:
                prefabs = OneDirectionStonePrefabs;
                break;
            case TileType.VerticalSubStone:
            case TileType.HorizontalSubStone:
                return OneDirectionSubStonePrefab;
            case TileType.PhantomStone:
                prefabs = PhantomStonePrefabs;
                break;
            case TileType.LizardStone:
                prefabs = LizardStonePrefabs;
                break;
		}

		if (prefabs.Length == 1)
		{
			return prefabs[0];
		}

		int index = UnityEngine.Random.Range(0, prefabs.Length);
		return prefabs[index];
	}

    /// <summary>
    /// Chooses where a tile starts before flying in: for Up it waits one cell below the bottom
    /// screen edge at the desk's depth, for Left one cell right of the right edge. Keys, and any
    /// tile when the direction is None, keep the cell's x and y but take the depth near the camera.
    /// </summary>
    private void PlaceTileBeforeAppear(Cell cell, Tile tile, MoveDirection moveDirection)
    {
        float tileDistanceZ = _transform.position.z - _mainCameraTransform.position.z;

        var localPosition = cell.transform.localPosition;

		if (tile != null && tile.Bonus == Bonus.Special)
		{
            localPosition.z = GetZTilePositionBehindCamera();
        }
        else
        {
            switch (moveDirection)
            {
                case MoveDirection.Up:
                    Vector3 worldPointOnEdge = _mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 0f, tileDistanceZ));
                    Vector3 localPointOnEdge = _transform.worldToLocalMatrix.MultiplyPoint3x4(worldPointOnEdge);
                    localPosition.y = localPointOnEdge.y - Settings.CellSize;
                    break;

                case MoveDirection.Right:
                    worldPointOnEdge = _mainCamera.ViewportToWorldPoint(new Vector3(0f, 0.5f, tileDistanceZ));
                    localPointOnEdge = _transform.worldToLocalMatrix.MultiplyPoint3x4(worldPointOnEdge);
                    localPosition.x = localPointOnEdge.x - Settings.CellSize;
                    break;

                case MoveDirection.Down:
                    worldPointOnEdge = _mainCamera.ViewportToWorldPoint(new Vector3(0.5f, 1f, tileDistanceZ));
                    localPointOnEdge = _transform.worldToLocalMatrix.MultiplyPoint3x4(worldPointOnEdge);
                    localPosition.y = localPointOnEdge.y + Settings.CellSize;
                    break;

                case MoveDirection.Left:
                    worldPointOnEdge = _mainCamera.ViewportToWorldPoint(new Vector3(1f, 0.5f, tileDistanceZ));
                    localPointOnEdge = _transform.worldToLocalMatrix.MultiplyPoint3x4(worldPointOnEdge);
                    localPosition.x = localPointOnEdge.x + Settings.CellSize;
                    break;

                case MoveDirection.None:
                    localPosition.z = GetZTilePositionBehindCamera();
                    break;
            }
        }

        if (tile != null)
        {
            tile.transform.localPosition = localPosition;
        }

        // Runs even when both tile and cell tile are null, so an empty cell's artifact is also
        // moved for a None direction.
        if (tile == cell.Tile)
        {
            if (moveDirection == MoveDirection.None)
            {
                cell.SetCellArtifactLocalPosition(localPosition);
            }
            else if (cell.Type == CellType.Trap)
            {
                cell.Trap.InvokeCaughtEvent(false);
            }
        }
    }

    /// <summary>
    /// Converts the camera position into desk space and steps back by the offset: a camera at local
    /// z -10 with an offset of 0.5 gives -10.5.
    /// </summary>
    private float GetZTilePositionBehindCamera()
    {
        var cameraPointLocal = _transform.worldToLocalMatrix.MultiplyPoint3x4(_mainCameraTransform.position);
        return cameraPointLocal.z - _showDeskTilesBehindCameraZ;
    }

    /// <summary>
    /// Uses the straight-line distance to the desk as viewport depth, unlike the z difference used
    /// in PlaceTileBeforeAppear.
    /// </summary>
    private Vector3 GetWorldPointForViewport(float x, float y)
    {
        var distanceToDesk = Vector3.Distance(_mainCamera.transform.position, transform.position);
        return _mainCamera.ViewportToWorldPoint(new Vector3(x, y, distanceToDesk));
    }

	/// <summary>
	/// Returns true only when a tile landed on the desk; a blocked tile breaks and the result is
	/// false.
	/// </summary>
	private bool PlaceTilesAfterMove(bool isEmptyDesk)
    {
        if (isEmptyDesk)
        {
            PlaceInitialTilesRandom();
            ResetMoveDirection();
            return true;
        }

		if (PlaceTileAfterMove(_nextTileType))
        {
			return true;
        }

        BreakNewTileAfterMove(_nextTileType);
		return false;
	}

	/// <summary>
	/// Tries the fake tile in each free candidate cell, scans for matches and groups cells by
	/// matched index count, then places the real tile at random among the cells with the lowest
	/// count. Cells giving 0, 3 and 0 leave the first and third as choices. Wanting a key widens
	/// the candidates to every empty cell.
	/// </summary>
	private bool PlaceTileAfterMove(TileType tileType)
    {
		var incomeCellsGotMatches = new Dictionary<int, List<Cell>>();
        int minDestroyedCellsInMatches = int.MaxValue;

	    var recommendedBonus = RecommendedBonus();
		var freeCells = recommendedBonus == Bonus.Special ? GetEmptyCells() : _cellsToAddNewTile[(int)MoveDirection];
		if (freeCells.Count == 0)
		{
			freeCells = _cellsToAddNewTile[(int)MoveDirection];
		}
	    var freeCellsCount = freeCells.Count;
		
		var fakeInvisibleTile = _fakeInvisibleTile;
		fakeInvisibleTile.Type = tileType;

		for (int i = freeCellsCount; --i >= 0; )
		{
			Cell cell = freeCells[i];
			// Occupied cells and in portals are never candidates.
			if (cell.Tile != null || cell.Type == CellType.PortalIn)
			{
				continue;
			}

			// fake place tile in cell
			cell.SetTile(fakeInvisibleTile, false, false);

			// check is any matches with this fake tile and increase match count
		    _matcher.Scan();
			int matchCount = _matcher.IndicesCount;
		    
            if (matchCount < minDestroyedCellsInMatches)
            {
                minDestroyedCellsInMatches = matchCount;
            }

            List<Cell> cellsGot;
			if (!incomeCellsGotMatches.TryGetValue(matchCount, out cellsGot))
            {
				cellsGot = new List<Cell>(freeCellsCount);
                incomeCellsGotMatches.Add(matchCount, cellsGot);
            }

			cellsGot.Add(cell);

            // undo fake place tile
			cell.SetTile(null, false, false);
		}

        // No candidate was free, so the caller breaks the tile instead.
        if (minDestroyedCellsInMatches == int.MaxValue)
        {
			return false;
        }

        Cell choosenCell;

		Tile newTile = PlaceRandomTileAmongCells(incomeCellsGotMatches[minDestroyedCellsInMatches], out choosenCell, tileType, recommendedBonus);
		
		// The single context makes the new tile fly from its spawn point to the chosen cell.
		MovingContextsCount = 0;
		MovingContexts[MovingContextsCount++] = new MoveTileContext
		{
			Tile = newTile,
			SrcPos = newTile.transform.localPosition,
			DstPos = choosenCell.transform.localPosition,
			SrcCell = null,
			DstCell = choosenCell
		};

		MoveTilesAnimated(AfterAppearingMove, _moveFromBordersEase, _moveFromBordersSpeed);
		return true;
	}

    /// <summary>
    /// A tile that lands in a match starts a removal wave; otherwise the desk is checked for being
    /// full. Returning true ends the tween phase while the removal flag keeps input blocked.
    /// </summary>
    private bool AfterAppearingMove()
    {
        if (CalculateMatch())
        {
            StartCoroutine(RemoveMatchingTilesAfterAppearing());
        }
        else
        {
            EndGameIfNeeded();
        }

        ResetMoveDirection();
        return true;
    }

    /// <summary>
    /// Removed is told once the delayed removals of a match made by the incoming tile are done.
    /// </summary>
    private IEnumerator RemoveMatchingTilesAfterAppearing()
    {
        var deskControllerRemovedEventArgs = new DeskControllerRemovedEventArgs();
        yield return RemoveMatchingTiles(deskControllerRemovedEventArgs);

        if (deskControllerRemovedEventArgs.TilesCount != 0)
        {
            Removed.Notify(this, deskControllerRemovedEventArgs);
        }
    }

    /// <summary>
    /// All entry cells are full: a tile is built off-board, flies to the point one cell outside the
    /// entry edge at a random lane and explodes there.
    /// </summary>
    private void BreakNewTileAfterMove(TileType tileType)
    {
        Cell[] cellsToTake = _cellsToAddNewTile[(int) MoveDirection];

        int randomIndex = UnityEngine.Random.Range(0, cellsToTake.Length);
        Cell cellToCreateWaste = cellsToTake[randomIndex];

        Tile wasteTile = PlaceNewTile(cellToCreateWaste, tileType, Bonus.None, false);

        MovingContextsCount = 0;
        MovingContexts[MovingContextsCount++] = new MoveTileContext
        {
            Tile = wasteTile,
            SrcPos = wasteTile.transform.localPosition,
            DstPos = _positionsToBreakNewTile[(int)MoveDirection][randomIndex],
            SrcCell = null,
            DstCell = null
        };

        MoveTilesAnimated(AfterBreakNewTile, _breakEase, _breakSpeed);
    }

    /// <summary>
    /// Raises the waste event for the current direction, explodes the tile, plays the blocked sound
    /// and then checks for a full desk.
    /// </summary>
    private bool AfterBreakNewTile()
    {
        for (int i = MovingContextsCount; --i >= 0; )
        {
            SceneSingleton<GameScene>.Instance.DeskEvents.WasteTiles[(int) MoveDirection].Invoke();
            MovingContexts[i].Tile.WasteExplode( MoveDirection );
            SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("MoveDisabled");
        }

        EndGameIfNeeded();
        ResetMoveDirection();
        return true;
    }

    /// <summary>
    /// The desk counts as full when each cell holds a tile or is an in portal; input then pauses
    /// and Filled is raised.
    /// </summary>
    private void EndGameIfNeeded()
    {
        for (int i = _count; --i >= 0; )
        {
            Cell cell = Cells[i];
            if (cell.Tile == null && cell.Type != CellType.PortalIn)
            {
                return;
            }
        }

		Pause();
        Filled.Notify(this);
    }

	/// <summary>
	/// Saves the sibling indices of the settings object and its parent so LoadTileMap can find them
	/// again, plus each cell's type, tile type and bonus.
	/// </summary>
	public PersistentDeskSettings GetPersistentDeskSettings()
	{
		var saveObj = new PersistentDeskSettings
        {
            Progress = SceneSingleton<GameScene>.Instance.GameProgress.Progress,
            Layout = new CellSettings[_count]
        };

        if (_deskSettings != null)
        {
            saveObj.DeskGroup = _deskSettings.transform.parent.GetSiblingIndex();
            saveObj.Desk = _deskSettings.transform.GetSiblingIndex();
        }

		for (int i = _count; --i >= 0; )
		{
			Cell cell = Cells[i];
			var cellSettings = new CellSettings
			{
				CellType = cell.Type
            };

			if (cell.Tile == null)
			{
				cellSettings.TileType = TileType.None;
                cellSettings.Bonus = Bonus.None;
            }
			else
			{
				cellSettings.TileType = cell.Tile.Type;
				cellSettings.Bonus = cell.Tile.Bonus;
			}

			saveObj.Layout[i] = cellSettings;
		}

	    return saveObj;
	}

	/// <summary>
	/// A saved map is ignored when the tutorial is about to show, the progress differs, the cell
	/// count differs or the group index is not above zero; the desk is then built from the settings
	/// matrix. Otherwise the saved layout is applied, switching to the settings found by the saved
	/// indices if needed.
	/// </summary>
	public void LoadTileMap()
	{
	    PersistentDeskSettings savedObject;
        if (SceneSingleton<GameScene>.Instance.UIManager.TutorialController.WillShow)
        {
            savedObject = null;
        }
        else
        {
            savedObject = SceneSingleton<GameScene>.Instance.SettingsController.LoadTileMap();
        }

        bool canLoadTileMap = savedObject != null &&
                          savedObject.Progress == SceneSingleton<GameScene>.Instance.GameProgress.Progress &&
                          savedObject.Layout.Length == Cells.Length &&
                          savedObject.DeskGroup > 0;

	    if (!canLoadTileMap)
		{
			PlaceInitialTilesByDeskSettingsMatrix();
			return;
		}

        if (_deskSettings == null ||
		    _deskSettings.transform.GetSiblingIndex() != savedObject.Desk ||
		    _deskSettings.transform.parent.GetSiblingIndex() != savedObject.DeskGroup)
		{
			Transform deskGroup = SceneSingleton<GameScene>.Instance.DesksSettings.GetChild(savedObject.DeskGroup);
			_deskSettings = deskGroup.GetChild(savedObject.Desk).GetComponent<DeskSettings>();
		}

        WillShow.Notify(this);

        ApplyCellsSettingsToDesk(savedObject.Layout);

        CellsAfterMove(true);

		NotifyDeskLoaded();
	}

    /// <summary>
    /// Walks the layout backwards and expects it to cover every cell. Empty entries reposition
    /// whatever the cell holds, filled ones create a tile; the cell at keyPartIndex becomes a key.
    /// </summary>
    private void ApplyCellsSettingsToDesk(CellSettings[] cellsSettings, int keyPartIndex = -1)
	{
        MyPortalInSkin = null;
        MyPortalOutSkin = null;

        for (int i = cellsSettings.Length; --i >= 0; )
		{
			var cellSettings = cellsSettings[i];
			Cell cell = Cells[i];
			cell.Type = cellSettings.CellType;

            if (cellSettings.CellType == CellType.PortalIn)
            {
                MyPortalInSkin = (PortalInSkin)cell.Skin;
            }
            else if(cellSettings.CellType == CellType.PortalOut)
            {
                MyPortalOutSkin = (PortalOutSkin)cell.Skin;
            }

			if (cellSettings.TileType == TileType.None)
			{
				PlaceTileBeforeAppear(cell, cell.Tile, MoveDirection);
			}
			else
			{
				PlaceNewTile(cell, cellSettings.TileType, i == keyPartIndex ? Bonus.Special : cellSettings.Bonus);
			}
		}

        PortalSkin.LinkPortals(MyPortalInSkin, MyPortalOutSkin);
	}

	/// <summary>
	/// Builds tiles when the desk is empty, then snaps tiles and cell artifacts to their cells
	/// without animation.
	/// </summary>
	private void ShowDeskImmediate()
	{
		if (Tiles.Count == 0)
		{
			PlaceInitialTilesByDeskSettingsMatrix();
		}

		MovingContextsCount = 0;
		for (int i = _count; --i >= 0; )
		{
			var cell = Cells[i];

            if (cell.Tile != null)
            {
                cell.Tile.MyTransform.localPosition = cell.MyTransform.localPosition;
            }

			cell.SetCellArtifactLocalPosition(cell.MyTransform.localPosition);
        }
    }

    /// <summary>
    /// Number of show or hide tweens still running; TileShown and TileHidden count it down.
    /// </summary>
    private int _showDeskObjectsCount;

    // ReSharper disable once UnusedMember.Local
    [UsedImplicitly]
    public void ShowDesk()
    {
        // Input stays paused until the last show tween ends, when TileShown raises Shown and
        // resumes.
        Pause();

        if (Tiles.Count == 0)
        {
            PlaceInitialTilesByDeskSettingsMatrix();
        }

        MovingContextsCount = 0;
        _showDeskObjectsCount = 0;
        for (int i = _count; --i >= 0; )
        {
            var cell = Cells[i];
            Tile tile = cell.Tile;

            bool isCellEmpty = tile == null && (cell.Type == CellType.None);
            if (isCellEmpty)
            {
                continue;
            }

			// Each object starts after a random delay between zero and ShowDeskMaxDelay, so tiles
			// arrive in a scattered order.
			float delay = UnityEngine.Random.Range(0f, SceneSingleton<GameScene>.Instance.GameplaySettings.ShowDeskMaxDelay);
            var hash = iTween.Hash(
                "position", cell.transform.localPosition,
                "islocal", true,
				"speed", SceneSingleton<GameScene>.Instance.GameplaySettings.MoveShowDeskSpeed,
				"easetype", SceneSingleton<GameScene>.Instance.GameplaySettings.MoveShowDeskEase,
                "delay", delay,
                "onstart", "TileFlying",
                "onstarttarget", gameObject,
                "oncomplete", "TileShown",
                "oncompletetarget", gameObject,
                "oncompleteparams", cell
                );

            if (tile != null)
            {
	            _showDeskObjectsCount++;
                iTween.MoveTo(tile.gameObject, hash);
            }

            if (cell.Type != CellType.None)
            {
                // Cell artifacts fly to their local origin rather than to the cell position.
                hash["position"] = Vector3.zero;

                var cellArtifactGo = cell.GetCellArtifactGameObject();
                if (cellArtifactGo != null)
                {
	                _showDeskObjectsCount++;
                    iTween.MoveTo(cellArtifactGo, hash);
                }
            }
        }
    }

    // ReSharper disable once UnusedMember.Local
    [UsedImplicitly]
    public void HideDesk()
    {
        // Sends every tile and artifact to the depth near the camera with random delays; input
        // stays paused and no event is raised when they finish.
        Pause();

	    _showDeskObjectsCount = 0;
        for (int i = _count; --i >= 0; )
        {
            var cell = Cells[i];
            Tile tile = cell.Tile;

            bool isCellEmpty = tile == null && (cell.Type == CellType.None);
            if (isCellEmpty)
            {
                continue;
            }

            Vector3 cameraPointLocal = _transform.worldToLocalMatrix.MultiplyPoint3x4(_mainCameraTransform.position);
			float delay = UnityEngine.Random.Range(0f, SceneSingleton<GameScene>.Instance.GameplaySettings.HideDeskMaxDelay);
            var hash = iTween.Hash(
                "z", cameraPointLocal.z - _showDeskTilesBehindCameraZ,
                "islocal", true,
				"speed", SceneSingleton<GameScene>.Instance.GameplaySettings.MoveHideDeskSpeed,
				"easetype", SceneSingleton<GameScene>.Instance.GameplaySettings.MoveHideDeskEase,
                "delay", delay,
                "onstart", "TileFlying",
                "onstarttarget", gameObject,
                "oncomplete", "TileHidden",
                "oncompletetarget", gameObject,
                "oncompleteparams", cell
                );

            if (tile != null)
            {
                if (tile.Skin != null)
                {
                    tile.Skin.TileWillHide();
                }

				_showDeskObjectsCount++;
                iTween.MoveTo(tile.gameObject, hash);
            }

            var cellArtifactGo = cell.GetCellArtifactGameObject();
            if (cellArtifactGo != null)
            {
				_showDeskObjectsCount++;
                iTween.MoveTo(cellArtifactGo, hash);
            }
        }
    }

    /// <summary>
    /// Runs at the start of every show or hide tween, so the sound plays once per object.
    /// </summary>
    [UsedImplicitly]
    private void TileFlying()
    {
        SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("TileAppearing");
    }

    [UsedImplicitly]
    private void TileShown(Cell cell)
    {
        if (cell.Tile != null)
        {
            // The per-type event slot may be empty, so it is checked before invoking.
            var showTileEvent = SceneSingleton<GameScene>.Instance.DeskEvents.TilesFromCamera[(int) cell.Tile.Type];
            if (showTileEvent != null)
            {
                showTileEvent.Invoke();
            }

            if (cell.Tile.Skin != null)
            {
                cell.Tile.Skin.TileShown();
            }
        }

		if (--_showDeskObjectsCount == 0)
		{
			Shown.Notify(this);
			Resume();
		}
	}

    [UsedImplicitly]
    private void TileHidden(Cell cell)
    {
		_showDeskObjectsCount--;
    }

	/// <summary>
	/// Builds, for each direction, a copy of the grid whose row 0 lies on one edge: the Up ordering
	/// is the grid turned half a turn (row 0 is the bottom row, read right to left), Right starts
	/// from the left column, Left from the right column, and Down is Cells itself. On a 3x3 grid
	/// the Up ordering begins with Cells 8, 7, 6, then 5. Right and Left swap the row and column
	/// counts.
	/// </summary>
	private void InitCellsAlongDirections()
	{
        _mdRows = new[] { 0, _rows, _cols, _rows, _cols };
        _mdCols = new[] { 0, _cols, _rows, _cols, _rows };
		_mdCells = new Cell[(int)MoveDirection.Count][];

        const int DIRECTION_UP = (int)MoveDirection.Up;
		var cells = new Cell[_count];
        for (int row = 0, ind = 0; row < _rows; row++)
        {
		    for (int col = 0; col < _cols; col++, ind++)
		    {
                var cell = Cells[_cols * (_rows - row - 1) + (_cols - col - 1)];
                cell.MdRow[DIRECTION_UP] = row;
                cell.MdCol[DIRECTION_UP] = col;
                cell.MdIndex[DIRECTION_UP] = ind;
                cells[ind] = cell;
            }
        }

        _mdCells[DIRECTION_UP] = cells;
        
        const int DIRECTION_RIGHT = (int)MoveDirection.Right;
        cells = new Cell[_count];
        for (int col = 0, ind = 0; col < _cols; col++)
        {
            for (int row = 0; row < _rows; row++, ind++)
            {
                var cell = Cells[_cols * (_rows - row - 1) + col];
                cell.MdRow[DIRECTION_RIGHT] = col;
                cell.MdCol[DIRECTION_RIGHT] = row;
                cell.MdIndex[DIRECTION_RIGHT] = ind;
                cells[ind] = cell;
            }
        }

        _mdCells[DIRECTION_RIGHT] = cells;

        const int DIRECTION_DOWN = (int)MoveDirection.Down;
        for ( int i = 0; i < _count; i++ )
        {
            var cell = Cells[i];
            cell.MdRow[DIRECTION_DOWN] = cell.Row;
            cell.MdCol[DIRECTION_DOWN] = cell.Col;
            cell.MdIndex[DIRECTION_DOWN] = i;
        }

        _mdCells[DIRECTION_DOWN] = Cells;

        const int DIRECTION_LEFT = (int)MoveDirection.Left;
        cells = new Cell[_count];
        for (int col = 0, ind = 0; col < _cols; col++)
        {
            for (int row = 0; row < _rows; row++, ind++)
            {
                var cell = Cells[_cols * row + (_cols - col - 1)];
                cell.MdRow[DIRECTION_LEFT] = col;
                cell.MdCol[DIRECTION_LEFT] = row;
                cell.MdIndex[DIRECTION_LEFT] = ind;
                cells[ind] = cell;
            }
        }

        _mdCells[DIRECTION_LEFT] = cells;
}

    /// <summary>
    /// Entry cells are on the edge the tiles move away from: the bottom row for Up, the top row for
    /// Down, the right column for Left and the left column for Right.
    /// </summary>
    private void InitCellsToAddNewTile()
    {
        _cellsToAddNewTile = new Cell[(int)MoveDirection.Count][];

        const int DIRECTION_UP = (int)MoveDirection.Up;
        const int DIRECTION_DOWN = (int)MoveDirection.Down;
        _cellsToAddNewTile[DIRECTION_UP] = new Cell[_cols];
        _cellsToAddNewTile[DIRECTION_DOWN] = new Cell[_cols];
        for (int col = 0; col < _cols; col++)
        {
            _cellsToAddNewTile[DIRECTION_UP][col] = Cells[_cols * (_rows - 1) + col];
            _cellsToAddNewTile[DIRECTION_DOWN][col] = Cells[col];
        }

        const int DIRECTION_LEFT = (int)MoveDirection.Left;
        const int DIRECTION_RIGHT = (int)MoveDirection.Right;
        _cellsToAddNewTile[DIRECTION_LEFT] = new Cell[_rows];
        _cellsToAddNewTile[DIRECTION_RIGHT] = new Cell[_rows];
        for (int row = 0; row < _rows; row++)
        {
            _cellsToAddNewTile[DIRECTION_LEFT][row] = Cells[_cols * row + (_cols - 1)];
            _cellsToAddNewTile[DIRECTION_RIGHT][row] = Cells[_cols * row];
        }
    }

    /// <summary>
    /// Each break point lies one CellSize outside its entry cell, beyond the same edge.
    /// </summary>
    private void InitPositionsToBreakNewTile()
    {
        _positionsToBreakNewTile = new Vector3[(int)MoveDirection.Count][];

        const int DIRECTION_UP = (int)MoveDirection.Up;
        const int DIRECTION_DOWN = (int)MoveDirection.Down;
        _positionsToBreakNewTile[DIRECTION_UP] = new Vector3[_cols];
        _positionsToBreakNewTile[DIRECTION_DOWN] = new Vector3[_cols];
        for (int col = 0; col < _cols; col++)
        {
            var localPosition = _cellsToAddNewTile[DIRECTION_UP][col].transform.localPosition;
            localPosition.y = localPosition.y - Settings.CellSize;
            _positionsToBreakNewTile[DIRECTION_UP][col] = localPosition;

            localPosition = _cellsToAddNewTile[DIRECTION_DOWN][col].transform.localPosition;
            localPosition.y = localPosition.y + Settings.CellSize;
            _positionsToBreakNewTile[DIRECTION_DOWN][col] = localPosition;
        }

        const int DIRECTION_LEFT = (int)MoveDirection.Left;
        const int DIRECTION_RIGHT = (int)MoveDirection.Right;
        _positionsToBreakNewTile[DIRECTION_LEFT] = new Vector3[_rows];
        _positionsToBreakNewTile[DIRECTION_RIGHT] = new Vector3[_rows];
        for (int row = 0; row < _rows; row++)
        {
            var localPosition = _cellsToAddNewTile[DIRECTION_LEFT][row].transform.localPosition;
            localPosition.x = localPosition.x + Settings.CellSize;
            _positionsToBreakNewTile[DIRECTION_LEFT][row] = localPosition;

            localPosition = _cellsToAddNewTile[DIRECTION_RIGHT][row].transform.localPosition;
            localPosition.x = localPosition.x - Settings.CellSize;
            _positionsToBreakNewTile[DIRECTION_RIGHT][row] = localPosition;
        }
    }

	// ReSharper disable once UnusedMember.Local
	[UsedImplicitly]
	public void SetAllowedTileTypes(string args)
	{
		if (string.IsNullOrEmpty(args))
		{
	        _allowedTileTypes[0] = TileType.First;
			_allowedTileTypes[1] = TileType.Second;
			_allowedTileTypes[2] = TileType.Third;
			_allowedTileTypesCount = 3;
		}
		else
		{
			string[] argsArray = args.Split(new[] {','}, StringSplitOptions.RemoveEmptyEntries);
			_allowedTileTypesCount = 0;
			for (int i = argsArray.Length; --i >= 0; )
			{
				int tileType;
				int.TryParse(argsArray[i], out tileType);
				_allowedTileTypes[_allowedTileTypesCount++] = (TileType) tileType;
			}
		}

		GenerateNextTileType();
	}

	/// <summary>
	/// Draws the next colour from the allowed pool and shows it in the next-tile preview.
	/// </summary>
	private void GenerateNextTileType()
	{
        _nextTileType = _allowedTileTypes[UnityEngine.Random.Range(0, _allowedTileTypesCount)];
		_nextTileController.SetNextTileType(_nextTileType);
    }

    /// <summary>
    /// Pauses input, then explodes tiles in the same top-right to bottom-left order as
    /// CleanupWithAnimation, before clearing the saved map.
    /// </summary>
    public IEnumerator GameOverCleanupWithAnimation(DeskSettings settings)
	{
		_deskSettings = settings;
		Pause();
        CleanupCellsPliersAndPlaceCellsWithTilesToTempBufferInOrderSuitableForRemoving();

		if ( _tempCellsBufferCount != 0 )
		{
			int i = _tempCellsBufferCount - 1;
			Cell cell = _tempCellsBuffer[i];
			cell.Tile.GameOverExplode();
			ClearCellTile(cell);

		    while ( --i >= 0 )
		    {
				yield return new WaitForSeconds(SceneSingleton<GameScene>.Instance.GameplaySettings.TilesRemovingDelay);

				cell = _tempCellsBuffer[i];
				cell.Tile.GameOverExplode();
				ClearCellTile(cell);
			}
        }

        SceneSingleton<GameScene>.Instance.SettingsController.ClearTileMap();
        ResetStates();
	}

    /// <summary>
    /// Resets every cell type and fills the buffer from the bottom row up, each row left to right,
    /// so reading it backwards starts at the top-right cell.
    /// </summary>
    private void CleanupCellsPliersAndPlaceCellsWithTilesToTempBufferInOrderSuitableForRemoving()
    {
        _tempCellsBufferCount = 0;

        for (int row = _rows; --row >= 0; )
        {
            for (int col = 0; col < _cols; col++)
            {
                Cell cell = Cells[row*_cols + col];
                cell.Type = CellType.None;
                if (cell.Tile == null)
                {
                    continue;
                }

                _tempCellsBuffer[_tempCellsBufferCount++] = cell;
            }
        }
    }

    /// <summary>
    /// Clears streak, contexts, tile numbering and portal links, then ends any move.
    /// </summary>
    private void ResetStates()
    {
        _matchesStreak = 0;
        MovingContextsCount = 0;
		_tileNumber = 0;
        MyPortalInSkin = null;
        MyPortalOutSkin = null;

        ResetMoveDirection();
    }

	/// <summary>
	/// Unlinks the tile without destroying it; callers start its explosion themselves.
	/// </summary>
	public void ClearCellTile(Cell cell)
	{
        Tiles.Remove(cell.Tile);
        cell.SetTile(null, false, false);
	}

    public void SetCanMove()
    {
        _moveDirectionPolicy = MoveDirectionPolicy.All;
    }

    public void SetCanNotMove()
    {
        _moveDirectionPolicy = MoveDirectionPolicy.None;
    }

    public void SetCanMoveOnlyUp()
    {
        _moveDirectionPolicy = MoveDirectionPolicy.Up;
    }

	public void SetCanMoveOnlyRight()
	{
		_moveDirectionPolicy = MoveDirectionPolicy.Right;
    }

	public void SetCanMoveOnlyDown()
	{
		_moveDirectionPolicy = MoveDirectionPolicy.Down;
    }

	public void SetCanMoveOnlyLeft()
	{
		_moveDirectionPolicy = MoveDirectionPolicy.Left;
    }

	public void OverrideDesk(DeskSettings deskSettings)
	{
		ResetImmediate(deskSettings);
	}

	/// <summary>
	/// Takes a comma list of TileType names, with "Key" meaning key tiles. When no tile matches
	/// now, the request is kept and applied after the next tween completes.
	/// </summary>
	public void TurnOnTutorialHighlight(string args)
	{
		BitArray types = GetTileTypesContainedInArgs(args);

		bool success = false;
		for (int i = Tiles.Count; --i >= 0; )
		{
			var tile = Tiles[i];
			if ((tile.Bonus == Bonus.Special && types[(int)TileType.None]) || (types[(int)tile.Type] && tile.Skin != null))
			{
				tile.Skin.TurnOnTutorialHighlight();
				success = true;
			}
		}

		if (!success)
		{
			_tutorialHighlightTileTypes = types;
		}
	}

	private static BitArray GetTileTypesContainedInArgs(string args)
	{
		var types = new BitArray((int)TileType.Count);
		string[] typeNames = args.Split(new[] { ',' });

		for (int i = typeNames.Length; --i >= 0; )
		{
			var typeName = typeNames[i];
			// Enum.Parse is case-sensitive and throws on a name that is not a TileType.
			object tileType = typeName == "Key" ? TileType.None : Enum.Parse(typeof(TileType), typeName);
			types.Set((int)tileType, true);
		}

		return types;
	}

	public void TurnOffTutorialHighlight()
	{
        for (int i = Tiles.Count; --i >= 0; )
        {
            var tile = Tiles[i];
	        if (tile.Skin != null && tile.Skin.IsTutorialHighlight)
	        {
		        tile.Skin.TurnOffTutorialHighlight();
            }
        }
	}

    /// <summary>
    /// Collects empty cells in reverse index order into the shared buffer.
    /// </summary>
    private void GetEmptyCellsToTempBuffer()
    {
        _tempCellsBufferCount = 0;

	    for (int i = Cells.Length; --i >= 0; )
	    {
		    Cell cell = Cells[i];
		    if (cell.IsEmpty)
		    {
			    _tempCellsBuffer[_tempCellsBufferCount++] = cell;
		    }
	    }
    }

    [UsedImplicitly]
    public void EnableKeyPartsGeneration(bool enable)
    {
        // Changes the DeskSettings component itself, so the setting stays on that desk for later
        // placements.
        _deskSettings.CanGenerateKeyParts = enable;
    }

    private void NotifyDeskLoaded()
    {
        _matcher.ScanBorder(false);
    }

    /// <summary>
    /// Rebuilds every tile from the saved layout so prefabs are chosen again under the current
    /// settings; nothing happens when there is no save or the cleanup removed no tile, which is
    /// always the case in puzzle mode.
    /// </summary>
    public void UpdateBlindMode()
    {
        var savedObject = SceneSingleton<GameScene>.Instance.SettingsController.LoadTileMap();

        if (savedObject == null || Cells == null)
        {
            return;
        }

        if (!CleanupImmediate())
        {
            return;
        }

        ApplyCellsSettingsToDesk(savedObject.Layout);

        _nextTileController.UpdateMaterial();
    }

    /// <summary>
    /// Calls to this method are kept only when ENABLE_DESK_UNDO is defined.
    /// </summary>
    [System.Diagnostics.Conditional("ENABLE_DESK_UNDO")]
    public void DebugRecordDeskToUndo()
    {
    }

    #region Input

    private bool _isInputActive;

    private void Input_OnDestroy()
    {
        if (_isInputActive)
        {
            Input_Deactivate();
        }
    }

    /// <summary>
    /// While the button is held, the first movement past the swipe threshold starts a move; after
    /// that the smoothed point chases the pointer and drives UpdateMoving, and release calls
    /// FinishMoving. Arrow keys and joystick buttons 4 to 7 act on key-up, one direction per frame.
    /// </summary>
    private void Input_Update()
    {
        if (!_isInputActive)
        {
            return;
        }

        bool isMouseButtonDown = Input.GetMouseButton(0);

        if (isMouseButtonDown)
        {
            if (!_isMouseButtonPressed)
            {
                _isMouseButtonPressed = true;
                _isSrcPositionSyncing = false;

                _srcPosition = _dstPosition = _startPosition = Input_LocalMousePosition();
            }
            else
            {
                var localMousePosition = Input_LocalMousePosition();

                if (_dstPosition != localMousePosition)
                {
                    _dstPosition = localMousePosition;

                    // The direction is re-evaluated on each pointer change until StartMoving
                    // accepts one, for example once the swipe passes the threshold.
                    if (!_isSrcPositionSyncing)
                    {
                        MoveDirection moveDirection = Input_GetMoveDirectionOfSwipe();
                        if (StartMoving(moveDirection))
                        {
                            _isSrcPositionSyncing = true;
                        }
                    }
                }

                if (_isSrcPositionSyncing)
                {
					float distance = SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeQuad ? (_dstPosition - _srcPosition).sqrMagnitude : (_dstPosition - _srcPosition).magnitude;

                    if (MathTools.FuzzyIsZero(distance))
                    {
                        _srcPosition = _dstPosition;
                    }
                    else
                    {
						// The step grows with the gap: a gap of 0.5 with a follow speed of 10 and
						// a frame of 0.02 seconds gives 0.1, or 0.05 when SwipeQuad uses the
						// squared gap of 0.25.
						_srcPosition = Vector3.MoveTowards(_srcPosition, _dstPosition, Time.deltaTime * SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeFollowSpeed * distance);
					}

                    UpdateMoving(_srcPosition - _startPosition);
                }
            }
        }
        else if(_isMouseButtonPressed)
        {
            _isMouseButtonPressed = false;
            FinishMoving();
        }

        if (Input.GetKeyUp(KeyCode.UpArrow) || Input.GetKeyUp(KeyCode.JoystickButton4))
        {
            Move(MoveDirection.Up);
        }
        else if (Input.GetKeyUp(KeyCode.RightArrow) || Input.GetKeyUp(KeyCode.JoystickButton5))
        {
            Move(MoveDirection.Right);
        }
        else if (Input.GetKeyUp(KeyCode.DownArrow) || Input.GetKeyUp(KeyCode.JoystickButton6))
        {
            Move(MoveDirection.Down);
        }
        else if (Input.GetKeyUp(KeyCode.LeftArrow) || Input.GetKeyUp(KeyCode.JoystickButton7))
        {
            Move(MoveDirection.Left);
        }
    }

    private void Input_Activate()
    {
        _isInputActive = true;
    }

    private void Input_Deactivate()
    {
        _isInputActive = false;
    }

    /// <summary>
    /// Picks the dominant axis of the drag from its start: (0.3, -0.5) is vertical and gives Down
    /// once 0.5 reaches SwipeThreshold. Equal components count as horizontal unless the screen type
    /// is the default one.
    /// </summary>
    private MoveDirection Input_GetMoveDirectionOfSwipe()
    {
        float deltaX = _dstPosition.x - _startPosition.x;
        float deltaY = _dstPosition.y - _startPosition.y;

        float absDeltaX = deltaX >= 0f ? deltaX : -deltaX;
        float absDeltaY = deltaY >= 0f ? deltaY : -deltaY;

        bool isHorizontal;
        if (absDeltaX > absDeltaY)
        {
            isHorizontal = true;
        }
        else if (absDeltaX < absDeltaY)
        {
            isHorizontal = false;
        }
        else
        {
            isHorizontal = SceneSingleton<GameScene>.Instance.UIScreenWatcher.ScreenType != default(ScreenType);
        }

        if (isHorizontal)
        {
            if (absDeltaX < SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeThreshold)
            {
                return MoveDirection.None;
            }

            if (deltaX < 0f)
            {
                return MoveDirection.Left;
            }

            return MoveDirection.Right;
        }

		if (absDeltaY < SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeThreshold)
		{
			return MoveDirection.None;
		}

		if (deltaY < 0f)
		{
			return MoveDirection.Down;
		}

		return MoveDirection.Up;
	}

    /// <summary>
    /// Projects the pointer onto the desk's depth and converts it into desk space, so drag deltas
    /// match tile local positions.
    /// </summary>
    private Vector3 Input_LocalMousePosition()
	{
		var worldPoint = Input.mousePosition;
		worldPoint.z = _transform.position.z - _mainCameraTransform.position.z;
		var worldPosition = _mainCamera.ScreenToWorldPoint(worldPoint);

		return _transform.worldToLocalMatrix.MultiplyPoint3x4(worldPosition);
	}

    #endregion
    #region Backing Fields

    private bool _isMouseButtonPressed;
    private Vector3 _startPosition;
    private Vector3 _dstPosition;
    /// <summary>
    /// Smoothed pointer point that follows _dstPosition; its offset from _startPosition is the drag
    /// applied to the tiles.
    /// </summary>
    private Vector3 _srcPosition;
    /// <summary>
    /// Set once StartMoving accepts a direction and kept until the next press.
    /// </summary>
    private bool _isSrcPositionSyncing;

    #endregion
}
