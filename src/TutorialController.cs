using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Tutorials tied to game progress values, while SettingsController.Tutorial is on. Preparing one
/// for the current progress makes WillShow true (the desk then starts fresh instead of from a saved
/// map); running it fires its event and clears WillShow. The saved progress passing a tutorial's
/// value is what keeps it from coming again.
/// </summary>
public class TutorialController : MonoBehaviour
{
	[Serializable]
	public class Tutorial
	{
		public int Progress;
		public UnityEvent Run;
	}

	[SerializeField]
	private Tutorial[] _tutorials;

	private Tutorial _preparedTutorial;

	public bool WillShow { get { return _preparedTutorial != null; } }

	public bool PrepareTutorialForCurrentProgressIfNeeded()
	{
		var progress = GameScene.Instance.GameProgress.Progress;
		_preparedTutorial = GameScene.Instance.SettingsController.Tutorial ? Array.Find(_tutorials, t => t.Progress == progress) : null;
		return WillShow;
	}

	public void RunTutorialForCurrentProgressIfNeeded()
	{
		if (_preparedTutorial == null)
		{
			return;
		}
		var tutorial = _preparedTutorial;
		_preparedTutorial = null;
		tutorial.Run.Invoke();
	}
}
