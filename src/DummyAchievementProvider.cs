/// <summary>
/// Implements IAchievementProvider with empty bodies, so neither call has any effect.
/// </summary>
public class DummyAchievementProvider : IAchievementProvider
{
	public void LevelCompleted(int levelNumber)
	{
	}

	public void ShowAchievements()
	{
	}
}
