/*
 * Looks up the scene's level controller on Awake and keeps inspector-set rating addresses.
 * RequestReview returns early until the current level's number reaches _requestReviewLevel.
 */
using Fentalia;
using UnityEngine;

public class AppRater : MonoBehaviour
{
	private LevelController _levelController;
	
	[SerializeField] private int _requestReviewLevel = 4;
	[SerializeField] private string _appStoreRateUrl = "https://itunes.apple.com/app/kenshō/id0000000000?action=write-review";
	[SerializeField] private string _macAppStoreRateUrl = "macappstore://itunes.apple.com/app/kenshō/id0000000001";
	[SerializeField] private string _appleTvAppStoreRateUrl = "https://itunes.apple.com/us/app/kenshō/id0000000000";

	private void Awake()
	{
		_levelController = SceneSingleton<GameScene>.Instance.LevelController;
	}
	
	public void RequestReview()
	{
		// With the default of 4, levels 1 to 3 return here.
		if (_levelController.CurrentLevel.Number < _requestReviewLevel)
			return;
	}
	
	public void Rate()
	{
	}
}
