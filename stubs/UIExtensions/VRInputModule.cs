// Stand-in for Unity UI Extensions (UnityEngine.UI.Extensions): VRInputModule, the input module that VRCursor feeds.
namespace UnityEngine.UI.Extensions
{
	/// <summary>
	/// Keeps the cursor position and the object under it; a submit clicks that object's clickable
	/// components (Button, Toggle ...) as a pointer click does.
	/// </summary>
	public class VRInputModule : MonoBehaviour
	{
		public static Vector3 cursorPosition;
		public static GameObject targetObject;

		public static void PointerSubmit(GameObject obj)
		{
			foreach (var component in obj.GetComponents<Component>())
			{
				if (component is IHostClickable clickable)
				{
					clickable.HostClick();
				}
			}
		}

		public static void PointerEnter(GameObject obj)
		{
			targetObject = obj;
		}

		public static void PointerExit(GameObject obj)
		{
			if (targetObject == obj)
			{
				targetObject = null;
			}
		}
	}
}
