// Stand-in for Unity's script message dispatch (Unity engine): methods found by name via reflection, cached per type.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Finds script message methods by name through reflection, walking from the given type up its
	/// base types, and caches the results per type and, for SendMessage lookups, per type, name,
	/// value type and whether a value was passed. Call invokes a found method and logs any
	/// exception it throws, returning null.
	/// </summary>
	internal sealed class MessageTable
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();
		static readonly Dictionary<(Type, string, Type, bool), MethodInfo> s_ByValue = new Dictionary<(Type, string, Type, bool), MethodInfo>();

		public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnGUI;

		public static MessageTable For(Type type)
		{
			if (!s_Tables.TryGetValue(type, out MessageTable table))
			{
				table = new MessageTable
				{
					Awake = Find(type, "Awake", Type.EmptyTypes),
					OnEnable = Find(type, "OnEnable", Type.EmptyTypes),
					Start = Find(type, "Start", Type.EmptyTypes),
					Update = Find(type, "Update", Type.EmptyTypes),
					LateUpdate = Find(type, "LateUpdate", Type.EmptyTypes),
					FixedUpdate = Find(type, "FixedUpdate", Type.EmptyTypes),
					OnDisable = Find(type, "OnDisable", Type.EmptyTypes),
					OnDestroy = Find(type, "OnDestroy", Type.EmptyTypes),
					OnGUI = Find(type, "OnGUI", Type.EmptyTypes)
				};
				s_Tables[type] = table;
			}
			return table;
		}

		// The most-derived declaration (private and inherited included); a virtual one dispatches to its override.
		public static MethodInfo Find(Type type, string name, Type[] parameters)
		{
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, Declared, null, parameters, null);
				if (m != null)
				{
					return m;
				}
			}
			return null;
		}

		// SendMessage target: with a value, the one-argument method it fits, else the no-argument one.
		public static MethodInfo FindForValue(Type type, string name, object value, bool hasValue)
		{
			Type valueType = value?.GetType();
			var key = (type, name, valueType, hasValue);
			if (s_ByValue.TryGetValue(key, out MethodInfo found))
			{
				return found;
			}
			MethodInfo none = null;
			for (Type t = type; t != null && t != typeof(object) && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name)
					{
						continue;
					}
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0)
					{
						none = none ?? m;
					}
					else if (ps.Length == 1 && hasValue && Fits(ps[0].ParameterType, valueType))
					{
						found = m;
						break;
					}
				}
			}
			found = found ?? none;
			s_ByValue[key] = found;
			return found;
		}

		static bool Fits(Type parameter, Type valueType)
		{
			return valueType == null ? !parameter.IsValueType : parameter.IsAssignableFrom(valueType);
		}

		// Exceptions from script code are logged, as Unity does, and the loop goes on.
		public static object Call(object target, MethodInfo method, object[] args)
		{
			if (method == null)
			{
				return null;
			}
			try
			{
				return method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				return null;
			}
		}
	}
}
