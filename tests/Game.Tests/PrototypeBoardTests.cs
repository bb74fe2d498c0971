/*
 * Exercises the board prototype scene. Open points the prefs, data and cloud paths at a fresh
 * folder, reloads the scene and returns the DeskMatrix, and Gameplay finds the BasicGameplay that
 * places elements on Play. Tests drive Play, Stop, Pause and Resume, fill cells directly with
 * AddPrefab, and read the board back through Rows and Letters, one letter per element's match
 * group. Cell i of the flat board maps to (i / Cols, i % Cols); with the 5 columns the row strings
 * show, index 12 is (2, 2).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Fentalia;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	public class PrototypeBoardTests
	{
		/// <summary>
		/// PlayerPrefs key read when the scene opens: set to 1, the next Open finds the gameplay
		/// already playing and not paused.
		/// </summary>
		private const string AutoPlayKey = "Fentalia.BasicGameplay.IsAutoPlay";

		[Fact]
		public void PlayPlacesTheInitialElementsAndAutoPlayStartsItOnTheNextStart()
		{
			var folder = TestGame.NewFolder();
			var board = Open(folder);
			Assert.Equal("", Letters(board));
			Assert.True(Host.Click("Play"));
			TestGame.Run(1f);
			// The scene places five initial elements, so a Play on the empty board leaves five
			// letters.
			Assert.Equal(5, Letters(board).Length);
			Assert.True(Host.Click("Pause"));
			Assert.True(Gameplay().IsPaused);

			// Set before reopening on the same folder, so the reloaded scene reads it at start.
			PlayerPrefs.SetInt(AutoPlayKey, 1);
			board = Open(folder);
			Assert.True(Gameplay().IsPlaying);
			Assert.False(Gameplay().IsPaused);
			Assert.Equal(5, Letters(board).Length);
		}

		[Fact]
		public void PlayStopPauseAndResumeAnswerWhetherTheStateChanged()
		{
			Open(TestGame.NewFolder());
			var gameplay = Gameplay();
			var events = new List<string>();
			// The handler reads the board when Played is raised, so its count includes the
			// elements that Play has just placed.
			gameplay.Played += (s, e) => events.Add("played " + Letters(Board()).Length);
			gameplay.Stopped += (s, e) => events.Add("stopped");

			// Array elements are evaluated left to right, so this is the call order. A call
			// answers true only when it changes the state: Pause and Resume before Play, a second
			// Play, a Resume while running and a second Pause all answer false. Stop works on a
			// paused game and clears IsPaused, and a Play after Stop answers true again.
			var answers = new[]
			{
				gameplay.Pause(), gameplay.Resume(), gameplay.Stop(),
				gameplay.Play(), gameplay.Play(),
				gameplay.Resume(), gameplay.Pause(), gameplay.Pause(), gameplay.Resume(), gameplay.Pause(),
				gameplay.Stop(), gameplay.IsPaused, gameplay.Stop(), gameplay.Play()
			};
			Assert.Equal(new[] { false, false, false, true, false, false, true, false, true, true, true, false, false, true }, answers);
			// Stop leaves the elements in place, so the second Play adds five more in empty cells,
			// giving 10.
			Assert.Equal(new[] { "played 5", "stopped", "played 10" }, events);
		}

		[Fact]
		public void InitialElementsGoToEmptyCellsNeverBesideTheirOwnGroup()
		{
			var board = Open(TestGame.NewFolder());
			var gameplay = Gameplay();
			// Each seed gives its own placement. Play then Stop each pass so the next Play is
			// accepted, and Clear empties the board so each pass starts from nothing.
			for (int seed = 0; seed < 30; seed++)
			{
				UnityEngine.Random.InitState(seed);
				gameplay.Play();
				gameplay.Stop();
				Assert.Equal(5, Letters(board).Length);
				for (int row = 0; row < board.Rows; row++)
					for (int col = 0; col < board.Cols; col++)
						if (board[row, col] != null)
						{
							var index = new Index2(row, col);
							var group = board[row, col].MatchGroup;
							// A null neighbour is ignored; none of the four may share the
							// element's group.
							Assert.DoesNotContain(new[] { board.LeftElement(index), board.RightElement(index), board.UpElement(index), board.DownElement(index) },
								e => e != null && e.MatchGroup == group);
						}
				Clear(board);
			}
		}

		[Fact]
		public void AnElementSurroundedByEveryGroupTakesAnyGroup()
		{
			var board = Open(TestGame.NewFolder());
			var prefabs = MainScene.Get<SimpleElement[]>(Gameplay(), "_simpleElementPrefabs");
			// Index 12, cell (2, 2), stays empty. The prefab index (i / Cols + i) % 3 is (6r + c)
			// % 3, which is c % 3 on 5 columns, so the columns hold prefabs 0, 1, 2, 0, 1. The
			// neighbours of (2, 2) therefore hold 1 on the left, 0 on the right, and 2 above and
			// below: all three prefabs.
			for (int i = 0; i < board.Count; i++)
				if (i != 12)
					board.AddPrefab(new Index2(i / board.Cols, i % board.Cols), prefabs[(i / board.Cols + i) % 3]);
			// With one initial element, Play must fill the single empty cell even though every
			// group borders it. Afterwards no empty cell remains.
			MainScene.Set(Gameplay(), "_initialElementsCount", 1);
			Gameplay().Play();
			Assert.NotNull(board[2, 2]);
			Assert.Equal(Index2.Invalid, board.RandomEmptyCellIndex2());

			// Play on the full board places nothing.
			var logged = new List<string>();
			// Removal with -= logged.Add works because two delegates to the same method on the
			// same target compare equal.
			Host.Logged += logged.Add;
			Gameplay().Stop();
			// A second Play on a full board must find no cell, log no exception and leave the
			// element count at board.Count.
			Gameplay().Play();
			TestGame.Run(0.1f);
			Host.Logged -= logged.Add;
			Assert.DoesNotContain(logged, line => line.Contains("Exception"));
			Assert.Equal(board.Count, Letters(board).Length);
		}

		[Fact]
		public void EmptyCellsAreTheCellsWithoutElement()
		{
			var board = Open(TestGame.NewFolder());
			var prefab = MainScene.Get<SimpleElement[]>(Gameplay(), "_simpleElementPrefabs")[0];
			// Indices 7 and 19 stay empty: (1, 2) and (3, 4) on 5 columns. Fifty draws with
			// duplicates dropped must give exactly these two cells and no filled one.
			for (int i = 0; i < board.Count; i++)
				if (i != 7 && i != 19)
					board.AddPrefab(new Index2(i / board.Cols, i % board.Cols), prefab);
			var found = Enumerable.Range(0, 50).Select(_ => board.RandomEmptyCellIndex2()).Distinct().OrderBy(i => i.X);
			Assert.Equal(new[] { new Index2(1, 2), new Index2(3, 4) }, found);
			board.AddPrefab(new Index2(1, 2), prefab);
			board.AddPrefab(new Index2(3, 4), prefab);
			Assert.Equal(Index2.Invalid, board.RandomEmptyCellIndex2());
		}

		[Fact]
		public void AComplexElementFitsWhereAllItsCellsAreOnTheBoardAndEmpty()
		{
			var board = Open(TestGame.NewFolder());
			var complex = UnityEngine.Object.Instantiate(MainScene.Get<ComplexElement[]>(UnityEngine.Object.FindObjectOfType<DeskMatrixPlayground>(), "_complexPrefabs")[0]);
			// Its members stand at (0, 0), (0, 1) and (1, 1) from its base cell.
			var bases = Enumerable.Range(0, 400).Select(_ => board.RandomEmptyCellIndex2(complex)).Distinct().ToList();
			// A base needs itself, the cell to its right and the cell diagonally below right, all
			// on the board. On an empty 5 by 5 board that allows rows 0 to 3 and columns 0 to 3:
			// 16 bases, all of which 400 draws should reach.
			Assert.Equal(16, bases.Count);
			Assert.All(bases, b => Assert.True(b.X < 4 && b.Y < 4));

			var prefab = MainScene.Get<SimpleElement[]>(Gameplay(), "_simpleElementPrefabs")[0];
			// Cells left empty: 0 is (0, 0), 18 is (3, 3), 19 is (3, 4) and 24 is (4, 4). Base (3,
			// 3) needs (3, 3), (3, 4) and (4, 4), all empty. Base (0, 0) needs the filled (0, 1).
			// So only (3, 3) fits, and filling (4, 4) leaves no base at all.
			for (int i = 0; i < board.Count; i++)
				if (i != 18 && i != 19 && i != 24 && i != 0)
					board.AddPrefab(new Index2(i / board.Cols, i % board.Cols), prefab);
			Assert.Equal(new Index2(3, 3), board.RandomEmptyCellIndex2(complex));
			board.AddPrefab(new Index2(4, 4), prefab);
			Assert.Equal(Index2.Invalid, board.RandomEmptyCellIndex2(complex));
		}

		[Fact]
		public void RemovingAComplexMemberDetachesItOrTakesTheWholeGroup()
		{
			var board = Open(TestGame.NewFolder());
			var prefab = MainScene.Get<ComplexElement[]>(UnityEngine.Object.FindObjectOfType<DeskMatrixPlayground>(), "_complexPrefabs")[0];
			board.AddPrefab(new Index2(1, 2), prefab);
			board.AddPrefab(new Index2(3, 0), prefab);
			// The members take groups 0, 1 and 2: A at the base, B to its right and C diagonally
			// below right. Bases (1, 2) and (3, 0) therefore give these rows.
			Assert.Equal(".....|..AB.|...C.|AB...|.C...", Rows(board));
			Assert.Equal(board.CellPosition(2, 3), board[2, 3].transform.localPosition);
			Assert.Equal(new[] { 2, 3 }, new[] { board[2, 3].Row, board[2, 3].Col });
			var first = board[1, 2].Complex;

			// Removing one member leaves the others in place and shrinks the complex to two.
			board.Remove(new Index2(1, 3));
			TestGame.Run(0.1f);
			Assert.Equal(".....|..A..|...C.|AB...|.C...", Rows(board));
			Assert.Equal(2, first.Count);
			board.Remove(new Index2(1, 2));
			board.Remove(new Index2(2, 3));
			TestGame.Run(0.1f);
			// Unity's == on a destroyed object is true, so this checks that removing the last
			// members destroyed the complex itself.
			Assert.True(first == null);

			// (4, 1) is the second complex's C. Removing it with its linked complex clears all
			// three cells and leaves no element object in the scene.
			board.RemoveWithLinkedComplex(new Index2(4, 1));
			TestGame.Run(0.1f);
			Assert.Equal(".....|.....|.....|.....|.....", Rows(board));
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<SimpleElement>());
			Assert.Empty(UnityEngine.Object.FindObjectsOfType<ComplexElement>());
		}

		/// <summary>
		/// Unlike TestGame.Start, this loads the board scene, does not seed Random and runs only
		/// 0.1 s so the scene starts.
		/// </summary>
		private static DeskMatrix Open(string folder)
		{
			Environment.SetEnvironmentVariable("GAME_PREFS_FILE", Path.Combine(folder, "prefs.json"));
			Environment.SetEnvironmentVariable("GAME_DATA_DIR", Path.Combine(folder, "data"));
			Environment.SetEnvironmentVariable("GAME_STEAM_CLOUD_DIR", Path.Combine(folder, "cloud"));
			Host.Reset();
			MainScene.Register();
			Host.LoadScene(MainScene.DeskMatrixName);
			TestGame.Run(0.1f);
			return Board();
		}

		private static DeskMatrix Board()
		{
			return UnityEngine.Object.FindObjectOfType<DeskMatrix>();
		}

		private static BasicGameplay Gameplay()
		{
			return UnityEngine.Object.FindObjectOfType<BasicGameplay>();
		}

		/// <summary>The board's rows, a letter per element's match group ('A' for 0), '.' an empty cell.</summary>
		private static string Rows(DeskMatrix board)
		{
			// For example, a row with an A at column 2 and a B at column 3 reads "..AB.".
			return string.Join("|", Enumerable.Range(0, board.Rows).Select(r => new string(Enumerable.Range(0, board.Cols)
				.Select(c => board[r, c] != null ? (char)('A' + board[r, c].MatchGroup) : '.').ToArray())));
		}

		/// <summary>The letters of the elements on the board.</summary>
		private static string Letters(DeskMatrix board)
		{
			// Dropping dots and separators leaves one letter per element, so Length is the element
			// count.
			return Rows(board).Replace(".", "").Replace("|", "");
		}

		private static void Clear(DeskMatrix board)
		{
			// The flat index becomes an Index2; for example, 7 on 5 columns is (1, 2).
			for (int i = 0; i < board.Count; i++)
				if (board[i] != null)
					board.Remove(new Index2(i / board.Cols, i % board.Cols));
		}
	}
}
