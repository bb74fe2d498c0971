using Fentalia;
using Steamworks;
using UnityEngine;

/// <summary>
/// Starts the Steam API once for the whole run; Initialized creates this object on first read.
/// </summary>
public class SteamManager : MonoBehaviour
{
	private bool _isInitialized;

	public static bool Initialized { get { return AppSingleton<SteamManager>.Instance._isInitialized; } }

	private void Awake()
	{
		_isInitialized = SteamAPI.Init();
		if (!_isInitialized)
		{
			Debug.LogWarning("SteamAPI.Init failed; Steam features are off");
		}
	}

	private void OnDestroy()
	{
		if (_isInitialized)
		{
			SteamAPI.Shutdown();
		}
	}
}
