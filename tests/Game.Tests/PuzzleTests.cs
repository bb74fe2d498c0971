using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>A level's key puzzle is solved and the next door opens.</summary>
	public class PuzzleTests
	{
		/// <summary>Starts in the room with level n's puzzle to pass, its keys placed from the button.</summary>
		private static DeskController PlayPuzzle(string folder, int level)
		{
			var scene = TestGame.Start(folder);
			PlayerPrefs.SetInt("GameProgress.Progress", Level(scene, level).Puzzle.Progress - 1);
			scene = TestGame.Start(folder);
			Assert.True(Host.Click("PuzzleButton" + level));
			TestGame.Run(6f);
			return Level(scene, level).Puzzle.GetComponent<DeskController>();
		}

		private static Level Level(GameScene scene, int number) =>
			scene.LevelController.GetComponentsInChildren<Level>(true).First(l => l.Number == number);

		/// <summary>The puzzle's cells a row a line: a key's number, '#' a barrier, '.' else.</summary>
		private static string Board(DeskController desk) => string.Join("|", Enumerable.Range(0, desk.Rows).Select(row =>
			new string(desk.Cells.Skip(row * desk.Cols).Take(desk.Cols).Select(c =>
				c.Tile != null ? (char)('0' + c.Tile.PuzzleElement.Identifier) : c.IsBarrier ? '#' : '.').ToArray())));

		private static void Press(KeyCode key)
		{
			Host.PressKey(key);
			TestGame.Run(1f);
		}

		[Fact]
		public void KeysSlidOntoTheirTargetsPassThePuzzleAndOpenTheDoorForGood()
		{
			var folder = TestGame.NewFolder();
			var desk = PlayPuzzle(folder, 2);
			var scene = GameScene.Instance;
			var level = Level(scene, 2);
			var log = new List<string>();
			Host.Logged += log.Add;
			try
			{
				Assert.Equal("....|#...|....|01..", Board(desk));
				Press(KeyCode.UpArrow);
				Press(KeyCode.UpArrow);
				Assert.Equal("....|#1..|0...|....", Board(desk));
				Host.Click("Pause");
				Press(KeyCode.UpArrow);
				Assert.Equal("....|#1..|0...|....", Board(desk));
				Host.Click("PauseClose");

				Assert.True(Host.Click("BoardButton(Clone)"));
				Assert.Equal("....|.1..|0...|....", Board(desk));
				Press(KeyCode.UpArrow);
				Press(KeyCode.UpArrow);
				TestGame.Run(5f);
			}
			finally
			{
				Host.Logged -= log.Add;
			}
			Assert.Equal(level.Puzzle.Progress, scene.GameProgress.Progress);
			Assert.Contains("[analytics] Passed Puzzle 2", log);
			Assert.Contains(log, line => line.StartsWith("[audio] play Looped 1 "));
			Assert.Equal(70f, scene.transform.Find("Room/Doors/D2/D2L").localEulerAngles.z, 1);
			Assert.Equal(CameraPoint.Cube, scene.CameraController.CurrentPoint);

			// The progress is kept: the next start opens the level's door in the room.
			scene = TestGame.Start(folder);
			Assert.True(Level(scene, 2).IsOpening && Level(scene, 2).Puzzle.IsPassed);
			Assert.True(Host.Click("Door2"));
		}

		/// <summary>A key on another key's target counts nothing, a barrier stops a key, a blocked move springs
		/// back, a key on its own target hums, and the puzzle passes only with every key on its own.</summary>
		[Fact]
		public void OnlyEveryKeyOnItsOwnTargetPassesThePuzzle()
		{
			var desk = PlayPuzzle(TestGame.NewFolder(), 3);
			var puzzle = desk.GetComponent<Puzzle>();
			var hum = GameScene.Instance.LevelController.GetComponent<AudioSource>();
			Assert.Equal("....|..#.|....|01..", Board(desk));
			// A swipe against the edge moves nothing and does not hold back the next move.
			var key = Camera.main.WorldToScreenPoint(desk.Cells[3 * desk.Cols].transform.position);
			Host.Drag(key, key - new Vector3(0f, Screen.height / 4f, 0f), 0.3f);
			TestGame.Run(1f);

			Press(KeyCode.RightArrow);
			Press(KeyCode.UpArrow);
			Press(KeyCode.UpArrow);
			Press(KeyCode.UpArrow);
			Assert.Equal(".0..|..#.|..1.|....", Board(desk));
			var from = Camera.main.WorldToScreenPoint(desk.Cells[2 * desk.Cols + 2].transform.position);
			Host.Drag(from, from + new Vector3(0f, Screen.height / 4f, 0f), 0.3f);
			TestGame.Run(1f);
			Assert.Equal(".0..|..#.|..1.|....", Board(desk));
			Assert.All(desk.Tiles, tile => Assert.True(Vector3.Distance(tile.Cell.transform.localPosition, tile.transform.localPosition) < 1e-4f));
			Press(KeyCode.UpArrow);
			Assert.Equal(".0..|..#.|..1.|....", Board(desk));
			Assert.All(desk.Tiles, tile => Assert.True(Vector3.Distance(tile.Cell.transform.localPosition, tile.transform.localPosition) < 1e-4f));
			Assert.Equal(0f, hum.volume);
			Assert.False(puzzle.IsPassed);

			Press(KeyCode.LeftArrow);
			Assert.Equal("0...|..#.|.1..|....", Board(desk));
			Assert.True(hum.volume > 0.5f);
			Press(KeyCode.UpArrow);
			Assert.False(puzzle.IsPassed);
			Press(KeyCode.UpArrow);
			TestGame.Run(3f);
			Assert.True(puzzle.IsPassed);
		}

		/// <summary>A key dragged toward its own target glows and hums in step with the way it has come.</summary>
		[Fact]
		public void AKeyDraggedTowardItsTargetGlowsByTheWayItHasCome()
		{
			var desk = PlayPuzzle(TestGame.NewFolder(), 3);
			Press(KeyCode.UpArrow);
			Press(KeyCode.UpArrow);
			var key = desk.Cells[desk.Cols].Tile;
			Vector3 Screen(Transform cell) => Camera.main.WorldToScreenPoint(cell.position);
			var from = Screen(desk.Cells[desk.Cols].transform);
			var to = Screen(desk.Cells[0].transform);

			Host.SetMousePosition(from);
			Host.SetMouseButton(0, true);
			TestGame.Run(0.1f);
			Host.SetMousePosition(Vector3.Lerp(from, to, 0.75f));
			TestGame.Run(1f);
			var glow = key.GetComponent<Fentalia.GameObjectEffects>().EffectContexts[0].Effect.Float0;
			Host.SetMouseButton(0, false);
			Assert.Equal(0.75f, glow, 2);
		}
	}
}
