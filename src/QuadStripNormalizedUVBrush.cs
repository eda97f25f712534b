/*
 * A quad strip variant that gives every quad the full texture, instead of stretching one texture
 * over a run. Along the stroke, u runs from 0 to 1; across it, v runs from 1 at the bottom edge to
 * 0 at the top. Placement, depth and spacing are the same as in the base brush; only the UV pass
 * differs.
 */
using UnityEngine;

public class QuadStripNormalizedUVBrush : QuadStripBrush
{
   public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
   {      
      m_Size = m_BaseSize * Mathf.Clamp(fPressure, m_PressureSizeRange.x, m_PressureSizeRange.y);


      float fSpawnInterval = m_BaseSpawnInterval + m_Size * m_SpawnIntervalScalar;
      if (Vector3.Distance(m_LastSpawnPos, vPos) > fSpawnInterval)
      {
         
         float fPressureOpacity = Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
         m_Opacity = m_BaseOpacity * fPressureOpacity;

         Vector3 vDirection = (vPos - vPrevPos);
         vDirection.Normalize();

         Vector3 vUpdatedPos = vPos - transform.position;
         vUpdatedPos += (vSurfaceNormal * (m_Depth+m_DepthIncrementValue));
         PositionNextQuad(vUpdatedPos, vDirection, vSurfaceNormal, fSpawnInterval, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_Normals, ref rMasterBrush.m_Colors);
         m_LastFacing = vDirection;
         
         MeshFilter rMesh = GetComponent<MeshFilter>();
         rMesh.mesh.vertices = rMasterBrush.m_Vertices;

         rMesh.mesh.normals = rMasterBrush.m_Normals;

         // Rewrites the three newest quads. This includes the previous quad whose edge a join just
         // moved, and both quads a break adds. Indices below 0 are skipped at the start of a
         // stroke.
         for (int i = 1; i <= 3; ++i)
         {
            int iIndex = m_QuadIndex - i;
            if (iIndex >= 0)
            {
               int iQuadIndex = (iIndex * 6);
               rMasterBrush.m_UVs[iQuadIndex].Set(0.0f, 1.0f);
               rMasterBrush.m_UVs[iQuadIndex+1].Set(1.0f, 1.0f);
               rMasterBrush.m_UVs[iQuadIndex+2].Set(0.0f, 0.0f);
               rMasterBrush.m_UVs[iQuadIndex+3].Set(0.0f, 0.0f);
               rMasterBrush.m_UVs[iQuadIndex+4].Set(1.0f, 1.0f);
               rMasterBrush.m_UVs[iQuadIndex+5].Set(1.0f, 0.0f);

               // Tangents are recomputed for each quad whose UVs were just set.
               UpdateTangentForQuad(iIndex, ref rMasterBrush);
            }
         }

         rMesh.mesh.colors32 = rMasterBrush.m_Colors;
         rMesh.mesh.uv = rMasterBrush.m_UVs;

         // tangents needed for normal mapping
         rMesh.mesh.tangents = rMasterBrush.m_Tangents;
         
         rMesh.mesh.RecalculateBounds();

         m_LastSpawnPos = vPos;
         m_LastQuadPos = vUpdatedPos;
         m_DepthIncrementValue += m_DepthIncrement;
      }
   }
}
