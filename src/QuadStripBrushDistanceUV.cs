/*
 * A quad strip variant whose u coordinate keeps growing with stroke length instead of being
 * rescaled to each run, so a tiling texture repeats along the stroke. Each quad added in a call
 * advances a running length by the spawn interval. Its u range runs from the previous quad's end
 * to that length times the catalog tile rate, and only the newly added quads are touched.
 */
using UnityEngine;

public class QuadStripBrushDistanceUV : QuadStripBrush
{
   // used to map the uv coordinates for seamless stroke continuity based on stroke distance
   float m_BrushTileRate;
   /// <summary>
   /// Running stroke length, counted in spawn intervals rather than in actual pointer distance.
   /// </summary>
   float m_LineLength;
   float m_CurrentQuadTexCoord;
   float m_PreviousQuadTexCoord;

      public override void InitBrush(int iNumQuads, ref MasterBrush rMasterBrush)
   {
      base.InitBrush(iNumQuads, ref rMasterBrush);
      // The first spawn is measured from the brush object's position instead of from the zero
      // vector.
      m_LastSpawnPos = transform.position;      
   }

   public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
   {
      m_Size = m_BaseSize * Mathf.Clamp(fPressure, m_PressureSizeRange.x, m_PressureSizeRange.y);

      float fSpawnInterval = m_BaseSpawnInterval + m_Size * m_SpawnIntervalScalar;
      float fDistance = Vector3.Distance(m_LastSpawnPos, vPos); 
		if (fDistance > fSpawnInterval)
      {
         float fPressureOpacity = Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
         m_Opacity = m_BaseOpacity * fPressureOpacity;

         Vector3 vDirection = (vPos - vPrevPos);
         vDirection.Normalize();

         int iPositionIndex = m_QuadIndex;

         Vector3 vUpdatedPos = vPos - transform.position;
         vUpdatedPos += (vSurfaceNormal * (m_Depth+m_DepthIncrementValue));
         PositionNextQuad(vUpdatedPos, vDirection, vSurfaceNormal, fSpawnInterval, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_Normals, ref rMasterBrush.m_Colors);         
         m_LastFacing = vDirection;
         
         MeshFilter rMesh = GetComponent<MeshFilter>();
         rMesh.mesh.vertices = rMasterBrush.m_Vertices;

         rMesh.mesh.normals = rMasterBrush.m_Normals;

         // Number of quads added by this call: 0 when the buffer is full, 1 normally, and 2 after
         // a strip break.
         int iQuadCount = m_QuadIndex - iPositionIndex;
         
         for(int i=iQuadCount; i > 0; --i )
         {
            m_LineLength += fSpawnInterval;
            // Example: interval 0.0275 and tile rate 10 add 0.275 of u per quad, so after four
            // quads u has reached 1.1 and the texture has begun to repeat.
            m_CurrentQuadTexCoord = m_LineLength * m_BrushTileRate;

            // Counting i down visits the added quads oldest first, so u keeps increasing along the
            // strip.
            int iQuadIndex = ((m_QuadIndex-i) * 6);

            float fUVStart = m_PreviousQuadTexCoord;
            float fUVEnd = m_CurrentQuadTexCoord;

            rMasterBrush.m_UVs[iQuadIndex].Set(fUVStart, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+1].Set(fUVEnd, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+2].Set(fUVStart, 1.0f);
            rMasterBrush.m_UVs[iQuadIndex+3].Set(fUVStart, 1.0f);
            rMasterBrush.m_UVs[iQuadIndex+4].Set(fUVEnd, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+5].Set(fUVEnd, 1.0f);


            UpdateTangentForQuad(m_QuadIndex-i, ref rMasterBrush);
            
            // Carries this quad's end into the next quad's start, keeping the texture continuous
            // across quads and across calls.
            m_PreviousQuadTexCoord = m_CurrentQuadTexCoord;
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

   public override void SetBrushProperties(Color rColor, float fSize, string sBrushGuid)
   {
      base.SetBrushProperties(rColor, fSize, sBrushGuid);

      BrushCatalog.Brush rBaseCreateBrush = BrushCatalog.m_Instance.GetBrush(sBrushGuid);
      if(rBaseCreateBrush != null)
      {
         m_BrushTileRate = rBaseCreateBrush.m_TileRate;
      }
   }
}
