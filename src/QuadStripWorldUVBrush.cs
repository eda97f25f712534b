/*
 * Draws a quad strip whose texture is laid out by world position instead of along the stroke. Each
 * update spawns a quad only once the cursor has moved past a spacing set by the brush size. The
 * new quad is placed and its vertices and normals are uploaded. UVs and tangents are then rebuilt
 * for the two quads before m_QuadIndex. Colours, UVs and tangents are uploaded last, so they
 * include those rebuilt values. Strip breaks are turned off when the brush is set up.
 */
using UnityEngine;

public class QuadStripWorldUVBrush : QuadStripBrush
{
	public QuadStripWorldUVBrush()
	{
	}
	
	public override void InitBrush(int iNumQuads, ref MasterBrush rMasterBrush)
	{
		base.InitBrush(iNumQuads, ref rMasterBrush);
		m_AllowStripBreak = false;
	}
	
	public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
	{
		m_Size = m_BaseSize;
		// The spacing grows with brush size: base interval 0.1, size 2 and scalar 0.5 give 0.1 +
		// 1.0 = 1.1 units.
		float fSpawnInterval = m_BaseSpawnInterval + (m_BaseSize * m_SpawnIntervalScalar);
		if (Vector3.Distance(m_LastSpawnPos, vPos) > fSpawnInterval)
		{
			m_Opacity = m_BaseOpacity * Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
			
			Vector3 vDir = vPos - vPrevPos;
			vDir.Normalize();
			
			// Vertices are kept as offsets from this object's position, so the world point is
			// moved into that space by translation only.
			Vector3 vQuadPos = vPos-this.transform.position;
			
			// Each quad is pushed out along the surface normal by the depth plus an offset that
			// grows by m_DepthIncrement per spawned quad, so later quads sit slightly further out.
			vQuadPos += (vSurfaceNormal * (m_Depth+m_DepthIncrementValue));
			
			PositionNextQuad(vQuadPos, vDir, vSurfaceNormal, fSpawnInterval, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_Normals, ref rMasterBrush.m_Colors);
			
			MeshFilter rMeshFilter = GetComponent<MeshFilter>();
			rMeshFilter.mesh.vertices = rMasterBrush.m_Vertices;
			rMeshFilter.mesh.normals = rMasterBrush.m_Normals;
			
			// i = 1 and 2 select the two quads just before m_QuadIndex; the check below skips
			// negative indices at the start of a stroke.
			for (int i=1; i<3; i++)
			{
				int iThisQuadIndex = m_QuadIndex-i;
				
				if (iThisQuadIndex >= 0)
				{
					// Each quad takes six vertex slots, so quad 3 covers vertices 18 to 23.
					int iStartIndex = iThisQuadIndex*6;
					
					SetWorldUV(iStartIndex+0, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					SetWorldUV(iStartIndex+1, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					SetWorldUV(iStartIndex+2, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					
					SetWorldUV(iStartIndex+3, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					SetWorldUV(iStartIndex+4, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					SetWorldUV(iStartIndex+5, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_UVs);
					
					UpdateTangentForQuad(iThisQuadIndex, ref rMasterBrush);
				}
			}

			rMeshFilter.mesh.colors32 = rMasterBrush.m_Colors;
			rMeshFilter.mesh.uv = rMasterBrush.m_UVs;
			rMeshFilter.mesh.tangents = rMasterBrush.m_Tangents;
			
			rMeshFilter.mesh.RecalculateBounds();
			
			// This is updated only when a quad is spawned, so spacing is measured from the last
			// quad and not from the last frame.
			m_LastSpawnPos = vPos;
			m_LastQuadPos = vQuadPos;
			m_DepthIncrementValue += m_DepthIncrement;
		}
	}
	
	/// <summary>
	/// Adds the object position back to get the world point, scales it by 1/m_BaseSize so the
	/// texture repeats once per brush-size unit, and rotates it into the sketch surface's frame
	/// before taking x and y as the UV. With base size 0.5, world point (1,2,0) and no rotation,
	/// the UV is (2,4).
	/// </summary>
	private void SetWorldUV(int iIndex, ref Vector3[] aVertArray, ref Vector2[] aUVArray)
	{
		Vector3 v = gameObject.transform.position + aVertArray[iIndex];
		
		float fScaleValue = 1.0f/m_BaseSize;
		v *= fScaleValue;
		
		v = Quaternion.Inverse(SketchControlsScript.m_Instance.m_SketchSurface.transform.rotation) * v;
		
		aUVArray[iIndex].Set(v.x, v.y);
	}
}
