/*
 * Checks the board's obstacles by dealing fixed layouts, pressing or dragging moves, and reading
 * the board back. DeskTests.Show gives each row as five characters with a '/' separator, so At
 * reads index row × 6 + col, while the desk's Cells list is indexed row × 5 + col. For example,
 * row 3 col 3 is character 21 but cell 18. Several tests capture Host.Logged around a move to
 * check that no exception was logged.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>The desk's obstacles behave by their rules.</summary>
	public class ObstacleTests
	{
		private static char At(DeskController desk, int row, int col)
		{
			return DeskTests.Show(desk)[row * 6 + col];
		}

		private static Level Level(GameScene scene)
		{
			// Searches inactive levels too, and finds level 5 by its number.
			return scene.LevelController.GetComponentsInChildren<Level>(true).First(level => level.Number == 5);
		}

		[Fact]
		public void TheTrapLevelsBoardHoldsItsTrapsAndATrapHoldsTheTileThatEntersIt()
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder, 1f);
			// Saves progress up to level 5's puzzle and restarts, so door 5 can be opened. The
			// clicks and waits then play through its intro until the board is dealt.
			scene.GameProgress.SetProgressHard(Level(scene).Puzzle.Progress);
			scene = TestGame.Start(folder);
			Host.Click("Door5");
			TestGame.Run(4f);
			Host.Click("Continue");
			TestGame.Run(1f);
			Host.Click("Continue");
			TestGame.Run(3f);
			var desk = scene.DeskController;
			Assert.Equal(IntroducingId.Trap, Level(scene).GetObstacleIntroducingId());
			// Cells 6 and 18 are row 1 col 1 and row 3 col 3.
			Assert.Equal(CellType.Trap, desk.Cells[6].Type);
			Assert.Equal(CellType.Trap, desk.Cells[18].Type);

			// The layout for level 6 places traps at the same spots, with A beside the first.
			// After left, then right, the A stays caught at (1,1) while the other trap shows
			// empty.
			DeskTests.Deal(scene, 6, ".....", ".tA..", ".....", "...t.", "....B");
			DeskTests.Press(KeyCode.LeftArrow);
			DeskTests.Press(KeyCode.RightArrow);
			Assert.Equal('A', At(desk, 1, 1));
			Assert.Equal('t', At(desk, 3, 3));
		}

		[Fact]
		public void ATileSwaysIdlyUntilItHeadsIntoATrap()
		{
			var desk = DeskTests.Deal(DeskTests.StartFirstBoard(), 1, ".tA..", ".....", ".....", ".....", "....B");
			// The tile at cell 2 sits right of the trap at cell 1; its "Group" child carries the
			// idle sway.
			var group = desk.Cells[2].Tile.transform.Find("Group");
			var sway = group.localPosition;
			TestGame.Run(0.5f);
			Assert.NotEqual(sway, group.localPosition);

			// Heading left into the trap disables both oscillators and zeroes the group's offset.
			DeskTests.Press(KeyCode.LeftArrow);
			Assert.False(group.GetComponent<Fentalia.PositionOscillator>().enabled || group.GetComponent<Fentalia.RotationOscillator>().enabled);
			Assert.Equal(Vector3.zero, group.localPosition);
		}

		[Fact]
		public void BarriersAndBarrierStonesBlockStonesMoveAndOneDirectionStonesMoveOnlyTheirWay()
		{
			var desk = DeskTests.Deal(DeskTests.StartFirstBoard(), 1, "#A.X.", ".S.XA", ".V...", ".H...", ".....");
			DeskTests.Press(KeyCode.LeftArrow);
			// After a left press, only the first four columns are compared. The A beside the
			// barrier and the X stones stay put, while S and H move left and V does not. The A at
			// col 4 is stopped by the X at col 3.
			Assert.Equal(new[] { "#A.X", "S..X", ".V..", "H...", "...." }, DeskTests.Show(desk).Split('/').Select(row => row.Substring(0, 4)));
			Assert.Equal('A', At(desk, 1, 4));

			// On up, V rises to row 1 while H stays, so each of these moves only one way.
			DeskTests.Press(KeyCode.UpArrow);
			Assert.Equal(new[] { "#A.X", "SV.X", "....", "H..." }, DeskTests.Show(desk).Split('/').Take(4).Select(row => row.Substring(0, 4)));
		}

		[Fact]
		public void ATrapCatchesATileKeepsItThroughMovesAndReleasesItWhenItIsMatched()
		{
			var scene = DeskTests.StartFirstBoard();
			var desk = DeskTests.Deal(scene, 1, "tA...", ".....", ".....", "A....", "A....");
			int caught = 0, released = 0;
			desk.Cells[0].Trap.Catched.AddListener(() => caught++);
			desk.Cells[0].Trap.Released.AddListener(() => released++);

			// Left moves the A into the trap. Down moves nothing out of it: the trap's cell shows
			// the caught A and Catched has fired once.
			DeskTests.Press(KeyCode.LeftArrow);
			DeskTests.Press(KeyCode.DownArrow);
			Assert.Equal('A', At(desk, 0, 0));
			Assert.Equal(1, caught);
			Assert.Equal(0, released);

			// Two up presses bring the column-0 A tiles from rows 3 and 4 to rows 1 and 2, making
			// three in a column with the caught one. The match scores 3, fires Released once, and
			// leaves the trap showing empty.
			DeskTests.Press(KeyCode.UpArrow);
			DeskTests.Press(KeyCode.UpArrow, 2f);
			Assert.Equal(3, scene.SettingsController.Score);
			Assert.Equal(1, released);
			Assert.Equal('t', At(desk, 0, 0));
		}

		[Fact]
		public void APortalCarriesATileToItsExitDuringTheMoveHiddenFromMatchingAndNotWhenTheDragReturns()
		{
			var scene = DeskTests.StartFirstBoard();
			var logged = new List<string>();
			Host.Logged += logged.Add;
			var desk = DeskTests.Deal(scene, 1, "iA...", "A....", "A....", ".....", "....o");
			// A half drag left that returns leaves the board and its three tiles unchanged, so no
			// tile went through the portal.
			DeskTests.Drag(desk, Vector2.left, 0.5f, TestGame.FrameTime);
			TestGame.Run(1f);
			Assert.Equal("iA.../A..../A..../...../....o", DeskTests.Show(desk));
			Assert.Equal(3, desk.Tiles.Count);

			// A full left press sends the A at (0,1) through the portal at (0,0) to the exit at
			// (4,4). It does not match the two A tiles in column 0, so the score stays 0, and four
			// tiles are counted.
			DeskTests.Press(KeyCode.LeftArrow);
			Host.Logged -= logged.Add;
			Assert.Equal("iAA", new string(new[] { At(desk, 0, 0), At(desk, 1, 0), At(desk, 2, 0) }));
			Assert.Equal('A', At(desk, 4, 4));
			Assert.Equal(0, scene.SettingsController.Score);
			Assert.Equal(4, desk.Tiles.Count);
			Assert.DoesNotContain(logged, line => line.Contains("Exception"));
		}

		/// <summary>Key parts on the energy level's board get O borders: walls all round, matching only on energy.</summary>
		[Fact]
		public void AnEnergyCellKeysInAnOBorderedKeyPartAndLetsItMatch()
		{
			var scene = DeskTests.StartFirstBoard();
			var logged = new List<string>();
			Host.Logged += logged.Add;
			// Dealt on level 11: the key part at (0,1) slides into the energy cell at (0,0) and
			// matches the A tiles below it.
			var desk = DeskTests.Deal(scene, 11, "ea...", "A....", "A....", ".....", ".aAA.");
			Assert.All(desk.Tiles.Where(tile => tile.Bonus == Bonus.Special), tile => Assert.Equal(BorderType.O, tile.Border.Type));
			DeskTests.Press(KeyCode.LeftArrow, 2f);
			Host.Logged -= logged.Add;
			Assert.Contains(logged, line => line.Contains("EnergyIn"));
			Assert.Equal(3, scene.SettingsController.Score);
			Assert.Equal("a..", new string(new[] { At(desk, 0, 0), At(desk, 1, 0), At(desk, 2, 0) }));
			// Characters 24 to 26 are row 4 cols 0 to 2. The bottom row's key part and two A tiles
			// slide there on the same press but do not match, since only the energy cell lets a
			// bordered key part match.
			Assert.Equal("aAA", DeskTests.Show(desk).Substring(24, 3));
			Assert.DoesNotContain(logged, line => line.Contains("Exception"));
		}

		[Fact]
		public void AMoveWhereNothingSlidesAgainstAFullIncomingEdgeBreaksTheNewTile()
		{
			// Column 4 is full of X and nothing can slide left; the board must come back unchanged
			// and no exception must be logged.
			var desk = DeskTests.Deal(DeskTests.StartFirstBoard(), 1, "a...X", "....X", "....X", "....X", "....X");
			var logged = new List<string>();
			Host.Logged += logged.Add;
			DeskTests.Press(KeyCode.LeftArrow);
			Host.Logged -= logged.Add;
			Assert.Equal("a...X/....X/....X/....X/....X", DeskTests.Show(desk));
			Assert.DoesNotContain(logged, line => line.Contains("Exception"));
		}

		[Fact]
		public void ThePhantomStoneStaysThenJumpsToAnEmptyCellWhenItsCountdownEnds()
		{
			var desk = DeskTests.Deal(DeskTests.StartFirstBoard(), 1, ".....", ".....", "..F..", ".....", "A....");
			var phantom = desk.Cells[12].Tile;
			var states = new List<float>();
			phantom.GetComponent<PhantomSkin>().PhantomState.AddListener(states.Add);
			var moves = 0;
			// Presses alternate up (odd counts) and left until the phantom leaves cell 12, capped
			// at 10.
			while (phantom.Cell.Index == 12 && moves < 10)
			{
				DeskTests.Press(++moves % 2 == 0 ? KeyCode.LeftArrow : KeyCode.UpArrow);
			}
			Assert.NotEqual(12, phantom.Cell.Index);
			Assert.True(moves > 1);
			// Each move reports the countdown as move/moves, so a jump on the 4th move gives 0.25,
			// 0.5, 0.75 and 1.
			Assert.Equal(Enumerable.Range(1, moves).Select(move => (float)move / moves), states, new FloatComparer());
		}

		[Fact]
		public void TheLizardStoneMovesForItsRunThenStaysForItsRest()
		{
			var scene = DeskTests.StartFirstBoard();
			var desk = DeskTests.Deal(scene, 1, ".....", "X...X", "X.L.X", "X...X", "X...X");
			var lizard = desk.Cells[12].Tile;
			var run = scene.GameplaySettings.LizardRunMovesCount;
			var cols = new List<int>();
			// Makes run + 1 presses, alternating left and right, with the X walls keeping the
			// lizard between cols 1 and 2.
			for (var move = 0; move <= run; move++)
			{
				DeskTests.Press(move % 2 == 0 ? KeyCode.LeftArrow : KeyCode.RightArrow);
				cols.Add(lizard.Cell.Col);
			}
			// During its run the lizard follows each press; on the extra press it stays at its
			// last column. With a run of 3: 1, 2, 1, then 1 again.
			Assert.Equal(Enumerable.Range(0, run).Select(move => move % 2 == 0 ? 1 : 2).Append((run - 1) % 2 == 0 ? 1 : 2), cols);
		}

		[Fact]
		public void AKeyPartLosesItsIceInAMatchAndIsAnnihilatedWhenItsMovesRunOut()
		{
			var scene = DeskTests.StartFirstBoard();
			var desk = DeskTests.Deal(scene, 1, "aA.A.", ".....", ".....", ".....", "....B");
			// The A at col 3 slides next to the key part and the other A, scoring 3. The key part
			// stays at (0,0) with its ice counter at 0.
			DeskTests.Press(KeyCode.LeftArrow, 2f);
			Assert.Equal(3, scene.SettingsController.Score);
			Assert.Equal('a', At(desk, 0, 0));
			Assert.Equal(0, desk.Cells[0].Tile.IceCounter);

			// With an annihilation counter of 2, the key part dealt at (2,2) moves once to (2,1),
			// and after the second move no special tile is left.
			scene.GameplaySettings.AnnihilationCounter = 2;
			desk = DeskTests.Deal(scene, 1, ".....", ".....", "..b..", ".....", "....C");
			DeskTests.Press(KeyCode.LeftArrow);
			Assert.Equal('b', At(desk, 2, 1));
			DeskTests.Press(KeyCode.RightArrow);
			Assert.DoesNotContain(desk.Tiles, tile => tile.Bonus == Bonus.Special);
		}

		private class FloatComparer : IEqualityComparer<float>
		{
			public bool Equals(float a, float b) => Mathf.Abs(a - b) < 1e-4f;

			/// <summary>
			/// Every hash is the same, so hashing never separates values that Equals treats as
			/// equal within 1e-4.
			/// </summary>
			public int GetHashCode(float value) => 0;
		}
	}
}
