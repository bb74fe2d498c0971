using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Inspector marker: the array is drawn without drag-to-reorder.
	/// </summary>
	public class NotReorderableAttribute : PropertyAttribute
	{
	}
}
