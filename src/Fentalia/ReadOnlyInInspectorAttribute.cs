using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Inspector marker: the field is shown but cannot be edited there.
	/// </summary>
	public class ReadOnlyInInspectorAttribute : PropertyAttribute
	{
	}
}
