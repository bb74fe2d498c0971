/*
 * Checks startup. For the first second, time is stopped while the intro plays. Later the video
 * player is gone, time runs, the saved frame rate applies, and progress sits at level 0's start
 * with its door opening. A frame rate saved in one run applies on the next.
 */
using UnityEngine;
using UnityEngine.Video;
using Xunit;

namespace Game.Tests
{
	public class StartTests
	{
		[Fact]
		public void TheStartPlaysTheIntroThenOpensTheFirstLevel()
		{
			var scene = TestGame.Start(TestGame.NewFolder(), 1f);
			Assert.Equal(0f, Time.timeScale);

			TestGame.Run(11f);
			Assert.Null(scene.GetComponent<VideoPlayer>());
			Assert.Equal(1f, Time.timeScale);
			Assert.Equal(scene.SettingsController.FrameRate, Application.targetFrameRate);
			Assert.Equal(scene.GameplaySettings.ProgressLevel0Start, scene.GameProgress.Progress);
			Assert.Equal(0, scene.LevelController.CurrentLevel.Number);
			Assert.True(scene.LevelController.CurrentLevel.IsOpening);
		}

		[Fact]
		public void TheSavedFrameRateAppliesOnTheNextStart()
		{
			var folder = TestGame.NewFolder();
			TestGame.Start(folder);
			PlayerPrefs.SetInt("com.fentalia.kensho.Framerate", 50);

			TestGame.Start(folder);
			Assert.Equal(50, Application.targetFrameRate);
		}
	}
}
