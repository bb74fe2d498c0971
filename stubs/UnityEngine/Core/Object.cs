// Stand-in for UnityEngine.Object (Unity engine): identity, destroyed-is-null, Destroy, Instantiate, Find.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		static int s_NextId;

		/// <summary>
		/// Ids count up from 1 in the order objects are made, unlike Unity, where objects created
		/// at run time get negative instance IDs.
		/// </summary>
		internal readonly int m_Id = ++s_NextId;
		internal string m_Name = "";
		internal bool m_Destroyed;
		internal bool m_Awoken;
		internal bool m_OnEnableCalled;
		internal MessageTable m_Messages;

		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName()
		{
			return m_Name;
		}

		internal virtual void SetName(string value)
		{
			m_Name = value;
		}

		public int GetInstanceID()
		{
			return m_Id;
		}

		public override string ToString()
		{
			return m_Destroyed ? "null" : GetName() + " (" + GetType().FullName + ")";
		}

		public override bool Equals(object other)
		{
			Object o = other as Object;
			if ((object)o == null && other != null)
			{
				return false;
			}
			return this == o;
		}

		public override int GetHashCode()
		{
			return m_Id;
		}

		static bool IsNull(Object o)
		{
			return (object)o == null || o.m_Destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			if (ReferenceEquals(x, y))
			{
				return true;
			}
			return IsNull(x) && IsNull(y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public static implicit operator bool(Object exists)
		{
			return !IsNull(exists);
		}

		// Takes effect at the end of the frame (or after t seconds of scaled time).
		public static void Destroy(Object obj)
		{
			Destroy(obj, 0f);
		}

		public static void Destroy(Object obj, float t)
		{
			if (!IsNull(obj))
			{
				EngineLoop.QueueDestroy(obj, t);
			}
		}

		public static void DestroyImmediate(Object obj)
		{
			EngineLoop.DestroyNow(obj);
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Cloner.Instantiate(original, null, false);
		}

		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, false);
		}

		public static T Instantiate<T>(T original, Transform parent, bool instantiateInWorldSpace) where T : Object
		{
			return (T)Cloner.Instantiate(original, parent, instantiateInWorldSpace);
		}

		// Moves the root GameObject into the scene that scene loads never unload.
		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (IsNull(go))
			{
				return;
			}
			if (go.m_Transform.m_Parent != null)
			{
				Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects or components on root GameObjects.");
				return;
			}
			go.m_Scene = EngineLoop.DontDestroyScene;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<Object> found = Find(typeof(T), false);
			T[] result = new T[found.Count];
			for (int i = 0; i < result.Length; i++)
			{
				result[i] = (T)found[i];
			}
			return result;
		}

		public static Object FindObjectOfType(Type type)
		{
			List<Object> found = Find(type, true);
			return found.Count > 0 ? found[0] : null;
		}

		public static Object[] FindObjectsOfType(Type type)
		{
			return Find(type, false).ToArray();
		}

		// Loaded assets, and components / GameObjects that are active in the hierarchy.
		static List<Object> Find(Type type, bool first)
		{
			List<Object> result = new List<Object>();
			foreach (ScriptableObject asset in EngineLoop.Assets)
			{
				if (type.IsInstanceOfType(asset) && !asset.m_Destroyed)
				{
					result.Add(asset);
					if (first)
					{
						return result;
					}
				}
			}
			foreach (GameObject go in EngineLoop.GameObjects)
			{
				if (go.m_Destroyed || !go.activeInHierarchy)
				{
					continue;
				}
				if (type.IsInstanceOfType(go))
				{
					result.Add(go);
				}
				else
				{
					foreach (Component c in go.m_Components)
					{
						if (type.IsInstanceOfType(c) && !c.m_Destroyed)
						{
							result.Add(c);
						}
					}
				}
				if (first && result.Count > 0)
				{
					return result;
				}
			}
			return result;
		}
	}
}
