/*
 * Forwards level completions and achievement display to a provider that Awake adds to this
 * GameObject, so calls made before Awake find no provider.
 */
using UnityEngine;

public class AchievementManager : MonoBehaviour
{
	private const int _minReportedLevelNumber = 1;
	private const int _maxReportedLevelNumber = 10;

	private IAchievementProvider _achievementProvider;

	public void LevelCompleted(int levelNumber)
	{
		// Only levels 1 through 10 reach the provider.
		if (levelNumber < _minReportedLevelNumber || levelNumber > _maxReportedLevelNumber)
			return;

		_achievementProvider.LevelCompleted(levelNumber);
	}

	public void ShowAchievements()
	{
		_achievementProvider.ShowAchievements();	
	}

	private void Awake()
	{
		_achievementProvider = gameObject.AddComponent<SteamAchievementProvider>();
	}
}
