using System.Text;
using UnityEngine;

namespace Fentalia
{
	public static class TransformTools
	{
		/// <summary>
		/// Direct children only, in sibling order.
		/// </summary>
		public static Transform[] GetChildren(this Transform transform)
		{
			var children = new Transform[transform.childCount];
			for (int i = 0; i < children.Length; i++)
			{
				children[i] = transform.GetChild(i);
			}
			return children;
		}

		/// <summary>
		/// Names from the root down, e.g. "Scene/Desk/Cell 3".
		/// </summary>
		public static string HierarchyPath(this Transform transform)
		{
			var sb = new StringBuilder();
			transform.HierarchyPath(sb);
			return sb.ToString();
		}

		public static void HierarchyPath(this Transform transform, StringBuilder sb)
		{
			if (transform.parent != null)
			{
				transform.parent.HierarchyPath(sb);
				sb.Append('/');
			}
			sb.Append(transform.name);
		}

		/// <summary>
		/// The path followed by the component's type, e.g. "Scene/Desk:DeskController".
		/// </summary>
		public static void HierarchyPathWithMe(this Component component, StringBuilder sb)
		{
			component.transform.HierarchyPath(sb);
			sb.Append(':');
			sb.Append(component.GetType().Name);
		}
	}
}
