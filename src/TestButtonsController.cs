/*
 * Debug panel handlers that tune swipe input and jump through game progress via the GameScene
 * singleton. The swipe properties round values before storing them and then refresh their labels.
 * The level selectors turn a level into a progress step with LevelController.Progress, store one
 * step below it and reload the active scene. The key selectors stay in the scene and apply a step
 * at once through SetGameProgressForTestImmediate.
 */
using System;
using Fentalia;
using JetBrains.Annotations;
using Klak.UI;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TestButtonsController : MonoBehaviour
{
	public UnityEngine.UI.Button TestButtonPrefab;
	public GridLayoutGroup Buttons;
	public Text SwipeThresholdLabel;
	public Text SwipeSpeedLabel;
	public Knob SwipeThresholdKnob;
	public Knob SwipeSpeedKnob;

	public float SwipeThreshold
	{
		get { return SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeThreshold; }
		set
		{
			// Rounded to two decimals: 0.456 becomes Mathf.Round(45.6) / 100 = 0.46, and the label
			// shows the rounded value.
			SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeThreshold =
				Mathf.Round(value * 100)/100;
			SwipeThresholdLabel.text = string.Format("Threshold: {0:F2}",
				SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeThreshold);
		}
	}

	public float SwipeSpeed
	{
		get { return SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeFollowSpeed; }
		set
		{
			// Rounded to a whole number, so 12.7 becomes 13.
			SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeFollowSpeed =
				Mathf.Round(value);
			SwipeSpeedLabel.text = string.Format("Speed: {0}",
				SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeFollowSpeed);
		}
	}

	public void SwipeQuadOn()
	{
		SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeQuad = true;
		// Quad mode widens the speed knob range to 1000; SwipeQuadOff narrows it back to 50.
		SwipeSpeedKnob.maxValue = 1000;
	}

	public void SwipeQuadOff()
	{
		SceneSingleton<GameScene>.Instance.GameplaySettings.SwipeQuad = false;
		SwipeSpeedKnob.maxValue = 50;
	}

	[UsedImplicitly]
	public void SelectLevel(int levelNumber)
	{
		// The stored progress is set one step below the level's step, IsGameplay is cleared, and
		// the active scene is reloaded by its build index.
		var progress = SceneSingleton<GameScene>.Instance.LevelController.Progress(levelNumber, false, -1, -1);
		SceneSingleton<GameScene>.Instance.GameProgress.SetProgressHard(progress - 1);
		SceneSingleton<GameScene>.Instance.SettingsController.IsGameplay = false;
		SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
	}

	[UsedImplicitly]
	public void SelectLevelPuzzlePassed(int levelNumber)
	{
		// Unlike SelectLevel, this leaves IsGameplay as it is.
		var progress = SceneSingleton<GameScene>.Instance.LevelController.Progress(levelNumber, true, 0, -1);
		SceneSingleton<GameScene>.Instance.GameProgress.SetProgressHard(progress - 1);
		SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
	}

	[UsedImplicitly]
	public void SelectNextKey()
	{
		// Every key selector returns while the puzzle is passing, or when GetExpectedKeyPartInfo
		// reports invalid info.
		if (SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Puzzle.IsPassing)
			return;

		var keyInfo = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo();
		if (!keyInfo.IsValid || keyInfo.IsLastKey)
			return;

		// Level -1 with the next key number and part 0 gives the step for the next key's first
		// part; one step below it is applied.
		var step = SceneSingleton<GameScene>.Instance.LevelController.Progress(-1, true, keyInfo.KeyNumber + 1, 0);
		SceneSingleton<GameScene>.Instance.LevelController.SetGameProgressForTestImmediate(step - 1);
	}

	[UsedImplicitly]
	public void SelectPreviousKey()
	{
		if (SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Puzzle.IsPassing)
			return;
		
		var keyInfo = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo();
		if (!keyInfo.IsValid || keyInfo.KeyNumber == 0)
			return;

		var step = SceneSingleton<GameScene>.Instance.LevelController.Progress(-1, true, keyInfo.KeyNumber - 1, 0);
		SceneSingleton<GameScene>.Instance.LevelController.SetGameProgressForTestImmediate(step - 1);
	}

	[UsedImplicitly]
	public void SelectNextKeyPiece()
	{
		if (SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Puzzle.IsPassing)
			return;
		
		var keyInfo = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo();
		// Because && binds tighter than ||, this stops only on invalid info or on the final part
		// of the final key.
		if (!keyInfo.IsValid || keyInfo.IsLastKey && keyInfo.IsLastPart)
			return;

		var step = SceneSingleton<GameScene>.Instance.LevelController.Progress(-1, true, keyInfo.KeyNumber, keyInfo.PartNumber);
		// The step for the current key and part is applied as is, without subtracting one as the
		// key selectors do.
		SceneSingleton<GameScene>.Instance.LevelController.SetGameProgressForTestImmediate(step);
	}

	[UsedImplicitly]
	public void SelectPreviousKeyPiece()
	{
		if (SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.Puzzle.IsPassing)
			return;
		
		var keyInfo = SceneSingleton<GameScene>.Instance.LevelController.CurrentLevel.GetExpectedKeyPartInfo();
		if (!keyInfo.IsValid || keyInfo.KeyNumber == 0 && keyInfo.PartNumber == 0)
			return;

		var step = SceneSingleton<GameScene>.Instance.LevelController.Progress(-1, true, keyInfo.KeyNumber, keyInfo.PartNumber);
		// Goes two steps below the current part's step, one further back than the key selectors.
		SceneSingleton<GameScene>.Instance.LevelController.SetGameProgressForTestImmediate(step - 2);
	}

	[UsedImplicitly]
	public void SelectStory(int levelNumber)
	{
		var progress = SceneSingleton<GameScene>.Instance.LevelController.Progress(levelNumber, false, -1, -1);
		SceneSingleton<GameScene>.Instance.GameProgress.SetProgressHard(progress - 1);
		// Works like SelectLevel, but raises GoToStory instead of clearing IsGameplay before
		// reloading.
		SceneSingleton<GameScene>.Instance.SettingsController.GoToStory = true;
		SceneManager.LoadSceneAsync(SceneManager.GetActiveScene().buildIndex);
	}

	public void ButtonOnDown()
	{
	}
}
