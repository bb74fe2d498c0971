/*
 * Level11 is the final, endless level. Its boards use desk settings drawn at random from the pool
 * that every level contributes. After its puzzle is passed, opening a sibling level's door makes
 * that sibling its environment: its own scene is unloaded and the sibling's is loaded, and the
 * theme, scene loader and level number are taken from the sibling until the back button restores
 * its own. Each key opening advances a counter that picks the borrowed theme's state. Removing the
 * board while the key is opened closes the key and cleans the desk for a new one.
 */
using System;

using Fentalia;

using UnityEngine;

public class Level11 : Level
{
    #region Fields

    #region Inspector

    public Transform About;

    #endregion

    #region Non-inspector

    private Level[] _siblings;
    private Level _environmentLevel;
    private int _themeStateNumber;

    #endregion

    #endregion

    #region Properties

    public int EnvironmentLevelNumber
    {
        get
        {
            if (_environmentLevel == null)
            {
                // With no borrowed environment, this level reports 11 as its number.
                return 11;
            }

            return _environmentLevel.Number;
        }
    }

    public override Theme Theme
    {
        get
        {
            if (_environmentLevel == null)
            {
                return base.Theme;
            }

            return _environmentLevel.Theme;
        }
    }

    public override int ThemeStateNumber
    {
        get
        {
            if (_environmentLevel == null)
            {
                return base.ThemeStateNumber;
            }

            // For example, with 2 reserved states and 5 states in total, the counter moves through
            // 2, 3 and 4, and the value 5 resets it to 2.
            var reservedStatesCount = GameScene.Instance.GameplaySettings.ReservedStatesCount;
            var totalStatesCount = _environmentLevel.Theme.States.Length;

            // Cycles through the non-reserved states of the borrowed theme, wrapping back to the
            // first one past the reserved range; each new key advances the counter.
            if (_themeStateNumber < reservedStatesCount || _themeStateNumber >= totalStatesCount)
            {
                _themeStateNumber = reservedStatesCount;
            }

            return _themeStateNumber;
        }
    }

    public override LevelSceneLoader LevelSceneLoader
    {
        get
        {
            if (_environmentLevel == null)
            {
                return base.LevelSceneLoader;
            }

            return _environmentLevel.LevelSceneLoader;
        }
    }

    protected override DeskSettings CurrentDeskSettings
    {
        get { return GameScene.Instance.LevelController.EndlessModeDeskSettings.RandomElement(); }
    }

    #endregion

    #region Methods

    public void SetSiblings(Level[] allLevels)
    {
        // Copies every entry of allLevels except the last, which is this level, and subscribes to
        // each sibling's DoorOpened event.
        _siblings = new Level[allLevels.Length - 1];

        var i = _siblings.Length;

        while (--i >= 0)
        {
            var sibling = _siblings[i] = allLevels[i];
            sibling.DoorOpened += SiblingOnDoorOpened;
        }
    }

    public override void SetDoorButtonActive(bool isActive)
    {
        base.SetDoorButtonActive(isActive);

        // Once this level is opening with its puzzle passed, sibling door buttons follow its own,
        // so a sibling can be picked as the environment.
        if (IsOpening && Puzzle.IsPassed)
        {
            var i = _siblings.Length;

            while (--i >= 0)
            {
                _siblings[i].SetDoorButtonActive(isActive);
            }
        }
    }

    public override Transform GetDoorTransform()
    {
        // After the puzzle is passed, the About transform stands in for the door. LevelController
        // uses it to find the level nearest the screen centre.
        return Puzzle.IsPassed ? About : DoorButton.transform;
    }

    protected override void OnLevelWillOpen()
    {
        // Does not call the base method. It only advances the theme-state counter and raises the
        // UI Key event.
        ++_themeStateNumber;
        GameScene.Instance.UIManager.Key.Invoke();
    }

    protected override void DeskOnRemoved(object sender, DeskControllerRemovedEventArgs deskControllerRemovedEventArgs)
    {
        // Does nothing unless the key is opened. The base removal handling is not called.
        if (IsOpened)
        {
            deskControllerRemovedEventArgs.ShouldStopGeneratingNewTiles = true;

            Close();
            OnCleanDeskForNewKey();
        }
    }

    protected override void UiManagerOnBackButtonClicked(object sender, EventArgs eventArgs)
    {
        // The environment scene is unloaded before this level's own scene is reloaded. The poke
        // then lets listeners pick up the restored theme and scene.
        if (_environmentLevel != null)
        {
            _environmentLevel.UnloadMyScene();
            _environmentLevel = null;

            LoadMyScene();
            GameScene.Instance.LevelController.PokeCurrentLevelChanged();
        }

        base.UiManagerOnBackButtonClicked(sender, eventArgs);
    }

    private void SiblingOnDoorOpened(Level level)
    {
        if (IsOpening && Puzzle.IsPassed)
        {
            // The environment must be set before the swap, because LevelSceneLoader and Theme
            // already read it when listeners are poked.
            _environmentLevel = level;

            UnloadMyScene();

            _environmentLevel.LoadMyScene();
            GameScene.Instance.LevelController.PokeCurrentLevelChanged();

            StartLevelGameplay();
            // The looped sound index is the sibling's number minus one, placed at the sibling's
            // door button.
            GameScene.Instance.SoundManager.PlayLoopedSfx(level.Number - 1, level.DoorButton.transform, true);
        }
    }

    public override void DeskOnDeactivated(object sender, EventArgs eventArgs)
    {
        // A board stopped before DeskOnRemoved closed the collected key closes it here, so the
        // last door is not closed as if a next level followed.
        if (IsOpened)
            Close();

        base.DeskOnDeactivated(sender, eventArgs);
        
        // Restores this level's own looped sound after a board ends, replacing any borrowed
        // sibling sound; sound indexes are level number minus one.
        GameScene.Instance.SoundManager.PlayLoopedSfx(Number - 1, null, true);
    }

    protected override void OnDestroy()
    {
        // Unsubscribes every sibling, relying on SetSiblings having run.
        var i = _siblings.Length;

        while (--i >= 0)
        {
            _siblings[i].DoorOpened -= SiblingOnDoorOpened;
        }

        base.OnDestroy();
    }
    #endregion
}
