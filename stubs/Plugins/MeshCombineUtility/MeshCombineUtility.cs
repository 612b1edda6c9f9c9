// Stand-in for Unity Standard Assets' MeshCombineUtility: merges submeshes, each placed by its own matrix, into one mesh.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
	// One submesh to merge: the mesh, which of its submeshes, and the matrix that places it.
	public struct MeshInstance
	{
		public Mesh mesh;
		public int subMeshIndex;
		public Matrix4x4 transform;
	}

	// Copies each instance's vertices (moved by its matrix), normals and uvs into one mesh and
	// appends the triangles of its submesh. The result is a plain triangle list; generateStrips
	// asks only for a faster layout and changes nothing drawn.
	public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
	{
		List<Vector3> vertices = new List<Vector3>();
		List<Vector3> normals = new List<Vector3>();
		List<Vector2> uv = new List<Vector2>();
		List<int> triangles = new List<int>();
		foreach (MeshInstance combine in combines)
		{
			if (combine.mesh == null)
			{
				continue;
			}
			int offset = vertices.Count;
			Vector3[] v = combine.mesh.vertices;
			Vector3[] n = combine.mesh.normals;
			Vector2[] u = combine.mesh.uv;
			for (int i = 0; i < v.Length; ++i)
			{
				vertices.Add(combine.transform.MultiplyPoint(v[i]));
				normals.Add(n != null && i < n.Length ? combine.transform.MultiplyVector(n[i]).normalized : Vector3.zero);
				uv.Add(u != null && i < u.Length ? u[i] : Vector2.zero);
			}
			foreach (int index in combine.mesh.GetTriangles(combine.subMeshIndex))
			{
				triangles.Add(index + offset);
			}
		}
		Mesh mesh = new Mesh();
		mesh.name = "Combined Mesh";
		mesh.vertices = vertices.ToArray();
		mesh.normals = normals.ToArray();
		mesh.uv = uv.ToArray();
		mesh.triangles = triangles.ToArray();
		return mesh;
	}
}
