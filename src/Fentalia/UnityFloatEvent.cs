/*
 * A concrete UnityEvent carrying a float, usable as a serialized field.
 */
using UnityEngine.Events;

namespace Fentalia
{
	/// <summary>
	/// Lets Unity serialize fields of this type.
	/// </summary>
	[System.Serializable]
	public class UnityFloatEvent : UnityEvent<float>
	{
	}
}
