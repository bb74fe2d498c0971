/*
 * Merges the meshes of every MeshFilter on this object and its children into one new mesh on a
 * target object, adding a MeshFilter and MeshRenderer there if they are missing. Each source mesh
 * is first moved into this object's local space. The target renderer takes its materials from the
 * first MeshRenderer found on this object or its children.
 */
using UnityEngine;

namespace Fentalia
{
	public class CombineMesh : MonoBehaviour
	{
		[SerializeField]
		private GameObject _result;

		public void Combine()
		{
			MeshFilter[] meshFilters = GetComponentsInChildren<MeshFilter>();

			var combines = new CombineInstance [meshFilters.Length];

			for (int i = 0; i < meshFilters.Length; i++)
			{
				combines[i].mesh = meshFilters[i].sharedMesh;
				combines[i].transform = GetCombineTransform(meshFilters[i]);
			}

			MeshFilter resultMesh = _result.GetComponent<MeshFilter>();
			if (resultMesh == null)
				resultMesh = _result.AddComponent<MeshFilter>();

			MeshRenderer resultRenderer = _result.GetComponent<MeshRenderer>();
			if (resultRenderer == null)
				resultRenderer = _result.AddComponent<MeshRenderer>();


			resultRenderer.materials = GetComponentInChildren<MeshRenderer>().sharedMaterials;
			// Each call creates a fresh Mesh rather than reusing the target's existing one.
			resultMesh.sharedMesh = new Mesh();
			resultMesh.sharedMesh.CombineMeshes (combines);

		}


		/// <summary>
		/// Maps a filter's local space into this object's local space: first its local-to-world
		/// matrix, then this object's world-to-local matrix.
		/// </summary>
		Matrix4x4 GetCombineTransform(MeshFilter meshFilter)
		{
			return transform.worldToLocalMatrix * meshFilter.transform.localToWorldMatrix;
		}
	}
}
