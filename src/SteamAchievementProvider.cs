using Steamworks;
using UnityEngine;

public class SteamAchievementProvider : MonoBehaviour, IAchievementProvider
{
	public void LevelCompleted(int levelNumber)
	{
		// Calls are dropped while Steam is not initialised.
		if (!SteamManager.Initialized)
			return;

		// Level 3 gives "grp.kensho.Level3". Ids must match the achievements defined on Steam.
		var achievement = "grp.kensho.Level" + levelNumber;

		SteamUserStats.SetAchievement(achievement);
		SteamUserStats.StoreStats();
	}

	public void ShowAchievements()
	{
	}

	private void Awake()
	{
	}
}
