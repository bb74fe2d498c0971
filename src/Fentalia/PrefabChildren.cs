using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Creates its prefabs as children in Awake. While DontCreateWhileCloning is set (a copy being
	/// made with Instantiate), the copy keeps the children it was copied with instead.
	/// </summary>
	public class PrefabChildren : MonoBehaviour
	{
		public static bool DontCreateWhileCloning { get; set; }

		[SerializeField]
		private GameObject[] _prefabs;

		private void Awake()
		{
			if (DontCreateWhileCloning)
			{
				return;
			}
			foreach (var prefab in _prefabs)
			{
				Instantiate(prefab, transform, false);
			}
		}
	}
}
