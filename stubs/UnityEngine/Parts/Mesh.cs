// Stand-in for UnityEngine.Mesh, MeshFilter and CombineInstance (Unity engine): mesh data kept in arrays;
// CombineMeshes concatenates the meshes through each instance's matrix.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct CombineInstance
	{
		public Mesh mesh { get; set; }
		public int subMeshIndex { get; set; }
		public Matrix4x4 transform { get; set; }
	}

	public sealed class Mesh : Object
	{
		private Vector3[] _vertices = new Vector3[0];
		private Vector3[] _normals = new Vector3[0];
		private Vector2[] _uv = new Vector2[0];
		private int[] _triangles = new int[0];
		internal MeshFilter owner;

		public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
		public Vector3[] normals { get { return (Vector3[])_normals.Clone(); } set { _normals = (Vector3[])value.Clone(); } }
		public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
		public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }

		public Bounds bounds
		{
			get
			{
				if (_vertices.Length == 0)
					return new Bounds(Vector3.zero, Vector3.zero);
				Vector3 min = _vertices[0], max = _vertices[0];
				foreach (Vector3 v in _vertices)
				{
					min = new Vector3(Math.Min(min.x, v.x), Math.Min(min.y, v.y), Math.Min(min.z, v.z));
					max = new Vector3(Math.Max(max.x, v.x), Math.Max(max.y, v.y), Math.Max(max.z, v.z));
				}
				return new Bounds((min + max) * 0.5f, max - min);
			}
		}

		public void Clear()
		{
			_vertices = new Vector3[0];
			_normals = new Vector3[0];
			_uv = new Vector2[0];
			_triangles = new int[0];
		}

		public void CombineMeshes(CombineInstance[] combine, bool mergeSubMeshes = true, bool useMatrices = true)
		{
			var vertices = new List<Vector3>();
			var normals = new List<Vector3>();
			var uv = new List<Vector2>();
			var triangles = new List<int>();
			// mergeSubMeshes and each instance's subMeshIndex are ignored: meshes here have no
			// submeshes, so every triangle of each mesh goes into the one combined list.
			foreach (CombineInstance instance in combine)
			{
				Mesh mesh = instance.mesh;
				if (mesh == null)
					continue;
				int offset = vertices.Count;
				Matrix4x4 m = useMatrices ? instance.transform : Matrix4x4.identity;
				for (int i = 0; i < mesh._vertices.Length; i++)
				{
					vertices.Add(m.MultiplyPoint3x4(mesh._vertices[i]));
					// Where a source mesh has fewer normals or UVs than vertices, the missing ones
					// are filled with zero vectors.
					normals.Add(i < mesh._normals.Length ? Normalized(m.MultiplyVector(mesh._normals[i])) : Vector3.zero);
					uv.Add(i < mesh._uv.Length ? mesh._uv[i] : Vector2.zero);
				}
				foreach (int index in mesh._triangles)
					triangles.Add(index + offset);
			}
			_vertices = vertices.ToArray();
			_normals = normals.ToArray();
			_uv = uv.ToArray();
			_triangles = triangles.ToArray();
		}

		// Arrays are never changed in place, so the copy may share them.
		internal Mesh Copy()
		{
			return new Mesh { name = name, _vertices = _vertices, _normals = _normals, _uv = _uv, _triangles = _triangles };
		}

		private static Vector3 Normalized(Vector3 v)
		{
			float length = v.magnitude;
			return length > 1e-5f ? v / length : Vector3.zero;
		}
	}

	public class MeshFilter : Component
	{
		[field: SerializeField] public Mesh sharedMesh { get; set; }

		// As in Unity, reading mesh gives this filter its own copy of the shared mesh, once.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh == null)
					sharedMesh = new Mesh { owner = this };
				else if (!ReferenceEquals(sharedMesh.owner, this))
				{
					Mesh copy = sharedMesh.Copy();
					copy.name = sharedMesh.name + " Instance";
					copy.owner = this;
					sharedMesh = copy;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; }
		}
	}
}
