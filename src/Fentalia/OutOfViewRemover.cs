/*
 * Keeps the registered entries and checks them each frame against Camera.main. An entry whose
 * objects are all outside the viewport leaves the list and is then destroyed, unless its callback
 * declines. Each frame is skipped while there is no main camera. Cleanup destroys every entry
 * without checking the view.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Fentalia
{
	/// <summary>
	/// Destroys registered objects once every one of them has left the main camera's view. With a
	/// list to remove, only those objects go and the root stays; without one, the root goes.
	/// </summary>
	public class OutOfViewRemover : MonoBehaviour
	{
		/// <summary>
		/// Asked just before the objects are destroyed; false keeps them.
		/// </summary>
		public delegate bool WillDestroyCallback(GameObject root, Object[] toRemove);

		private class Entry
		{
			public GameObject Root;
			public Object[] ToRemove;
			public WillDestroyCallback WillDestroy;
		}

		private readonly List<Entry> _entries = new List<Entry>();

		public void Register(GameObject root)
		{
			Register(root, null, null);
		}

		public void Register(GameObject root, Object[] toRemove, WillDestroyCallback willDestroy)
		{
			// Unregistering first keeps at most one entry per root, so registering again replaces
			// the earlier settings.
			Unregister(root);
			_entries.Add(new Entry { Root = root, ToRemove = toRemove, WillDestroy = willDestroy });
		}

		public void Unregister(GameObject root)
		{
			_entries.RemoveAll(e => e.Root == root);
		}

		/// <summary>
		/// Removes everything registered now, in view or not.
		/// </summary>
		public void Cleanup()
		{
			var entries = _entries.ToArray();
			_entries.Clear();
			foreach (var entry in entries)
			{
				Remove(entry);
			}
		}

		private void Update()
		{
			var camera = Camera.main;
			if (camera == null)
			{
				return;
			}
			// Iterating over a copy lets the loop, and any callbacks, change the list safely.
			var entries = _entries.ToArray();
			foreach (var entry in entries)
			{
				// An entry whose root is already destroyed is dropped without being destroyed. The
				// list removal must succeed before Remove runs, so an entry that a callback has
				// already taken out during this pass is skipped.
				if (entry.Root == null)
				{
					_entries.Remove(entry);
				}
				else if (!IsInView(camera, entry) && _entries.Remove(entry))
				{
					Remove(entry);
				}
			}
		}

		private static void Remove(Entry entry)
		{
			if (entry.Root == null)
			{
				return;
			}
			// When the callback returns false, nothing is destroyed, and the entry has already
			// left the list, so it is not checked again.
			if (entry.WillDestroy != null && !entry.WillDestroy(entry.Root, entry.ToRemove))
			{
				return;
			}
			if (entry.ToRemove == null)
			{
				Destroy(entry.Root);
				return;
			}
			foreach (var obj in entry.ToRemove)
			{
				// A component stands for its whole GameObject.
				var component = obj as Component;
				if (component != null)
				{
					Destroy(component.gameObject);
				}
				else if (obj != null)
				{
					Destroy(obj);
				}
			}
		}

		private static bool IsInView(Camera camera, Entry entry)
		{
			if (entry.ToRemove == null)
			{
				// A root with no renderers is judged by its own position. Otherwise it is in view
				// while any renderer's position is.
				var renderers = entry.Root.GetComponentsInChildren<Renderer>();
				if (renderers.Length == 0)
				{
					return IsInView(camera, entry.Root.transform);
				}
				foreach (var renderer in renderers)
				{
					if (IsInView(camera, renderer.transform))
					{
						return true;
					}
				}
				return false;
			}
			foreach (var obj in entry.ToRemove)
			{
				var go = obj as GameObject;
				var component = obj as Component;
				var objTransform = go != null ? go.transform : component != null ? component.transform : null;
				if (objTransform != null && IsInView(camera, objTransform))
				{
					return true;
				}
			}
			return false;
		}

		private static bool IsInView(Camera camera, Transform target)
		{
			Vector3 point = camera.WorldToViewportPoint(target.position);
			// Only the pivot position is tested: z > 0 means the point is in front of the camera,
			// and x and y must each lie within 0..1.
			return point.z > 0f && point.x >= 0f && point.x <= 1f && point.y >= 0f && point.y <= 1f;
		}
	}
}
