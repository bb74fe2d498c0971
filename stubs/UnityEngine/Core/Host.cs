// Host-only control of the engine stand-in (not a Unity API): scenes, frames, input, clicks, typing, screen size, reset, log.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	// Implemented by UI controls a click acts on (Button, Toggle).
	internal interface IHostClickable
	{
		void HostClick();
	}

	public static class Host
	{
		public static event Action<string> Logged;

		// Set by Application.Quit.
		public static bool QuitRequested { get; internal set; }

		internal static void RaiseLogged(string line)
		{
			Logged?.Invoke(line);
		}

		// A builder creates a scene's objects; it also gets the next free build index.
		public static void RegisterScene(string name, Action build)
		{
			EngineLoop.RegisterScene(name, build);
		}

		// Loads at once, in single mode: the current scene's objects (but DontDestroyOnLoad ones) are destroyed,
		// the builder runs, then the new objects get Awake/OnEnable; Start comes with the next frame.
		public static void LoadScene(string name)
		{
			EngineLoop.LoadSceneNow(name, SceneManagement.LoadSceneMode.Single, null);
		}

		public static void Frame(float deltaTime)
		{
			EngineLoop.Frame(deltaTime);
		}

		public static void Run(float seconds, float deltaTime = 1f / 60f)
		{
			int frames = (int)Math.Round(seconds / deltaTime);
			for (int i = 0; i < frames; i++)
			{
				Frame(deltaTime);
			}
		}

		// Down in the next frame, up in the frame after.
		public static void PressKey(KeyCode key)
		{
			Input.Press((int)key);
		}

		public static void SetKey(KeyCode key, bool down)
		{
			Input.Set((int)key, down);
		}

		public static void SetMousePosition(Vector3 position)
		{
			Input.mousePosition = position;
		}

		public static void SetMouseButton(int button, bool down)
		{
			Input.Set((int)KeyCode.Mouse0 + button, down);
		}

		// Input.GetAxis("Mouse ScrollWheel") returns it during the next frame.
		public static void SetScrollDelta(float delta)
		{
			Input.Scroll(delta);
		}

		// Button 0 goes down at from, the pointer moves to to over the given time (60 frames a second), then goes up.
		public static void Drag(Vector2 from, Vector2 to, float seconds)
		{
			const float dt = 1f / 60f;
			int steps = Math.Max(1, (int)Math.Ceiling(seconds / dt - 1e-3));
			SetMousePosition(new Vector3(from.x, from.y, 0f));
			SetMouseButton(0, true);
			Frame(dt);
			for (int i = 1; i <= steps; i++)
			{
				float t = (float)i / steps;
				SetMousePosition(new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, 0f));
				Frame(dt);
			}
			SetMouseButton(0, false);
			Frame(dt);
		}

		// The active object with this name: its clickable controls are clicked and, if it has an enabled collider,
		// it gets OnMouseUpAsButton. False when there is no such object or nothing on it takes clicks.
		public static bool Click(string objectName)
		{
			GameObject go = GameObject.Find(objectName);
			if (go == null || IsCovered(go.m_Transform))
			{
				return false;
			}
			bool clicked = false;
			foreach (Component c in go.m_Components.ToArray())
			{
				if (c is IHostClickable clickable && !c.m_Destroyed)
				{
					clickable.HostClick();
					clicked = true;
				}
			}
			Collider collider = go.GetComponent<Collider>();
			if (collider != null && collider.enabled)
			{
				go.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
				clicked = true;
			}
			return clicked;
		}

		// As Unity's raycast gives a click to the top-most target under the pointer: an active raycast-target
		// graphic stretched over its parent (anchors 0 to 1, no size change) covers what is drawn before it. A
		// canvas of a higher sorting order is drawn later; within one the hierarchy is drawn in order, a parent
		// before its children; a click on a cover's ancestor or child reaches it as Unity passes it up the hierarchy.
		static bool IsCovered(Transform target)
		{
			int targetOrder = SortingOrderOf(target);
			List<Transform> targetPath = PathOf(target);
			foreach (Component c in EngineLoop.Components)
			{
				UI.Graphic cover = c as UI.Graphic;
				RectTransform rt = c.transform as RectTransform;
				if (cover == null || c.m_Destroyed || !cover.raycastTarget || !cover.IsActive() || rt == null
					|| rt.anchorMin != Vector2.zero || rt.anchorMax != Vector2.one || rt.sizeDelta != Vector2.zero)
				{
					continue;
				}
				int coverOrder = SortingOrderOf(rt);
				if (coverOrder != targetOrder)
				{
					if (coverOrder > targetOrder)
					{
						return true;
					}
					continue;
				}
				List<Transform> coverPath = PathOf(rt);
				for (int i = 0; i < coverPath.Count && i < targetPath.Count; i++)
				{
					if (coverPath[i] != targetPath[i])
					{
						if (DrawIndex(coverPath[i]) > DrawIndex(targetPath[i]))
						{
							return true;
						}
						break;
					}
				}
			}
			return false;
		}

		// The sorting order of the nearest canvas above, 0 without one.
		static int SortingOrderOf(Transform t)
		{
			for (; t != null; t = t.parent)
			{
				Canvas canvas = t.GetComponent<Canvas>();
				if (canvas != null)
				{
					return canvas.sortingOrder;
				}
			}
			return 0;
		}

		// Roots are drawn in the order they were made, so a scene loaded later is drawn over the earlier ones.
		static int DrawIndex(Transform t)
		{
			return t.parent == null ? EngineLoop.GameObjects.IndexOf(t.gameObject) : t.GetSiblingIndex();
		}

		// The transforms from the root down to this one.
		static List<Transform> PathOf(Transform t)
		{
			List<Transform> path = new List<Transform>();
			for (; t != null; t = t.parent)
			{
				path.Insert(0, t);
			}
			return path;
		}

		// A typed line: the focused input field's text becomes it. False when no input field has the focus.
		public static bool TypeText(string text)
		{
			foreach (Component c in EngineLoop.Components.ToArray())
			{
				if (c is UI.InputField field && !c.m_Destroyed && field.isFocused)
				{
					field.text = text;
					return true;
				}
			}
			return false;
		}

		// The display and the window both get this size.
		public static void SetScreenSize(int width, int height)
		{
			Screen.SetDisplay(width, height);
		}

		// Destroys everything (with OnDisable/OnDestroy), puts time, input, screen and settings back, and drops the
		// PlayerPrefs cache so the next use reads the file again. Registered scenes stay.
		public static void Reset()
		{
			EngineLoop.Reset();
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.targetFrameRate = -1;
			PlayerPrefs.Reload();
			QuitRequested = false;
		}
	}
}
