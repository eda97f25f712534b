using UnityEngine;

/// <summary>
/// Base of every brush. A stroke calls SetBrushProperties and InitBrush once, UpdatePosition every
/// frame the pointer paints and FinalizeBrush when it lets go.
/// </summary>
public class BaseBrushScript : MonoBehaviour
{
	public Color32 m_Color;

	public virtual void SetBrushProperties(Color rColor, float fSize, string sBrushGuid)
	{
		m_Color = rColor;
	}

	/// <summary>
	/// Brushes that build no mesh (trail, particles, lights) need no set-up.
	/// </summary>
	public virtual void InitBrush(int iNumQuads, ref MasterBrush rMasterBrush)
	{
	}

	/// <summary>
	/// Every brush places its own geometry; the base places nothing.
	/// </summary>
	public virtual void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
	{
	}

	/// <summary>
	/// Brushes that keep nothing in the shared buffers (trail, particles) have nothing to copy out.
	/// </summary>
	public virtual void FinalizeBrush(ref MasterBrush rMasterBrush)
	{
	}

	/// <summary>
	/// Per-triangle tangents for the quad's two triangles (0,1,2 and 3,4,5) from positions and
	/// UVs, made orthogonal to each vertex normal; w is -1 where the UVs are mirrored.
	/// </summary>
	protected void UpdateTangentForQuad(int iQuadIndex, ref MasterBrush rMasterBrush)
	{
		Vector3[] vVerts = rMasterBrush.m_Vertices;
		Vector2[] vUVs = rMasterBrush.m_UVs;
		Vector3[] vNormals = rMasterBrush.m_Normals;
		for (int iTri = iQuadIndex * 6; iTri < iQuadIndex * 6 + 6; iTri += 3)
		{
			Vector3 vDp1 = vVerts[iTri + 1] - vVerts[iTri];
			Vector3 vDp2 = vVerts[iTri + 2] - vVerts[iTri];
			Vector2 vDuv1 = vUVs[iTri + 1] - vUVs[iTri];
			Vector2 vDuv2 = vUVs[iTri + 2] - vUVs[iTri];
			float fDet = vDuv1.x * vDuv2.y - vDuv2.x * vDuv1.y;
			// A triangle with no UV area has no tangent direction.
			float fR = (fDet != 0.0f) ? 1.0f / fDet : 0.0f;
			Vector3 vTangent = (vDp1 * vDuv2.y - vDp2 * vDuv1.y) * fR;
			Vector3 vBitangent = (vDp2 * vDuv1.x - vDp1 * vDuv2.x) * fR;

			for (int iVert = iTri; iVert < iTri + 3; ++iVert)
			{
				Vector3 vNormal = vNormals[iVert];
				Vector3 vOrtho = (vTangent - vNormal * Vector3.Dot(vNormal, vTangent)).normalized;
				float fHandedness = (Vector3.Dot(Vector3.Cross(vNormal, vOrtho), vBitangent) < 0.0f) ? -1.0f : 1.0f;
				rMasterBrush.m_Tangents[iVert] = new Vector4(vOrtho.x, vOrtho.y, vOrtho.z, fHandedness);
			}
		}
	}
}
