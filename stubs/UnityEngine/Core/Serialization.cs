// Stand-in for Unity's serializer (Unity engine): which fields are serialized, default filling, and Instantiate's deep copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class SerializationRules
	{
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		const int MaxDepth = 7;
		static readonly Assembly s_EngineAssembly = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> s_Serializable = new Dictionary<Type, bool>();

		// Classes of the stand-in assembly (engine and libraries) copy all their state on Instantiate.
		internal static bool IsEngineType(Type t)
		{
			return t.Assembly == s_EngineAssembly;
		}

		// The engine's own bookkeeping classes; their state is never copied field by field.
		internal static bool IsCoreBase(Type t)
		{
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(ScriptableObject) || t == typeof(GameObject) || t == typeof(Transform) || t == typeof(RectTransform);
		}

		internal static FieldInfo[] Fields(Type t)
		{
			if (!s_Fields.TryGetValue(t, out FieldInfo[] fields))
			{
				fields = t.GetFields(Declared);
				s_Fields[t] = fields;
			}
			return fields;
		}

		// Public or [SerializeField], instance, not [NonSerialized], not readonly.
		internal static bool IsSerializedField(FieldInfo f)
		{
			return !f.IsInitOnly && !f.IsLiteral && (f.Attributes & FieldAttributes.NotSerialized) == 0 && (f.IsPublic || f.IsDefined(typeof(SerializeField), false));
		}

		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
			{
				return true;
			}
			Type element = ElementType(t);
			if (element != null)
			{
				return ElementType(element) == null && IsSerializableType(element);
			}
			return IsSerializableRecord(t);
		}

		// Element type of a one-dimensional array or a List<T>, else null.
		internal static Type ElementType(Type t)
		{
			if (t.IsArray)
			{
				return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			}
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}

		// A [Serializable] class or struct of the game or a library (UnityEvents included), or an engine struct.
		internal static bool IsSerializableRecord(Type t)
		{
			if (!s_Serializable.TryGetValue(t, out bool result))
			{
				result = !t.IsAbstract && !t.IsInterface && !t.IsPrimitive && !typeof(Delegate).IsAssignableFrom(t)
					&& !typeof(Object).IsAssignableFrom(t) && t != typeof(string)
					&& t.Assembly != typeof(object).Assembly && t.Namespace != "System" && !(t.Namespace ?? "").StartsWith("System.", StringComparison.Ordinal)
					&& (t.IsDefined(typeof(SerializableAttribute), false) || typeof(UnityEventBase).IsAssignableFrom(t) || (t.IsValueType && IsEngineType(t)));
				s_Serializable[t] = result;
			}
			return result;
		}

		// A new instance through its parameterless constructor (field initializers run), else an empty one.
		internal static object New(Type t)
		{
			if (t.IsValueType)
			{
				return Activator.CreateInstance(t);
			}
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return ctor != null ? ctor.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// What deserialization leaves in null serialized fields: new events and [Serializable] objects, empty arrays, lists, strings.
		internal static void FillDefaults(object obj)
		{
			FillDefaults(obj, 0);
		}

		static void FillDefaults(object obj, int depth)
		{
			for (Type t = obj.GetType(); t != null && !IsCoreBase(t); t = t.BaseType)
			{
				foreach (FieldInfo f in Fields(t))
				{
					if (!IsSerializedField(f))
					{
						continue;
					}
					object value = f.GetValue(obj);
					if (value == null)
					{
						value = DefaultFor(f.FieldType);
						if (value == null)
						{
							continue;
						}
						f.SetValue(obj, value);
					}
					if (depth < MaxDepth)
					{
						FillInside(value, depth + 1);
					}
				}
			}
		}

		static object DefaultFor(Type t)
		{
			if (t == typeof(string))
			{
				return "";
			}
			if (t.IsArray && t.GetArrayRank() == 1)
			{
				return Array.CreateInstance(t.GetElementType(), 0);
			}
			if (ElementType(t) != null)
			{
				return Activator.CreateInstance(t);
			}
			return !t.IsValueType && IsSerializableRecord(t) ? New(t) : null;
		}

		static void FillInside(object value, int depth)
		{
			if (value is UnityEventBase || value is Object || value is string || value.GetType().IsValueType)
			{
				return;
			}
			Type element = ElementType(value.GetType());
			if (element != null)
			{
				if (element.IsValueType || !IsSerializableRecord(element))
				{
					return;
				}
				IList list = (IList)value;
				for (int i = 0; i < list.Count; i++)
				{
					if (list[i] == null)
					{
						list[i] = New(element);
					}
					FillDefaults(list[i], depth);
				}
			}
			else if (IsSerializableRecord(value.GetType()))
			{
				FillDefaults(value, depth);
			}
		}
	}

	// Object.Instantiate: copies a GameObject tree (or an asset), pointing references inside the copy at the copies.
	internal sealed class Cloner
	{
		const int MaxDepth = 10;
		static readonly Dictionary<Type, bool> s_HasReferences = new Dictionary<Type, bool>();
		readonly Dictionary<object, object> m_Map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			Cloner cloner = new Cloner();
			if (original is ScriptableObject asset)
			{
				ScriptableObject copy = (ScriptableObject)SerializationRules.New(asset.GetType());
				cloner.m_Map[asset] = copy;
				cloner.CopyFields(asset, copy, 0);
				copy.m_Name = asset.m_Name + "(Clone)";
				EngineLoop.AddAsset(copy);
				return copy;
			}
			// Only ScriptableObjects, GameObjects and Components are copied in this stub; any
			// other Object reaches the cast to Component and throws InvalidCastException. Unity's
			// Instantiate also copies other assets, such as materials.
			GameObject source = original as GameObject ?? ((Component)original).m_GameObject;
			List<Component> components = new List<Component>();
			GameObject root = cloner.CloneTree(source, components);
			root.m_Name = source.m_Name + "(Clone)";
			Transform from = source.m_Transform, to = root.m_Transform;
			if (parent != null)
			{
				to.m_Parent = parent;
				parent.m_Children.Add(to);
				if (worldSpace)
				{
					to.position = from.position;
					to.rotation = from.rotation;
				}
			}
			else
			{
				to.m_LocalPosition = from.position;
				to.m_LocalRotation = from.rotation;
			}
			foreach (Component c in components)
			{
				Component copy = (Component)cloner.m_Map[c];
				cloner.CopyFields(c, copy, 0);
				SerializationRules.FillDefaults(copy);
			}
			if (root.activeInHierarchy)
			{
				EngineLoop.ActivateTree(root);
			}
			return (Object)cloner.m_Map[original];
		}

		// GameObjects, transforms and components (made by their constructors), without any lifecycle yet.
		GameObject CloneTree(GameObject source, List<Component> components)
		{
			GameObject go = new GameObject(source.m_Name, source.m_Transform is RectTransform);
			go.m_ActiveSelf = source.m_ActiveSelf;
			go.tag = source.tag;
			go.layer = source.layer;
			source.m_Transform.CopyLocalTo(go.m_Transform);
			m_Map[source] = go;
			m_Map[source.m_Transform] = go.m_Transform;
			foreach (Component c in source.m_Components)
			{
				if (c is Transform)
				{
					continue;
				}
				Component copy = (Component)SerializationRules.New(c.GetType());
				EngineLoop.Attach(go, copy);
				if (c is Behaviour b)
				{
					((Behaviour)copy).m_Enabled = b.m_Enabled;
				}
				m_Map[c] = copy;
				components.Add(c);
			}
			foreach (Transform child in source.m_Transform.m_Children)
			{
				Transform t = CloneTree(child.m_GameObject, components).m_Transform;
				t.m_Parent = go.m_Transform;
				go.m_Transform.m_Children.Add(t);
			}
			return go;
		}

		// Engine-assembly classes: every field; game classes: serialized fields only (the rest keep their initializers).
		void CopyFields(object source, object target, int depth)
		{
			for (Type t = source.GetType(); t != null && !SerializationRules.IsCoreBase(t); t = t.BaseType)
			{
				bool all = SerializationRules.IsEngineType(t);
				foreach (FieldInfo f in SerializationRules.Fields(t))
				{
					if (all ? f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)
						: !SerializationRules.IsSerializedField(f) || !SerializationRules.IsSerializableType(f.FieldType))
					{
						continue;
					}
					f.SetValue(target, Copy(f.GetValue(source), depth));
				}
			}
		}

		object Copy(object value, int depth)
		{
			if (value == null)
			{
				return null;
			}
			if (value is Object o)
			{
				return m_Map.TryGetValue(o, out object copied) ? copied : o;
			}
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string || value is Delegate || value is YieldInstruction || value is MemberInfo || value is IEnumerator
				|| depth > MaxDepth)
			{
				return value;
			}
			if (t.IsValueType)
			{
				if (HasReferences(t))
				{
					CopyFields(value, value, depth + 1);
				}
				return value;
			}
			if (m_Map.TryGetValue(value, out object done))
			{
				return done;
			}
			if (value is UnityEventBase unityEvent)
			{
				return m_Map[value] = unityEvent.CloneWith(m_Map);
			}
			if (value is Array array)
			{
				if (array.Rank != 1 || !HasReferences(t.GetElementType()))
				{
					return m_Map[value] = array.Clone();
				}
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				m_Map[value] = copy;
				for (int i = 0; i < array.Length; i++)
				{
					copy.SetValue(Copy(array.GetValue(i), depth + 1), i);
				}
				return copy;
			}
			if (value is IList list && SerializationRules.ElementType(t) != null)
			{
				IList copy = (IList)Activator.CreateInstance(t);
				m_Map[value] = copy;
				foreach (object item in list)
				{
					copy.Add(Copy(item, depth + 1));
				}
				return copy;
			}
			if (value is IDictionary dictionary)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(t);
				m_Map[value] = copy;
				foreach (DictionaryEntry entry in dictionary)
				{
					copy[Copy(entry.Key, depth + 1)] = Copy(entry.Value, depth + 1);
				}
				return copy;
			}
			if (SerializationRules.IsEngineType(t) || SerializationRules.IsSerializableRecord(t))
			{
				object copy = SerializationRules.New(t);
				m_Map[value] = copy;
				CopyFields(value, copy, depth + 1);
				return copy;
			}
			return value;
		}

		// Whether a value of this type can hold references that need copying or re-pointing.
		static bool HasReferences(Type t)
		{
			if (t.IsPrimitive || t.IsEnum)
			{
				return false;
			}
			if (!t.IsValueType)
			{
				return t != typeof(string);
			}
			if (!s_HasReferences.TryGetValue(t, out bool result))
			{
				s_HasReferences[t] = false;
				for (Type level = t; level != null && !result; level = level.BaseType)
				{
					foreach (FieldInfo f in SerializationRules.Fields(level))
					{
						if (f.FieldType != t && HasReferences(f.FieldType))
						{
							result = true;
							break;
						}
					}
				}
				s_HasReferences[t] = result;
			}
			return result;
		}
	}
}
