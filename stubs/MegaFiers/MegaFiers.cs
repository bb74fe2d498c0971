// Stand-in for MegaFiers (mesh modifier package): the two types MegaModContext holds.
using UnityEngine;

/// <summary>An axis-aligned box given by its corners.</summary>
public class MegaBox3
{
	public Vector3 min;
	public Vector3 max;
}

/// <summary>The component that owns a stack of mesh modifiers; none are used here.</summary>
public class MegaModifiers : MonoBehaviour
{
}
