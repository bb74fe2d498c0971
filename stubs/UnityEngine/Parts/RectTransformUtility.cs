// Stand-in for UnityEngine.RectTransformUtility (Unity UI): screen points of world points, as for a screen-space canvas
// when no camera is given.
namespace UnityEngine
{
	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null)
				return new Vector2(worldPoint.x, worldPoint.y);
			Vector3 screen = cam.WorldToScreenPoint(worldPoint);
			return new Vector2(screen.x, screen.y);
		}
	}
}
