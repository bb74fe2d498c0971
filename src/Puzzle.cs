/*
 * Runs one sliding-key puzzle on a DeskController: it builds keys, targets and barriers from an
 * inspector text matrix, watches key moves, and passes the puzzle when every occupied cell holds a
 * key whose identifier matches that cell's target. OnEnable parses the layout and OnDisable
 * destroys targets, barriers and tiles, so Reset, which toggles enabled, rebuilds the board. Desk
 * events drive the flow: MoveStarted tags each moving key as leaving or entering its target, Moved
 * runs the pass check, and a pass pauses the desk, plays the keys' solved animations one after
 * another and at the end advances GameProgress and stops. _targets and _puzzleBarriers are indexed
 * by cell index, the same row-major order the parser walks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Fentalia;
using JetBrains.Annotations;
using UnityEngine;

public class Puzzle : MonoBehaviour
{
    /// <summary>
    /// The appearing sound for each key starts this many seconds before its fly-in tween ends.
    /// </summary>
    private const float PlaceKeySoundLength = 0.3f;
    private const float PuzzleTutorialDelay = 0.8f;

    public const bool IsInPlaygroundMode = false;

    /// <summary>
    /// Step number of this puzzle, compared with GameProgress.Progress: with Progress 3, a puzzle
    /// with _progress 4 is passing, and one with 3 or less is passed.
    /// </summary>
    [SerializeField] [ReadOnlyInInspector] private int _progress;
    [SerializeField] private bool _autoStart;

    [Tooltip("Let say # is number of puzzle prefab element (key) in array Puzzle Prefabs. " +
    	"So, # in the matrix means initial position of puzzle key, " +
    	"T# - target of puzzle key, " +
    	"B - blocking barrier, " +
    	"N - non-blocking barrier." + 
    	"")]
    public InspectorMatrixString
        InitialLayout;

    [SerializeField] private Transform _puzzleButtonRoot;

    private DeskController _deskController;
    private PuzzleTarget[] _targets;
    private PuzzleBarrier[] _puzzleBarriers;
    /// <summary>
    /// Not cleared in OnDisable, so the level 1 first-move notice fires at most once per component,
    /// even across Reset.
    /// </summary>
    private bool _isPuzzle01FirstMoveNotified;

    private AudioSource _highlightAudioSource;
    /// <summary>
    /// Volume change per second in UpdateHighlightingAudio; at 0.75 a full swing from 0 to 1 takes
    /// about 1.33 seconds.
    /// </summary>
    private float _highlightAudioVelocity = 0.75f;

    public int Progress { get { return _progress; } }
    public bool IsPassing { get { return SceneSingleton<GameScene>.Instance.GameProgress.Progress + 1 == _progress; } }
    public bool IsPassed { get { return SceneSingleton<GameScene>.Instance.GameProgress.Progress >= _progress; } }
    public bool IsPassingOrPassed { get { return SceneSingleton<GameScene>.Instance.GameProgress.Progress + 1 >= _progress; } }

    public event EventHandler
        Activated;

    public event EventHandler Deactivated;

    public event EventHandlerSender<Puzzle> Passed;

    public void SetCellBarrier(int index, bool isBarrier)
    {
        _deskController.Cells[index].IsBarrier = isBarrier;
    }

    public void Play()
    {
        _deskController.Play(null);
    }

    /// <summary>
    /// Unlike Play, Pause and Resume, this tolerates a missing desk controller.
    /// </summary>
    public void Stop()
    {
        if (_deskController == null)
        {
            return;
        }

        _deskController.Stop();
    }

    public void Pause()
    {
        _deskController.Pause();
    }

    [UsedImplicitly]
    public void Resume()
    {
        _deskController.Resume();
    }

    /// <summary>
    /// Resume is invoked by name, which is why it is marked UsedImplicitly.
    /// </summary>
    public void ResumeWithDelay()
    {
        Invoke("Resume", PuzzleTutorialDelay);
    }

    public void PuzzleButtonOnClick()
    {
        Play();
    }

    /// <summary>
    /// True when this puzzle is the step right after the given progress value.
    /// </summary>
    public bool IsPassingProgress(int progress)
    {
        return _progress == progress + 1;
    }

    /// <summary>
    /// Disabling runs OnDisable, which tears down targets, barriers and tiles, and enabling runs
    /// OnEnable, which parses InitialLayout again.
    /// </summary>
    public void Reset()
    {
        enabled = false;
        enabled = true;
    }

    public void ToggleBarriers()
    {
        int i = _puzzleBarriers.Length;
        while (--i >= 0)
        {
            var puzzleBarrier = _puzzleBarriers[i];
            if (puzzleBarrier == null)
            {
                continue;
            }

            puzzleBarrier.Toggle();
        }
    }

    /// <summary>
    /// Fires a click on the PuzzleButton found through the button root's first effect, as if the
    /// player pressed it; any missing link in that chain ends the call quietly.
    /// </summary>
    public void SimulateToggleBarriers()
    {
        if (_puzzleButtonRoot == null || _puzzleButtonRoot.childCount == 0)
        {
            return;
        }

        var effect = _puzzleButtonRoot.GetComponent<GameObjectEffects>();
        if (effect == null || effect.EffectContexts.Length == 0)
        {
            return;
        }

        var effectObject = effect.EffectContexts[0].EffectObject;
        if (effectObject == null)
        {
            return;
        }

        var puzzleButton = effectObject.GetComponent<PuzzleButton>();
        if (puzzleButton == null || puzzleButton.MyColliderClick == null)
        {
            return;
        }

        puzzleButton.MyColliderClick.SimulateClick();
    }

    /// <summary>
    /// Test shortcut: for each target cell, swaps tiles whose element identifier matches that
    /// target into the cell and snaps them to it, then runs the normal pass check.
    /// </summary>
    public void SkipForTest()
    {
        int i = _targets.Length;
        while (--i >= 0)
        {
            var target = _targets[i];
            if (target == null)
            {
                continue;
            }

            var cell = _deskController.Cells[i];

            int k = _deskController.Tiles.Count;
            while (--k >= 0)
            {
                var tile = _deskController.Tiles[k];
                if (tile.PuzzleElement.Identifier != target.Identifier)
                {
                    continue;
                }

                if (tile.Cell != cell)
                {
                    Cell.SwapTiles(tile.Cell, cell);
                    tile.MyTransform.localPosition = tile.Cell.MyTransform.localPosition;
                }
            }
        }

        PassPuzzleIfCan();
    }

    [UsedImplicitly]
    private void Awake()
    {
        _deskController = GetComponent<DeskController>();
        _deskController.Activating += DeskControllerOnActivating;
        _deskController.Deactivated += DeskControllerOnDeactivated;
        _deskController.MoveStarted += DeskControllerOnMoveStarted;
        _deskController.Moved += DeskControllerOnMoved;

        // Both arrays are sized by the desk's cell count and indexed by cell index.
        _targets = new PuzzleTarget[_deskController.Count];
        _puzzleBarriers = new PuzzleBarrier[_deskController.Count];

        // Expects this object to have a grandparent carrying the AudioSource used for target
        // highlighting.
        _highlightAudioSource = transform.parent.parent.GetComponent<AudioSource>();
    }

    [UsedImplicitly]
    private void OnEnable()
    {
        // With _autoStart, Play is called before the layout is parsed, so the desk is started
        // before this pass creates its keys.
        if (_autoStart)
        {
            Play();
        }

        ParseInitialMatrix();
    }

    [UsedImplicitly]
    private void OnDisable()
    {
        // Loops over Cells.Length while indexing arrays sized from Count, so both counts must
        // agree.
        int i = _deskController.Cells.Length;
        while (--i >= 0)
        {
            var target = _targets[i];
            if (target != null)
            {
                Destroy(target.gameObject);
                _targets[i] = null;
            }
            var puzzleBarrier = _puzzleBarriers[i];
            if (puzzleBarrier != null)
            {
                Destroy(puzzleBarrier.gameObject);
                _puzzleBarriers[i] = null;
            }
        }

        _deskController.RemoveTilesImmediate();
        _deskController.CleanupImmediate();
    }

    /// <summary>
    /// Reads InitialLayout row by row with a running index i that must match the desk's cell order.
    /// Each entry is lower-cased and its first letter picks the content: b for a fixed barrier, n
    /// for a toggleable barrier, t for a target (T2 gives identifier 2, a bare T gives 0); anything
    /// else is parsed as a puzzle element index. Empty entries leave a plain cell.
    /// </summary>
    private void ParseInitialMatrix()
    {
        int i = 0;
        int rows = _deskController.Rows, cols = _deskController.Cols;
        for (int row = 0; row < rows; row++)
        {
            for (int col = 0; col < cols; col++, i++)
            {
                var cell = _deskController.Cells[i];
                // Every cell's barrier flag is cleared first, so a rebuilt board does not keep
                // barrier state from an earlier layout or a toggled barrier.
                cell.IsBarrier = false;

                string c = InitialLayout[row, col].ToLowerInvariant();
                if (c.Length == 0)
                {
                    continue;
                }

                switch (c[0])
                {
                    case 'b':
                        cell.IsBarrier = true;
                        break;
                    case 'n':
                        // N and N1 start the barrier on; N0, or any other second character, starts
                        // it off.
                        _puzzleBarriers[i] = PuzzleBarrier.New(_deskController, cell, c.Length == 1 || c[1] == '1');
                        break;
                    case 't':
                        int identifier = c.Length == 1 ? 0 : int.Parse(c.Remove(0, 1));
                        _targets[i] = PuzzleTarget.New(_deskController, cell, identifier);
                        break;
                    default:
                        // Text that is not an integer makes int.Parse throw; a negative index such
                        // as -1 leaves the cell empty.
                        int puzzleElementIndex = int.Parse(c);
                        if (puzzleElementIndex >= 0)
                        {
                            PuzzleElement.New(_deskController, cell, puzzleElementIndex);
                        }
                        break;
                }
            }
        }
    }

    [UsedImplicitly]
    private void OnDestroy()
    {
        _deskController.Activating -= DeskControllerOnActivating;
        _deskController.Deactivated -= DeskControllerOnDeactivated;
        _deskController.Moved -= DeskControllerOnMoved;
        _deskController.MoveStarted -= DeskControllerOnMoveStarted;
    }

    private void DeskControllerOnActivating(object sender, EventArgs eventArgs)
    {
        EventTools.Notify(Activated, this, eventArgs);
    }

    private void DeskControllerOnDeactivated(object sender, EventArgs eventArgs)
    {
        EventTools.Notify(Deactivated, this, eventArgs);
    }

    /// <summary>
    /// The source check comes first, so a key leaving its own target is tagged MovingFromTarget
    /// even when the destination holds a matching target too.
    /// </summary>
    private void DeskControllerOnMoveStarted(object sender, EventArgs eventArgs)
    {
        int i = _deskController.MovingContextsCount;
        while (--i >= 0)
        {
            var context = _deskController.MovingContexts[i];

            var srcTarget = _targets[context.SrcCell.Index];
            var dstTarget = _targets[context.DstCell.Index];

            if (srcTarget != null && srcTarget.Identifier == context.Tile.PuzzleElement.Identifier)
            {
                context.Tile.PuzzleElement.State = PuzzleElement.MovingState.MovingFromTarget;
            }
            else if (dstTarget != null && dstTarget.Identifier == context.Tile.PuzzleElement.Identifier)
            {
                context.Tile.PuzzleElement.State = PuzzleElement.MovingState.MovingToTarget;
            }
            else
            {
                context.Tile.PuzzleElement.State = PuzzleElement.MovingState.Idle;
            }
        }
    }

    /// <summary>
    /// A zero count means nothing moved, so no check runs; the count is zeroed here so a later
    /// Moved with no new move does not run the pass check again.
    /// </summary>
    private void DeskControllerOnMoved(DeskController sender)
    {
        if (_deskController.MovingContextsCount == 0)
        {
            return;
        }
        _deskController.MovingContextsCount = 0;

        PassPuzzleIfCan();
    }

    /// <summary>
    /// Only occupied cells are tested, so targets left empty do not block a pass; every key is
    /// reset to Idle and every barrier refreshes, since a move can free or fill a barrier cell.
    /// </summary>
    private void PassPuzzleIfCan()
    {
        // Runs before the pass test on every check, including the one from SkipForTest, but
        // notifies only once.
        if (SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Number == 1 &&
            !_isPuzzle01FirstMoveNotified)
        {
            SceneSingleton<GameScene>.Instance.UIManager.Puzzle01FirstMove.Invoke();
            _isPuzzle01FirstMoveNotified = true;
        }
        bool passed = true;
        int i = _deskController.Cells.Length;
        while (--i >= 0)
        {
            var cell = _deskController.Cells[i];
            if (cell.Tile != null)
            {
                var target = _targets[i];
                if (target == null || target.Identifier != cell.Tile.PuzzleElement.Identifier)
                {
                    passed = false;
                }
                cell.Tile.PuzzleElement.State = PuzzleElement.MovingState.Idle;
            }

            var puzzleBarrier = _puzzleBarriers[i];
            if (puzzleBarrier != null)
            {
                puzzleBarrier.UpdateIsOn();
            }
        }

        if (passed)
        {
            PassPuzzle();
        }
    }

    /// <summary>
    /// The desk is paused before anything else so no move can start during the solved animations.
    /// </summary>
    private void PassPuzzle()
    {
        _deskController.Pause();
        EventTools.Notify(Passed, this);

        PassPuzzleElement(0);

        int i = _targets.Length;
        while (--i >= 0)
        {
            var target = _targets[i];
            if (target != null)
            {
                target.gameObject.SetActive(false);
            }
            else
            {
                // Barriers are notified only on cells without a target.
                var puzzleBarrier = _puzzleBarriers[i];
                if (puzzleBarrier != null)
                {
                    puzzleBarrier.NotifyPuzzlePassed();
                }
            }
        }

        if (_puzzleButtonRoot != null && _puzzleButtonRoot.childCount != 0)
        {
            var buttonTransform = _puzzleButtonRoot.GetChild(0);
            if (buttonTransform)
            {
                var puzzleButton = buttonTransform.GetComponent<PuzzleButton>();
                if (puzzleButton != null)
                {
                    puzzleButton.NotifyPuzzlePassed();
                }
            }
        }

        SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("PuzzleCompleted");
    }

    /// <summary>
    /// Chains the keys' solved animations: the completion callback of key n starts key n+1.
    /// elementIndex is already incremented when the lambda and the second argument are built, so
    /// with 3 tiles only the call for tile 2 sees elementIndex == 3 == Count and passes
    /// Solved2CompletedCallback. Needs at least one tile, since Tiles[0] is read first.
    /// </summary>
    private void PassPuzzleElement(int elementIndex)
    {
        _deskController.Tiles[elementIndex++].PuzzleElement.
            SetKeyPuzzleSolved(() =>
            {
                if (elementIndex < _deskController.Tiles.Count)
                    PassPuzzleElement(elementIndex);
            }, (elementIndex == _deskController.Tiles.Count) ? Solved2CompletedCallback : (PuzzleElement.AnimationCompletedCallback)null);
    }

    /// <summary>
    /// Advances the game past this puzzle's step, then stops the desk.
    /// </summary>
    private void Solved2CompletedCallback()
    {
        SceneSingleton<GameScene>.Instance.GameProgress.GoNextStep(_progress);
        Stop();
    }

    /// <summary>
    /// Rebuilds the board, then flies each key from its FromPointsController point back to its
    /// board position, staggered by delayBetweenKeys. Resume is scheduled after the last landing
    /// plus PuzzleTutorialDelay: with 4 keys, delay 0.2 and time 0.5, keys land between 0.5 and 1.1
    /// seconds and Resume runs at 4 × 0.2 + 0.5 + 0.8 = 2.1 seconds.
    /// </summary>
    public void PlaceKeysAtTheirPlaces()
    {
        Reset();

        SceneSingleton<GameScene>.Instance.FromPointsController.SetActivePointsCount(_deskController.Tiles.Count);

        float time = SceneSingleton<GameScene>.Instance.GameplaySettings.PuzzleFromCameraTime;
        float delayBetweenKeys = SceneSingleton<GameScene>.Instance.GameplaySettings.PuzzleFromCameraDelayBetweenKeys;
        Invoke("Resume", _deskController.Tiles.Count * delayBetweenKeys + time + PuzzleTutorialDelay);

        int i = _deskController.Tiles.Count;
        while (--i >= 0)
        {
            var tileTransform = _deskController.Tiles[i].transform;
            tileTransform.gameObject.SetActive(true);

            // The board position is saved before the key is moved to its point, so the tween can
            // return it there in local space.
            var localPosition = tileTransform.localPosition;

            tileTransform.position = SceneSingleton<GameScene>.Instance.FromPointsController.Points[i].transform.position;

            var parameters = iTween.Hash("position", localPosition,
                "islocal", true,
                "easetype", SceneSingleton<GameScene>.Instance.GameplaySettings.PuzzleFromCameraEase,
                "time", time,
                "delay", i * delayBetweenKeys);
            // With time 0.5, key 0's sound starts at 0.5 - 0.3 = 0.2 seconds, 0.3 seconds before
            // it lands.
            Invoke("OnPlaceKeyStart", i * delayBetweenKeys + time - PlaceKeySoundLength);
            iTween.MoveTo(tileTransform.gameObject, parameters);
        }
    }

    private void OnPlaceKeyStart()
    {
        SceneSingleton<GameScene>.Instance.SoundManager.PlaySound("TileAppearing");
    }

    public void HideKeys()
    {
        int i = _deskController.Tiles.Count;
        while (--i >= 0)
        {
            _deskController.Tiles[i].gameObject.SetActive(false);
        }
    }

    [UsedImplicitly]
    private void Update()
    {
        // The highlight sound fades out whenever the desk is not playing or is paused.
        if (!_deskController.IsPlaying || _deskController.IsPaused)
        {
            UpdateHighlightingAudio(0);
            return;
        }

        float audioIntensity = 0f;
        int i = _deskController.MovingContextsCount;

        if (i == 0)
        {
            
            // Only j equal to the tile's cell index can match, so this looks up that cell's
            // target; one key resting on its matching target sets full intensity.
            foreach (Tile tile in _deskController.Tiles)
            {
                for (int j = 0; j < _targets.Length; j++)
                    if (_targets[j] != null && j == tile.Cell.Index && tile.PuzzleElement.Identifier == _targets[j].Identifier)
                        audioIntensity = 1f;
            }
            UpdateHighlightingAudio(audioIntensity);
            
            return;
        }

        // Progress t is measured from the last context only, as the ratio of distances, and is then
        // shared by all moving keys. For example, halfway along the path gives t = 0.5.
        var context = _deskController.MovingContexts[--i];
        var srcToDstDistance = (context.DstPos - context.SrcPos).magnitude;
        var srcToTileDistance = (context.Tile.MyTransform.localPosition - context.SrcPos).magnitude;
        var t = srcToTileDistance / srcToDstDistance;
        float intensity = context.Tile.PuzzleElement.UpdateOverTargetIntencity(t);
        if (intensity > audioIntensity)
        {
            audioIntensity = intensity;
        }

        while (--i >= 0)
        {
            intensity = _deskController.MovingContexts[i].Tile.PuzzleElement.UpdateOverTargetIntencity(t);
            if (intensity > audioIntensity)
            {
                audioIntensity = intensity;
            }
        }
        UpdateHighlightingAudio(audioIntensity);
    }

    /// <summary>
    /// Moves volume toward intensity by at most deltaTime × 0.75 per call and never overshoots:
    /// volume 0.2 with target 1 and deltaTime 0.02 becomes 0.215.
    /// </summary>
    public void UpdateHighlightingAudio(float intensity)
    {
        var delta = Time.deltaTime * _highlightAudioVelocity;
        float volume = _highlightAudioSource.volume;
        if (volume < intensity)
        {
            volume += delta;
            if (volume > intensity)
            {
                volume = intensity;
            }
        }
        else
        {
            volume -= delta;
            if (volume < intensity)
            {
                volume = intensity;
            }
        }
        _highlightAudioSource.volume = volume;
    }
}
