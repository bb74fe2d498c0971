/*
 * Level01 places a tutorial key in front of the level's normal key progression. While that key
 * stays closed, the level reports the reserved theme state, plays on the first desk settings under
 * DesksSettings and introduces the tutorial key's obstacle. Each match subtracts its tile count
 * from _matchesCountToPass. When the count reaches zero, one tutorial key part opens, the Keys
 * introducing is marked as played, and the next board removal stops tile generation and opens
 * _openedPartsCountAfterTutorial parts of the current key.
 */
using Fentalia;
using UnityEngine;

public class Level01 : Level
{
    #region Fields

    #region Inspector

    [SerializeField]
    private LevelStone _tutorialKey;
    [SerializeField]
    private int _openedPartsCountAfterTutorial;
    [SerializeField]
    private int _matchesCountToPass = 7;

    #endregion

    #region Non-inspector

    private DeskSettings _tutorialDeskSettings;

    #endregion

    #endregion

    #region Properties

    public override int ThemeStateNumber
    {
        get
        {
            // While the tutorial key is closed, the reserved state count is used. Afterwards, the
            // state is one above the base state.
            if (!_tutorialKey.IsOpened)
            {
                return GameScene.Instance.GameplaySettings.ReservedStatesCount;
            }
            return base.ThemeStateNumber + 1;
        }
    }

    protected override DeskSettings CurrentDeskSettings
    {
        get
        {
            if (_tutorialKey.IsOpened)
            {
                return base.CurrentDeskSettings;
            }
            return _tutorialDeskSettings;
        }
    }

    protected override UnityEngine.Events.UnityEvent LevelCompletedEvent
    {
        get { return GameScene.Instance.UIManager.Level1; }
    }

    #endregion

    #region Methods

    public override IntroducingId GetObstacleIntroducingId()
    {
        if (!_tutorialKey.IsOpened)
        {
            return _tutorialKey.IntroducingId;
        }
        return base.GetObstacleIntroducingId();
    }

    protected override void LoadDeskSettings()
    {
        // The base settings load first, and the tutorial board then comes from the first child of
        // DesksSettings.
        base.LoadDeskSettings();

        _tutorialDeskSettings = GameScene.Instance.DesksSettings.GetChild(0).GetComponentInChildren<DeskSettings>();
    }

    protected override void DeskOnMatched(DeskController deskController, DeskControllerMatchedEventArgs args)
    {
        base.DeskOnMatched(deskController, args);

        if (!_tutorialKey.IsOpened)
        {
            _matchesCountToPass -= args.TilesCount;

            if (_matchesCountToPass <= 0)
            {
                _tutorialKey.OpenPart();
                GameScene.Instance.UIManager.IntroducingController.MarkIntroducingPlayed(IntroducingId.Keys);
                PrepareObstacleIntroducingIfNeeded();
            }
        }
    }

    protected override void DeskOnRemoved(object sender, DeskControllerRemovedEventArgs deskControllerRemovedEventArgs)
    {
        if (_matchesCountToPass <= 0)
        {
            // Setting int.MaxValue lets this branch run only once, so later removals go to the
            // base handling.
            _matchesCountToPass = int.MaxValue;

            deskControllerRemovedEventArgs.ShouldStopGeneratingNewTiles = true;

            var i = _openedPartsCountAfterTutorial;

            // Runs exactly _openedPartsCountAfterTutorial times. A value of zero or less opens
            // nothing.
            while (--i >= 0)
            {
                OpenCurrentKeyPart();
            }

            UpdateStonesAndStonePartsCount(false);

            CleanDeskIfReady();
        }
        else
        {
            base.DeskOnRemoved(sender, deskControllerRemovedEventArgs);
        }
    }

    public override bool IsPassingProgress(int progress)
    {
        // Progress values that belong to tutorial key parts count as passing this level before the
        // base parts are checked.
        if (_tutorialKey.IsPassingProgress(progress))
        {
            return true;
        }

        return base.IsPassingProgress(progress);
    }

    public override void SyncGameProgressForTestImmediate()
    {
        _tutorialKey.SyncGameProgressForTestImmediate();

        base.SyncGameProgressForTestImmediate();
    }

    #endregion
}
