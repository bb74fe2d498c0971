/// <summary>
/// A contract with two calls: report a completed level by its number, and show achievements.
/// </summary>
public interface IAchievementProvider
{
    void LevelCompleted(int levelNumber);
    void ShowAchievements();
}
