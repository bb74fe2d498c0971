// Stand-in for UnityEngine.Input and KeyCode (Unity engine): keys, mouse and wheel as the host sets them between frames.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Return = 13,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325,
		JoystickButton4 = 334,
		JoystickButton5 = 335,
		JoystickButton6 = 336,
		JoystickButton7 = 337,
		JoystickButton14 = 344
	}

	public static class Input
	{
		// Keys and mouse buttons share one state; button n is KeyCode.Mouse0 + n, as in Unity.
		static readonly HashSet<int> s_Held = new HashSet<int>(), s_Down = new HashSet<int>(), s_Up = new HashSet<int>();
		static readonly HashSet<int> s_ReleaseNext = new HashSet<int>(), s_PressedNow = new HashSet<int>();
		static readonly List<KeyValuePair<int, bool>> s_Pending = new List<KeyValuePair<int, bool>>();
		static float s_Scroll, s_PendingScroll;

		public static Vector3 mousePosition { get; internal set; }

		public static bool multiTouchEnabled { get; set; } = true;

		public static bool GetKey(KeyCode key)
		{
			return s_Held.Contains((int)key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Down.Contains((int)key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return s_Up.Contains((int)key);
		}

		public static bool GetMouseButton(int button)
		{
			return s_Held.Contains((int)KeyCode.Mouse0 + button);
		}

		public static bool GetMouseButtonDown(int button)
		{
			return s_Down.Contains((int)KeyCode.Mouse0 + button);
		}

		// Only the wheel axis exists here; it holds the host's scroll delta for one frame.
		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? s_Scroll : 0f;
		}

		internal static void Set(int id, bool down)
		{
			s_Pending.Add(new KeyValuePair<int, bool>(id, down));
		}

		// Down in the next frame, released in the one after.
		internal static void Press(int id)
		{
			Set(id, true);
			s_PressedNow.Add(id);
		}

		internal static void Scroll(float delta)
		{
			s_PendingScroll = delta;
		}

		internal static void BeginFrame()
		{
			s_Down.Clear();
			s_Up.Clear();
			foreach (int id in s_ReleaseNext)
			{
				if (s_Held.Remove(id))
				{
					s_Up.Add(id);
				}
			}
			s_ReleaseNext.Clear();
			foreach (KeyValuePair<int, bool> change in s_Pending)
			{
				if (change.Value)
				{
					if (s_Held.Add(change.Key))
					{
						s_Down.Add(change.Key);
					}
				}
				else if (s_Held.Remove(change.Key))
				{
					s_Up.Add(change.Key);
				}
			}
			s_Pending.Clear();
			s_ReleaseNext.UnionWith(s_PressedNow);
			s_PressedNow.Clear();
			s_Scroll = s_PendingScroll;
			s_PendingScroll = 0f;
		}

		internal static void Reset()
		{
			s_Held.Clear();
			s_Down.Clear();
			s_Up.Clear();
			s_ReleaseNext.Clear();
			s_PressedNow.Clear();
			s_Pending.Clear();
			s_Scroll = s_PendingScroll = 0f;
			mousePosition = default(Vector3);
			multiTouchEnabled = true;
		}
	}
}
