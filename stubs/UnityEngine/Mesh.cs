// A plain stand-in for the engine's Mesh and MeshFilter; not the engine.
using System;

namespace UnityEngine
{
	public class Mesh : Object
	{
		// Arrays are copied on the way in and out, so two meshes may share one safely.
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector2[] m_UVs = new Vector2[0];
		Color32[] m_Colors = new Color32[0];
		Vector4[] m_Tangents = new Vector4[0];
		Bounds m_Bounds;

		public Mesh()
		{
		}

		internal Mesh(Mesh rSource)
		{
			name = rSource.name;
			m_Vertices = rSource.m_Vertices;
			m_Triangles = rSource.m_Triangles;
			m_Normals = rSource.m_Normals;
			m_UVs = rSource.m_UVs;
			m_Colors = rSource.m_Colors;
			m_Tangents = rSource.m_Tangents;
			m_Bounds = rSource.m_Bounds;
		}

		static T[] Copy<T>(T[] aValues) { return aValues == null ? new T[0] : (T[])aValues.Clone(); }

		public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }
		public int[] triangles { get { return Copy(m_Triangles); } set { m_Triangles = Copy(value); } }
		public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }
		public Vector2[] uv { get { return Copy(m_UVs); } set { m_UVs = Copy(value); } }
		public Color32[] colors32 { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }
		public Vector4[] tangents { get { return Copy(m_Tangents); } set { m_Tangents = Copy(value); } }
		public int vertexCount { get { return m_Vertices.Length; } }
		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public void RecalculateBounds()
		{
			m_Bounds = new Bounds(m_Vertices.Length > 0 ? m_Vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 vPos in m_Vertices)
			{
				m_Bounds.Encapsulate(vPos);
			}
		}

		public void Clear(bool bKeepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Triangles = new int[0];
			m_Normals = new Vector3[0];
			m_UVs = new Vector2[0];
			m_Colors = new Color32[0];
			m_Tangents = new Vector4[0];
			m_Bounds = new Bounds(Vector3.zero, Vector3.zero);
		}

		// A hint for the GPU; nothing a script can see changes.
		public void MarkDynamic() { }

		// Reordering for the GPU changes nothing a script can see; the data is kept as it is.
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		[NonSerialized] bool m_bOwnMesh;

		// As the engine does: the first get makes the filter its own copy of a shared mesh.
		public Mesh mesh
		{
			get
			{
				if (m_Mesh == null || !m_bOwnMesh)
				{
					m_Mesh = m_Mesh == null ? new Mesh() : new Mesh(m_Mesh);
					m_bOwnMesh = true;
				}
				return m_Mesh;
			}
			set { m_Mesh = value; m_bOwnMesh = true; }
		}

		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; m_bOwnMesh = false; } }
	}
}
