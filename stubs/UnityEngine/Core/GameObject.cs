// Stand-in for UnityEngine.GameObject (Unity engine): components, activation, tags, layers, Find, SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public sealed class GameObject : Object
	{
		internal Transform m_Transform;
		internal readonly List<Component> m_Components = new List<Component>();
		internal bool m_ActiveSelf = true;
		internal SceneData m_Scene;
		string m_Tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, Array.IndexOf(components, typeof(RectTransform)) >= 0)
		{
			foreach (Type type in components)
			{
				AddComponent(type);
			}
		}

		// A bare object at the root of the scene being loaded (or the active one); no lifecycle here.
		internal GameObject(string name, bool rectTransform)
		{
			m_Name = name;
			m_Transform = rectTransform ? new RectTransform() : new Transform();
			m_Transform.m_GameObject = this;
			m_Components.Add(m_Transform);
			m_Scene = EngineLoop.SceneForNewObject;
			EngineLoop.GameObjects.Add(this);
		}

		public Transform transform
		{
			get { return m_Transform; }
		}

		public string tag
		{
			get { return m_Tag; }
			// Any string is accepted as a tag in this stub. Unity throws for a tag that is not
			// defined in the project's tag list.
			set { m_Tag = value; }
		}

		/// <summary>
		/// Any int is stored here. Unity only allows layers 0 to 31 and logs an error for other
		/// values.
		/// </summary>
		public int layer { get; set; }

		public bool activeSelf
		{
			get { return m_ActiveSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				for (Transform t = m_Transform; t != null; t = t.m_Parent)
				{
					if (!t.m_GameObject.m_ActiveSelf)
					{
						return false;
					}
				}
				return true;
			}
		}

		internal SceneData SceneOf()
		{
			Transform t = m_Transform;
			while (t.m_Parent != null)
			{
				t = t.m_Parent;
			}
			return t.m_GameObject.m_Scene;
		}

		public bool CompareTag(string tag)
		{
			return m_Tag == tag;
		}

		// Activating runs Awake/OnEnable on the subtree, deactivating OnDisable and stops its coroutines.
		public void SetActive(bool value)
		{
			if (m_ActiveSelf == value || m_Destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			m_ActiveSelf = value;
			bool now = activeInHierarchy;
			if (!was && now)
			{
				EngineLoop.ActivateTree(this);
			}
			else if (was && !now)
			{
				EngineLoop.DeactivateTree(this);
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Adds required components first, fills serialized defaults, and on an active object runs Awake/OnEnable.
		public Component AddComponent(Type componentType)
		{
			if (componentType == typeof(RectTransform))
			{
				return Transform.MakeRect(this);
			}
			if (typeof(Transform).IsAssignableFrom(componentType))
			{
				return m_Transform;
			}
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(require.m_Type0) == null)
				{
					AddComponent(require.m_Type0);
				}
			}
			Component c = (Component)SerializationRules.New(componentType);
			EngineLoop.Attach(this, c);
			SerializationRules.FillDefaults(c);
			if (activeInHierarchy)
			{
				EngineLoop.Activate(c);
			}
			return c;
		}

		internal Component GetComponent(Type type)
		{
			foreach (Component c in m_Components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in m_Components)
			{
				if (c is T t)
				{
					return t;
				}
			}
			return default(T);
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_Components)
			{
				if (c is T t)
				{
					result.Add(t);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(this, includeInactive, result, true);
			return result.Count > 0 ? result[0] : default(T);
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			Collect(this, includeInactive, result, false);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			Collect(this, includeInactive, result, false);
		}

		// Depth first, in hierarchy order, this object included.
		static bool Collect<T>(GameObject go, bool includeInactive, List<T> result, bool first)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go.m_Components)
			{
				if (c is T t)
				{
					result.Add(t);
					if (first)
					{
						return true;
					}
				}
			}
			foreach (Transform child in go.m_Transform.m_Children)
			{
				if (Collect(child.m_GameObject, includeInactive, result, first))
				{
					return true;
				}
			}
			return false;
		}

		// The first active GameObject with this name.
		public static GameObject Find(string name)
		{
			// The name is compared as a whole, so "A/B" only matches an object whose name is
			// literally "A/B". Unity's Find treats '/' as a path through the hierarchy.
			foreach (GameObject go in EngineLoop.GameObjects)
			{
				if (!go.m_Destroyed && go.m_Name == name && go.activeInHierarchy)
				{
					return go;
				}
			}
			return null;
		}

		public void SendMessage(string methodName)
		{
			Send(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			Send(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Send(methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			Send(methodName, value, true, options);
		}

		// Calls the method on every component; a value picks the one-argument overload it fits.
		void Send(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			if (m_Destroyed)
			{
				return;
			}
			bool received = false;
			foreach (Component c in m_Components.ToArray())
			{
				if (c.m_Destroyed)
				{
					continue;
				}
				System.Reflection.MethodInfo m = MessageTable.FindForValue(c.GetType(), methodName, value, hasValue);
				if (m != null)
				{
					received = true;
					MessageTable.Call(c, m, m.GetParameters().Length == 1 ? new[] { value } : null);
				}
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}
	}
}
