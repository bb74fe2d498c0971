// Stand-in for UnityEngine.JsonUtility (Unity engine): System.Text.Json with Unity's field rules (serialized fields, enums as ints).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class JsonUtility
	{
		const int MaxDepth = 10;

		public static string ToJson(object obj)
		{
			return ToJson(obj, false);
		}

		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null)
			{
				return "";
			}
			using (MemoryStream stream = new MemoryStream())
			{
				JsonWriterOptions options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
				using (Utf8JsonWriter w = new Utf8JsonWriter(stream, options))
				{
					WriteObject(w, obj, 0);
				}
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		public static T FromJson<T>(string json)
		{
			if (string.IsNullOrEmpty(json))
			{
				return default(T);
			}
			object obj = SerializationRules.New(typeof(T));
			// Text that is not valid JSON throws System.Text.Json's JsonException here, where
			// Unity throws ArgumentException; a root that is an array or a plain value returns the
			// new object with its fields untouched, where Unity throws ArgumentException.
			using (JsonDocument doc = JsonDocument.Parse(json))
			{
				ReadObject(doc.RootElement, obj, 0);
			}
			return (T)obj;
		}

		// Serialized fields, base class first, as Unity writes them.
		static List<FieldInfo> SerializedFields(Type type)
		{
			List<FieldInfo> result = new List<FieldInfo>();
			for (Type t = type; t != null && !SerializationRules.IsCoreBase(t); t = t.BaseType)
			{
				List<FieldInfo> level = new List<FieldInfo>();
				foreach (FieldInfo f in SerializationRules.Fields(t))
				{
					if (SerializationRules.IsSerializedField(f) && SerializationRules.IsSerializableType(f.FieldType))
					{
						level.Add(f);
					}
				}
				result.InsertRange(0, level);
			}
			return result;
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		// Nulls come out as Unity's serializer leaves them: "" strings, [] arrays, default objects.
		static void WriteValue(Utf8JsonWriter w, object value, Type type, int depth)
		{
			Type element = SerializationRules.ElementType(type);
			if (type == typeof(bool))
			{
				w.WriteBooleanValue((bool)value);
			}
			else if (type == typeof(float))
			{
				w.WriteNumberValue((float)value);
			}
			else if (type == typeof(double))
			{
				w.WriteNumberValue((double)value);
			}
			else if (type.IsEnum || type.IsPrimitive)
			{
				w.WriteNumberValue(Convert.ToInt64(value));
			}
			else if (type == typeof(string))
			{
				w.WriteStringValue((string)value ?? "");
			}
			else if (typeof(Object).IsAssignableFrom(type))
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", value is Object o && o != null ? o.GetInstanceID() : 0);
				w.WriteEndObject();
			}
			else if (element != null)
			{
				w.WriteStartArray();
				if (value != null && depth < MaxDepth)
				{
					foreach (object item in (IList)value)
					{
						WriteValue(w, item, element, depth + 1);
					}
				}
				w.WriteEndArray();
			}
			else if (depth < MaxDepth)
			{
				WriteObject(w, value ?? SerializationRules.New(type), depth);
			}
			else
			{
				w.WriteNullValue();
			}
		}

		static void ReadObject(JsonElement e, object obj, int depth)
		{
			if (e.ValueKind != JsonValueKind.Object)
			{
				return;
			}
			foreach (FieldInfo f in SerializedFields(obj.GetType()))
			{
				if (e.TryGetProperty(f.Name, out JsonElement p))
				{
					f.SetValue(obj, ReadValue(p, f.FieldType, f.GetValue(obj), depth + 1));
				}
			}
		}

		// Missing or mismatched values keep what the field already holds.
		static object ReadValue(JsonElement e, Type type, object current, int depth)
		{
			Type element = SerializationRules.ElementType(type);
			switch (e.ValueKind)
			{
				case JsonValueKind.True:
				case JsonValueKind.False:
					return type == typeof(bool) ? e.GetBoolean() : current;
				case JsonValueKind.Number:
					if (type.IsEnum)
					{
						return Enum.ToObject(type, e.GetInt64());
					}
					if (!type.IsPrimitive || type == typeof(bool))
					{
						return current;
					}
					return e.TryGetInt64(out long whole) ? Convert.ChangeType(whole, type) : Convert.ChangeType(e.GetDouble(), type);
				case JsonValueKind.String:
					return type == typeof(string) ? e.GetString() : current;
				case JsonValueKind.Array:
					if (element == null || depth > MaxDepth)
					{
						return current;
					}
					List<object> items = new List<object>();
					foreach (JsonElement item in e.EnumerateArray())
					{
						items.Add(ReadValue(item, element, element.IsValueType ? Activator.CreateInstance(element) : null, depth + 1));
					}
					IList list = type.IsArray ? Array.CreateInstance(element, items.Count) : (IList)Activator.CreateInstance(type);
					for (int i = 0; i < items.Count; i++)
					{
						if (type.IsArray)
						{
							list[i] = items[i];
						}
						else
						{
							list.Add(items[i]);
						}
					}
					return list;
				case JsonValueKind.Object:
					if (typeof(Object).IsAssignableFrom(type) || !SerializationRules.IsSerializableRecord(type) || depth > MaxDepth)
					{
						return current;
					}
					object obj = current ?? SerializationRules.New(type);
					ReadObject(e, obj, depth);
					return obj;
				default:
					return current;
			}
		}
	}
}
