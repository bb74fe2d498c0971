/*
 * Extension methods that append a readable path for a Unity object: "(null)" for null or destroyed
 * objects, a hierarchy path for GameObjects and Components, otherwise ToString.
 */
namespace Fentalia {
	using UnityEngine;
	using System.Text;

	public static class ObjectTools
	{
		public static string FullPath(this Object obj)
		{
			var sb = new StringBuilder();
			FullPath(obj, sb);
			return sb.ToString();
		}
		
		public static void FullPath(this Object obj, StringBuilder sb)
		{
			if (obj == null)
			{
				sb.Append("(null)");
				return;
			}
			
			var go = obj as GameObject;
			if (go != null)
			{
				go.transform.HierarchyPath(sb);
				return;
			}
			
			var comp = obj as Component;
			if (comp != null)
			{
				comp.HierarchyPathWithMe(sb);
				return;
			}
			
			sb.Append(obj.ToString());
		}
	}
}
