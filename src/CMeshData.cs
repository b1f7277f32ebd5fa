/*
 * Serializable holder for a mesh filter and a renderer. Each must be set, either by serialization
 * or through its setter, before a mesh or material is applied to it.
 */
using System;
using UnityEngine;

[Serializable]
public class CMeshData 
{
		[SerializeField] 
		private MeshFilter _meshFilter;
		[SerializeField] 
		private MeshRenderer _meshRenderer;
		public Material MeshMaterail;

		public void SetMeshFilter (MeshFilter mf)
		{
			_meshFilter = mf;
		}

		public void SetMeshOnFilter (Mesh mesh)
		{
			_meshFilter.mesh = mesh;
		}

		public void SetMeshRenderer (MeshRenderer mr)
		{
			_meshRenderer = mr;
		}

		public void UpdateMeshRenderMaterial ()
		{
			_meshRenderer.material = MeshMaterail;
		}
}
