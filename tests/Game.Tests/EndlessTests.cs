/*
 * Tests the last level's endless play: its door, collecting a key on a saved board, a sibling door
 * lending its theme and scene until Back, the pool of endless boards and the opened door's looped
 * sound. Start runs the game twice on one folder: the first run sets the progress and saves a tile
 * map, and the second run loads them as a returning player would. The tests then move through
 * rooms with Host clicks, arrow keys and timed runs, and read level, theme, scene and sound state,
 * some of it private, through MainScene.Get.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class EndlessTests
	{
		/// <summary>
		/// Starts the game with the given level's puzzle passed; with a key board, one key part before
		/// the end instead, the desk coming back with a saved board of the pool (Level01's first)
		/// whose key tile two moves (left, up) match twice.
		/// </summary>
		private static GameScene Start(int level, bool keyBoard = false)
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder, 1f);
			// One step short of MaxProgress leaves a single key part to collect; otherwise the
			// level's puzzle counts as just passed.
			var progress = keyBoard ? scene.GameProgress.MaxProgress - 1 : Level(scene, level).Puzzle.Progress;
			scene.GameProgress.SetProgressHard(progress);
			if (keyBoard)
			{
				// In row-major order on the 5×5 board, indexes 0, 1, 3, 5 and 15 put tiles at row
				// 0 columns 0, 1 and 3, at row 1 column 0 and at row 3 column 0.
				var layout = Enumerable.Range(0, 25).Select(i => new CellSettings { TileType = i == 0 || i == 1 || i == 3 || i == 5 || i == 15 ? TileType.First : TileType.None }).ToArray();
				layout[0].Bonus = Bonus.Special;
				scene.SettingsController.SaveTileMap(new PersistentDeskSettings { Progress = progress, DeskGroup = 2, Desk = 0, Layout = layout });
			}
			// The second start on the same folder loads the progress and tile map just saved.
			return TestGame.Start(folder);
		}

		private static Level Level(GameScene scene, int number)
		{
			// Passing true includes inactive levels, so any level can be found whatever room is
			// showing.
			return scene.LevelController.GetComponentsInChildren<Level>(true).First(l => l.Number == number);
		}

		private static void CollectTheKey()
		{
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Host.PressKey(KeyCode.UpArrow);
			TestGame.Run(3f);
		}

		private static void Back()
		{
			Host.Click("Pause");
			Host.Click("Back");
			TestGame.Run(5f);
		}

		[Fact]
		public void TheLastDoorPlaysEndlesslyAndASiblingDoorLendsItsLookUntilBack()
		{
			var scene = Start(11, keyBoard: true);
			var endless = (Level11)scene.LevelController.CurrentLevel;
			Assert.True(Host.Click("Door11"));
			TestGame.Run(8f);
			Assert.True(scene.DeskController.IsPlaying);

			CollectTheKey();
			// Collecting the last part leaves the progress at the endless puzzle's own value and
			// counts one closed key.
			Assert.Equal(endless.Puzzle.Progress, scene.GameProgress.Progress);
			Assert.Equal(1, endless.ClosedKeysCount);
			TestGame.Run(5f);
			Assert.True(scene.DeskController.IsPlaying && !scene.DeskController.IsPaused);
			// The new board must hold a key part again, so endless play goes on.
			Assert.Contains(scene.DeskController.Tiles, t => t.Bonus == Bonus.Special);

			Back();
			Assert.True(Host.Click("Door5"));
			TestGame.Run(8f);
			Assert.Same(Level(scene, 5).Theme, scene.ThemeController.SelectedTheme);
			Assert.True(scene.DeskController.IsPlaying);

			Back();
			Assert.Same(endless.Theme, scene.ThemeController.SelectedTheme);
			// After Back the last level's environment number is 11 again.
			Assert.Equal(11, endless.EnvironmentLevelNumber);
		}

		/// <summary>
		/// Back between the endless key's match and its board's removal: the key closes all the same,
		/// the last door stays and plays on with its own looped sound.
		/// </summary>
		[Fact]
		public void ABoardLeftAsTheEndlessKeyOpensClosesTheKeyAndKeepsTheDoor()
		{
			var scene = Start(11, keyBoard: true);
			var endless = (Level11)scene.LevelController.CurrentLevel;
			Host.Click("Door11");
			TestGame.Run(8f);
			Host.PressKey(KeyCode.LeftArrow);
			TestGame.Run(2f);
			Host.PressKey(KeyCode.UpArrow);
			// Steps frame by frame, up to 300 frames, so Back comes just after the key opens and
			// before the board is removed.
			for (var i = 0; i < 300 && !endless.IsOpened; i++)
				Host.Frame(TestGame.FrameTime);
			Assert.True(endless.IsOpened);

			var logged = new System.Collections.Generic.List<string>();
			Host.Logged += logged.Add;
			Back();
			Host.Logged -= logged.Add;
			// Every line logged during Back is kept, and none may begin with "Exception".
			Assert.DoesNotContain(logged, line => line.StartsWith("Exception"));
			Assert.Equal(1, endless.ClosedKeysCount);
			// Reads the sound manager's private looped-sound field and its Index through
			// reflection.
			Assert.Equal(10, MainScene.Get<int>(MainScene.Get<object>(scene.SoundManager, "_loopedSfx"), "Index"));
			Assert.True(Host.Click("Door11"));
			TestGame.Run(8f);
			Assert.True(scene.DeskController.IsPlaying);
		}

		[Fact]
		public void ThePoolHoldsTheEndlessBoardsOfEveryPlayedLevel()
		{
			var scene = TestGame.Start(TestGame.NewFolder(), 1f);
			var levels = scene.LevelController.LevelsCount();
			var boards = Enumerable.Range(0, levels)
				.SelectMany(n => scene.DesksSettings.GetChild(n + 1).GetComponentsInChildren<DeskSettings>())
				.Where(board => board.UseInEndlessMode);
			// Assert.Equal compares the two sequences in order, so the pool must list groups 1 to
			// levelsCount in child order.
			Assert.Equal(boards, scene.LevelController.EndlessModeDeskSettings);
			Assert.DoesNotContain(scene.DesksSettings.GetChild(0).GetComponentInChildren<DeskSettings>(), scene.LevelController.EndlessModeDeskSettings);
		}

		[Theory]
		[InlineData(true, 5)]
		[InlineData(false, 11)]
		public void ASiblingDoorLendsItsSceneOnlyToTheEndlessLevel(bool endless, int environment)
		{
			// The endless case starts at level 11, the other at level 5, both with the puzzle
			// passed.
			var scene = Start(endless ? 11 : 5);
			Assert.True(Host.Click("Door5"));
			TestGame.Run(8f);
			var level11 = (Level11)Level(scene, 11);
			Assert.Equal(environment, level11.EnvironmentLevelNumber);
			Assert.True(SceneManager.GetSceneByName("Level05").isLoaded);
			Assert.Equal(endless ? "Level05" : "Level11", level11.LevelSceneLoader.LevelSceneName);
			if (!endless)
				return;

			// While the sibling's scene is borrowed the last level's own scene is unloaded, and
			// Back swaps them back.
			Assert.False(SceneManager.GetSceneByName("Level11").isLoaded);
			Back();
			Assert.True(SceneManager.GetSceneByName("Level11").isLoaded);
			Assert.False(SceneManager.GetSceneByName("Level05").isLoaded);
		}

		[Fact]
		public void TheBorrowedThemeStateHoldsWhileReadAndMovesOnWithAKey()
		{
			var scene = Start(11, keyBoard: true);
			var level11 = (Level11)scene.LevelController.CurrentLevel;
			Host.Click("Door5");
			TestGame.Run(8f);
			var state = level11.ThemeStateNumber;
			// The first borrowed state is the first one after the reserved states.
			Assert.Equal(scene.GameplaySettings.ReservedStatesCount, state);
			Assert.Same(Level(scene, 5).Theme.States[state], scene.ThemeController.GetCurrentState());

			CollectTheKey();
			Assert.Equal(state + 1, level11.ThemeStateNumber);
			// Reading the number twice shows that a read alone does not advance it; only the key
			// moved it on by one.
			Assert.Equal(state + 1, level11.ThemeStateNumber);
		}

		[Fact]
		public void TheOpenedLastDoorKeepsItsOwnLoopedSound()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder, 1f);
			scene.GameProgress.SetProgressHard(Level(scene, 11).Puzzle.Progress);
			string looped = null;
			// Keeps only the latest line containing "play Looped".
			System.Action<string> logged = line => looped = line.Contains("play Looped") ? line : looped;
			Host.Logged += logged;
			try
			{
				TestGame.Start(folder, 1f);
			}
			finally
			{
				Host.Logged -= logged;
			}
			// The trailing space keeps a longer index that begins with 10 from matching.
			Assert.Contains("Looped 10 ", looped);
		}
	}
}
