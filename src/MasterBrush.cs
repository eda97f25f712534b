using UnityEngine;

/// <summary>
/// Vertex buffers shared by every stroke, six vertices per quad for the longest stroke. The
/// triangle list is the identity, so each vertex is its own index.
/// </summary>
public class MasterBrush
{
	public Vector3[] m_Vertices;
	public Vector3[] m_Normals;
	public Vector2[] m_UVs;
	public Color32[] m_Colors;
	public Vector4[] m_Tangents;
	public int[] m_Tris;

	public MasterBrush(int iNumQuads)
	{
		int iNumVerts = iNumQuads * 6;
		m_Vertices = new Vector3[iNumVerts];
		m_Normals = new Vector3[iNumVerts];
		m_UVs = new Vector2[iNumVerts];
		m_Colors = new Color32[iNumVerts];
		m_Tangents = new Vector4[iNumVerts];
		m_Tris = new int[iNumVerts];
		for (int i = 0; i < iNumVerts; ++i)
		{
			m_Tris[i] = i;
		}
	}
}
