/*
 * Covers the developer tools: test buttons and the swipe knobs, which appear only when a saved
 * debug flag is on, the terminal scene's commands, frame recording and the exploding test phrase.
 * StartWith starts the game once only to write the flags and the progress into PlayerPrefs. It
 * then starts again from the same folder, so the flags take effect at startup. Terminal instead
 * uses a fresh folder, loads the terminal scene on top of the game and submits each line the way a
 * player would.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
	public class DebugToolTests
	{
		/// <summary>Starts the game with the given saved debug flags on, at a level's passing puzzle.</summary>
		private static GameScene StartWith(string[] flags, int level = 0)
		{
			var folder = TestGame.NewFolder();
			var scene = TestGame.Start(folder, 1f);
			foreach (var flag in flags)
				PlayerPrefs.SetInt(flag, 1);
			if (level > 0)
				scene.GameProgress.SetProgressHard(Puzzle(scene, level).Progress - 1);
			return TestGame.Start(folder);
		}

		private static Puzzle Puzzle(GameScene scene, int level)
		{
			return scene.LevelController.GetComponentsInChildren<Level>().First(l => l.Number == level).Puzzle;
		}

		/// <summary>Opens the terminal scene (over the game) and submits the lines with Enter.</summary>
		private static TerminalBehaviour Terminal(params string[] lines)
		{
			TestGame.Start(TestGame.NewFolder(), 0f);
			Host.LoadScene(MainScene.TerminalName);
			TestGame.Run(1f);
			foreach (var line in lines)
			{
				// The click focuses the field, and Return ends the edit once the key is released,
				// which submits the typed line.
				Host.Click("InputField");
				Assert.True(Host.TypeText(line));
				Host.PressKey(KeyCode.Return);
				TestGame.Run(0.1f);
			}
			return Object.FindObjectOfType<TerminalBehaviour>();
		}

		[Theory]
		[InlineData("SelectLevel2", 1)]
		[InlineData("SelectStory2", 0)]
		public void AJumpBackToALevelReloadsTheSceneAtThatProgress(string jump, int stepsBeforeThePuzzle)
		{
			var scene = StartWith(new[] { "DalsazaActivator.AmIDalsaza" }, 6);
			var puzzleProgress = Puzzle(scene, 2).Progress;
			Assert.True(Host.Click(jump));
			TestGame.Run(12f);

			Assert.NotSame(scene, GameScene.Instance);
			Assert.Equal(puzzleProgress - stepsBeforeThePuzzle, GameScene.Instance.GameProgress.Progress);
			Assert.Equal(2, GameScene.Instance.LevelController.CurrentLevel.Number);
		}

		/// <summary>The swipe knobs start at the settings in use; a turned knob stops at its range's end and its
		/// setter changes the swipe a move needs.</summary>
		[Fact]
		public void TurningTheThresholdKnobChangesTheSwipeAMoveNeeds()
		{
			var scene = StartWith(new[] { "DalsazaActivator.AmIDalsaza" });
			Host.Click("Continue");
			TestGame.Run(3f);
			var tests = Object.FindObjectOfType<TestButtonsController>();
			Assert.Equal("Threshold: 0.05 Speed: 20", tests.SwipeThresholdLabel.text + " " + tests.SwipeSpeedLabel.text);

			// A value of 5 is past the knob's range, so the label shows the range's upper end.
			tests.SwipeThresholdKnob.value = 5f;
			Assert.Equal("Threshold: 1.00", tests.SwipeThresholdLabel.text);
			var desk = DeskTests.Deal(scene, 1, "....A", ".....", ".....", ".....", ".....");
			// With a threshold of 1.00, a 0.8 swipe is too short, so A stays at index 4. Once the
			// threshold is lowered to 0.05, the same swipe moves A to index 3.
			DeskTests.Drag(desk, Vector2.left, 0.8f, 0.3f);
			TestGame.Run(1f);
			Assert.Equal('A', DeskTests.Show(desk)[4]);
			tests.SwipeThresholdKnob.value = 0.05f;
			DeskTests.Drag(desk, Vector2.left, 0.8f, 0.3f);
			TestGame.Run(1f);
			Assert.Equal('A', DeskTests.Show(desk)[3]);
		}

		[Fact]
		public void TheTestButtonsStayHiddenWithoutTheDevelopersFlag()
		{
			StartWith(new string[0]);
			// The click fails because no clickable object by that name exists.
			Assert.False(Host.Click("SelectLevel5"));
		}

		[Theory]
		[InlineData("help", "reset: reset all preferences")]
		[InlineData("dance now", "reset: reset all preferences")]
		[InlineData("prefint", "prefint <key> [int value]")]
		[InlineData("prefint GameProgress.Progress", "GameProgress.Progress = 4")]
		[InlineData("prefint Missing", "Missing does not exist")]
		[InlineData("prefint Key x", "Key accepts one integer argument")]
		[InlineData("prefint Key 1 2", "Key accepts one integer argument")]
		[InlineData("preffloat Key 1.5", "Key = 1.5")]
		[InlineData("prefstring  Key  word", "Key = word")]
		public void TheTerminalAnswersEachCommand(string line, string answer)
		{
			var terminal = Terminal(line);
			// Carriage returns are dropped, so the check holds whichever line ending the output
			// uses.
			Assert.EndsWith("\n" + answer, terminal.OutputText.text.Replace("\r", ""));
		}

		[Fact]
		public void TheTerminalSetsAPreferenceAndResetsThemAll()
		{
			Terminal("prefint Key 7");
			Assert.Equal(7, PlayerPrefs.GetInt("Key"));

			var terminal = Terminal("reset");
			Assert.EndsWith("preferences reset is completed", terminal.OutputText.text);
			// Reset removes every preference, so the saved progress key is gone too.
			Assert.False(PlayerPrefs.HasKey("GameProgress.Progress"));
		}

		[Fact]
		public void TheOkButtonRunsTheLineAndExitLeavesTheGame()
		{
			var terminal = Terminal();
			Host.TypeText("prefint Key 3");
			// The line is run from the OK button, with no Return pressed.
			Host.Click("OK");
			Assert.EndsWith("Key = 3", terminal.OutputText.text);

			Host.TypeText("exit");
			Host.Click("OK");
			TestGame.Run(0.1f);
			// Exit unloads only the terminal scene; the game scene stays loaded.
			Assert.False(SceneManager.GetSceneByName(MainScene.TerminalName).isLoaded);
			Assert.NotNull(GameScene.Instance);
		}

		[Fact]
		public void ARecordingWritesANumberedPngEveryFrame()
		{
			StartWith(new[] { "DalsazaActivator.AmIDalsaza" });
			var folder = Path.Combine(TestGame.NewFolder(), "Capture");
			Object.FindObjectOfType<ImageSequenceOut>().Folder = folder;
			Host.Click("StartRecording");
			TestGame.Run(0.1f);
			Host.Click("StopRecording");

			var files = Directory.GetFiles(folder).Select(Path.GetFileName).OrderBy(f => f).ToArray();
			// Files are numbered from 1 with four digits, for example Capture0001.png, with no
			// gaps in the numbering.
			Assert.Equal(Enumerable.Range(1, files.Length).Select(i => "Capture" + i.ToString("0000") + ".png"), files);
			Assert.InRange(files.Length, 6, 7);
			// 0x89 is the first byte of the PNG file signature.
			Assert.Equal(0x89, File.ReadAllBytes(Path.Combine(folder, files[0]))[0]);
		}

		[Theory]
		[InlineData(true)]
		[InlineData(false)]
		public void TheTestPhraseExplodesAndComesBackOnlyWithItsFlag(bool active)
		{
			var flags = active ? new[] { "DalsazaActivator.AmIDalsaza", "TestPhraseController.IsActive" } : new[] { "DalsazaActivator.AmIDalsaza" };
			StartWith(flags);
			var phrase = Camera.main.GetComponentInChildren<FracturedText>(true);
			Assert.Equal(active, phrase.gameObject.activeInHierarchy);
			Assert.Equal(active, Host.Click("TestButton(Clone)"));
			if (!active)
				return;

			Assert.True(phrase.IsExploding);
			// A second click on the test button restores the phrase.
			Host.Click("TestButton(Clone)");
			Assert.False(phrase.IsExploding);
			// No piece still waiting on its delay is released after the restore.
			TestGame.Run(1f);
			Assert.All(phrase.GetComponentsInChildren<Rigidbody>(), body => Assert.True(body.isKinematic));
		}
	}
}
