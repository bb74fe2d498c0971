// Stand-in for UnityEngine rendering classes (Unity engine): Renderer, MeshRenderer, SpriteRenderer, TrailRenderer,
// Material, Shader, Light, Canvas (its sorting order), QualitySettings, GUI, SystemInfo, LayerMask, WWW. They keep state; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Component
	{
		[SerializeField] private bool _enabled = true;
		[SerializeField] private Material[] _materials = new Material[0];

		public bool enabled { get { return _enabled; } set { _enabled = value; } }

		public Material sharedMaterial
		{
			get { return _materials.Length > 0 ? _materials[0] : null; }
			set
			{
				if (_materials.Length == 0)
					_materials = new Material[1];
				_materials[0] = value;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])_materials.Clone(); }
			set { _materials = value == null ? new Material[0] : (Material[])value.Clone(); }
		}

		// As in Unity, reading material(s) gives this renderer its own copies of the shared materials, once.
		public Material material
		{
			get { return _materials.Length > 0 ? OwnMaterial(0) : null; }
			set { sharedMaterial = value; }
		}

		public Material[] materials
		{
			get
			{
				var result = new Material[_materials.Length];
				for (int i = 0; i < result.Length; i++)
					result[i] = OwnMaterial(i);
				return result;
			}
			set { sharedMaterials = value; }
		}

		private Material OwnMaterial(int index)
		{
			Material shared = _materials[index];
			if (shared != null && !ReferenceEquals(shared.owner, this))
			{
				_materials[index] = new Material(shared) { name = shared.name + " (Instance)", owner = this };
			}
			return _materials[index];
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SpriteRenderer : Renderer
	{
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public Sprite sprite { get; set; }
	}

	public class TrailRenderer : Renderer
	{
		[field: SerializeField] public Gradient colorGradient { get; set; } = new Gradient();
	}

	public class Material : Object
	{
		private readonly Dictionary<int, object> _properties = new Dictionary<int, object>();
		internal Renderer owner;

		public Shader shader { get; set; }

		public Material(Shader shader)
		{
			this.shader = shader;
			name = string.Empty;
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			foreach (KeyValuePair<int, object> property in source._properties)
				_properties[property.Key] = property.Value;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

		public bool HasProperty(string name) { return HasProperty(Shader.PropertyToID(name)); }
		public bool HasProperty(int nameID) { return _properties.ContainsKey(nameID); }

		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetFloat(int nameID, float value) { _properties[nameID] = value; }
		public float GetFloat(string name) { return GetFloat(Shader.PropertyToID(name)); }
		public float GetFloat(int nameID) { return Get(nameID, 0f); }

		public void SetInt(string name, int value) { SetFloat(name, value); }
		public void SetInt(int nameID, int value) { SetFloat(nameID, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }
		public int GetInt(int nameID) { return (int)GetFloat(nameID); }

		public void SetColor(string name, Color value) { SetColor(Shader.PropertyToID(name), value); }
		public void SetColor(int nameID, Color value) { _properties[nameID] = value; }
		public Color GetColor(string name) { return GetColor(Shader.PropertyToID(name)); }
		public Color GetColor(int nameID) { return Get(nameID, Color.clear); }

		public void SetTexture(string name, Texture value) { SetTexture(Shader.PropertyToID(name), value); }
		public void SetTexture(int nameID, Texture value) { _properties[nameID] = value; }
		public Texture GetTexture(string name) { return GetTexture(Shader.PropertyToID(name)); }
		public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

		private T Get<T>(int nameID, T fallback)
		{
			object value;
			return _properties.TryGetValue(nameID, out value) && value is T ? (T)value : fallback;
		}
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
		private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

		private Shader()
		{
		}

		/// <summary>
		/// Unlike Unity, which returns null for an unknown shader name, this stub creates a shader
		/// for any name and caches it.
		/// </summary>
		public static Shader Find(string name)
		{
			Shader shader;
			if (!Found.TryGetValue(name, out shader) || shader == null)
				Found[name] = shader = new Shader { name = name };
			return shader;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!Ids.TryGetValue(name, out id))
				Ids[name] = id = Ids.Count + 1;
			return id;
		}
	}

	public class Light : Behaviour
	{
		[field: SerializeField] public float intensity { get; set; } = 1f;
		[field: SerializeField] public Color color { get; set; } = Color.white;
		[field: SerializeField] public float shadowStrength { get; set; } = 1f;
	}

	// A canvas with a higher sorting order is drawn over the others (see Host.Click).
	public sealed class Canvas : Behaviour
	{
		public int sortingOrder { get; set; }
	}

	public static class QualitySettings
	{
		// The project's quality levels, in the order of its GraphicsQuality enum (GraphicsSettings casts it to the level index).
		private static readonly string[] Names = { "Normal", "Good", "Perfect" };
		private static int _level = Names.Length - 1;

		public static string[] names { get { return (string[])Names.Clone(); } }

		public static int GetQualityLevel() { return _level; }

		/// <summary>
		/// The applyExpensiveChanges argument is ignored here, whereas Unity uses it to decide
		/// whether expensive changes such as anti-aliasing are applied.
		/// </summary>
		public static void SetQualityLevel(int index, bool applyExpensiveChanges = true)
		{
			if (index >= 0 && index < Names.Length)
				_level = index;
		}
	}

	public static class GUI
	{
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
	}

	public enum DeviceType
	{
		Unknown = 0,
		Handheld = 1,
		Console = 2,
		Desktop = 3
	}

	public static class SystemInfo
	{
		// The host is a desktop machine.
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
	}

	public struct LayerMask
	{
		// Unity's built-in layers plus the project's user layer.
		private static readonly string[] Names =
		{
			"Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null,
			"Hueydow", null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null,
			null, null, null, null, null, null, null, null
		};

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : Array.IndexOf(Names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < Names.Length ? Names[layer] ?? string.Empty : string.Empty;
		}
	}

	public class WWW
	{
		// Unity escapes as for a URL query: like Uri.EscapeDataString, but a space becomes '+'.
		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
