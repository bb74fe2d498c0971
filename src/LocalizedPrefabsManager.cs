using System.Collections;
using I2.Loc;
using UnityEngine;

/// <summary>
/// Each root holds one child per language, named by its language code; only the child of the
/// current language is active (the first child when none matches). Follows language changes.
/// </summary>
public class LocalizedPrefabsManager : MonoBehaviour
{
	[SerializeField]
	private Transform[] _localizedRoots;

	private string _languageCode;

	public void UpdateLanguageInstant()
	{
		_languageCode = LocalizationManager.CurrentLanguageCode;
		foreach (var root in _localizedRoots)
		{
			UpdateRoot(root);
		}
	}

	/// <summary>
	/// Switches one root per frame.
	/// </summary>
	public Coroutine UpdateLanguageAsync()
	{
		_languageCode = LocalizationManager.CurrentLanguageCode;
		return StartCoroutine(UpdateRoots());
	}

	private void Update()
	{
		if (_languageCode != LocalizationManager.CurrentLanguageCode)
		{
			UpdateLanguageAsync();
		}
	}

	private IEnumerator UpdateRoots()
	{
		foreach (var root in _localizedRoots)
		{
			UpdateRoot(root);
			yield return null;
		}
	}

	private void UpdateRoot(Transform root)
	{
		bool isFound = false;
		for (int i = 0; i < root.childCount; i++)
		{
			var child = root.GetChild(i);
			bool isActive = child.name == _languageCode;
			child.gameObject.SetActive(isActive);
			isFound |= isActive;
		}
		if (!isFound && root.childCount > 0)
		{
			root.GetChild(0).gameObject.SetActive(true);
		}
	}
}
