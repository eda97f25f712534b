/*
 * Builds a continuous ribbon of quads along the stroke in one dynamic mesh backed by the shared
 * MasterBrush arrays, and serves as the base for the other strip brushes. UpdatePosition places a
 * quad whenever the pointer passes a spacing that grows with the pressure-scaled size, and lifts
 * that quad slightly along the surface normal. It then rewrites the u coordinates of every quad
 * since the last break, so the texture stretches once over that run. PositionNextQuad joins each
 * new quad to the previous one by moving their shared edge onto the midpoint between their
 * centers; on a sharp turn it instead adds a bridging quad and starts a new UV run. FinalizeBrush
 * runs last and trims the mesh to the quads actually used.
 */
using UnityEngine;

public class QuadStripBrush : BaseBrushScript
{
   protected Vector3 m_LastSpawnPos;
   protected Vector3 m_LastQuadPos;
   protected Vector3 m_LastFacing;

   public Material m_Material;

   /// <summary>
   /// Spawn spacing is m_BaseSpawnInterval plus m_Size times m_SpawnIntervalScalar. With the
   /// defaults and size 0.1, that is 0.025 + 0.0025 = 0.0275.
   /// </summary>
   public float m_BaseSpawnInterval = 0.025f;
   public float m_SpawnIntervalScalar = 0.025f;

   /// <summary>
   /// Half-range of the random depth offset, which InitBrush picks once per stroke.
   /// </summary>
   public float m_DepthVariance = 0.01f;
   /// <summary>
   /// Extra lift along the normal added after each placed quad, so later quads sit a little above
   /// earlier ones.
   /// </summary>
   protected float m_DepthIncrement = 0.0001f;

   protected float m_BaseSize;
   protected float m_Size;

   protected float m_Opacity;
   protected float m_BaseOpacity;

   protected Vector2 m_PressureSizeRange;
   protected Vector2 m_PressureOpacityRange;

   protected float m_DepthIncrementValue;
   protected float m_Depth;
   
   /// <summary>
   /// When false, sharp turns never split the strip, and every quad is joined to the one before it.
   /// </summary>
   protected bool m_AllowStripBreak = true;

   protected int m_NumQuads;
   protected int m_NumVerts;
   protected Vector3[] m_Vertices;
   protected int[] m_Tris;
   protected Vector3[] m_Normals;
   protected Vector2[] m_UVs;
   
   protected Color32[] m_Colors;
   protected Vector4[] m_Tangents;

   protected int m_QuadIndex;
   /// <summary>
   /// First quad of the current UV run. It is 0 until the first break and is reset to the bridging
   /// quad's index at each break.
   /// </summary>
   protected int m_InitialUVIndex;
   
   public override void InitBrush(int iNumQuads, ref MasterBrush rMasterBrush)
   {
      m_NumQuads = iNumQuads;

      MeshFilter rMesh = GetComponent<MeshFilter>();
      rMesh.mesh = new Mesh();

      rMesh.mesh.MarkDynamic();
      rMesh.mesh.vertices = rMasterBrush.m_Vertices;
      rMesh.mesh.triangles = rMasterBrush.m_Tris;
      rMesh.mesh.normals = rMasterBrush.m_Normals;
      rMesh.mesh.uv = rMasterBrush.m_UVs;
      rMesh.mesh.colors32 = rMasterBrush.m_Colors;
      rMesh.mesh.tangents = rMasterBrush.m_Tangents;

      // Random depth picked per stroke, so strokes painted over one another tend to sit at
      // different heights.
      m_Depth = Random.Range(-m_DepthVariance, m_DepthVariance);
      m_DepthIncrementValue = 0.0f;
   }

   public override void FinalizeBrush(ref MasterBrush rMasterBrush)
   {
      // copy over from master brush
      m_NumVerts = m_QuadIndex * 6;
      // Only the m_QuadIndex*6 used entries are kept, so the final mesh gets arrays sized to the
      // stroke rather than to the master buffers.
      m_Vertices = new Vector3[m_NumVerts];
      m_Tris = new int[m_NumVerts];
      m_Normals = new Vector3[m_NumVerts];
      m_UVs = new Vector2[m_NumVerts];
      
      m_Colors = new Color32[m_NumVerts];
      m_Tangents = new Vector4[m_NumVerts];

      System.Array.Copy(rMasterBrush.m_Vertices, m_Vertices, m_NumVerts);
      System.Array.Copy(rMasterBrush.m_Normals, m_Normals, m_NumVerts);
      System.Array.Copy(rMasterBrush.m_Tris, m_Tris, m_NumVerts);
      System.Array.Copy(rMasterBrush.m_Colors, m_Colors, m_NumVerts);
      System.Array.Copy(rMasterBrush.m_UVs, m_UVs, m_NumVerts);
      System.Array.Copy(rMasterBrush.m_Tangents, m_Tangents, m_NumVerts);
      
      MeshFilter rMesh = GetComponent<MeshFilter>();
      // Cleared first so that the shorter vertex array is not checked against the longer triangle
      // list still held by the mesh.
      rMesh.mesh.Clear(false);
      rMesh.mesh.vertices = m_Vertices;
      rMesh.mesh.triangles = m_Tris;
      rMesh.mesh.normals = m_Normals;
      rMesh.mesh.uv = m_UVs;
      rMesh.mesh.colors32 = m_Colors;
      rMesh.mesh.tangents = m_Tangents;
      rMesh.mesh.RecalculateBounds();
      rMesh.mesh.Optimize();
   }
   
   /// <summary>
   /// Writes quad m_QuadIndex into the shared arrays and advances the index by one, or by two after
   /// a strip break. fWidth is the quad's length along the stroke, and m_Size sets its width across
   /// it. Nothing is written once the capacity given to InitBrush is reached.
   /// </summary>
   protected void PositionNextQuad(Vector3 vCenter, Vector3 vFacing, Vector3 vNormal, float fWidth, ref Vector3[] aVertArray, ref Vector3[] aNormArray, ref Color32[] aColorArray)
   {
      if(m_QuadIndex < m_NumQuads)
      {
         Vector3 vVerticalSpan = Vector3.Cross(vNormal, vFacing);
         Vector3 vHorizontalSpan = vFacing * fWidth * 0.5f;
         // Half of the cross-stroke width. fWidth is the spawn interval, so each quad's length
         // along the stroke matches the spacing between quads.
         Vector3 vVerticalSpanRatio = vVerticalSpan * m_Size * 0.5f;
         
         int v = m_QuadIndex * 6;

         bool bCreateNewTexCoord = false;

         if (m_QuadIndex > 0)
         {
            // The turn threshold is the angle spanned by a quad's diagonal, 2*atan(length/width).
            // Example: length 0.05 and width 0.1 give 2*atan(0.5), about 0.93 radians or 53
            // degrees.
            float fSpanRatio = fWidth * 0.5f / (m_Size * 0.5f);
            float fWidthSpawnThreshold = Mathf.Atan(fSpanRatio) * 2.0f;

            Vector3 vToCenter = vCenter - m_LastQuadPos;
            // Midpoint between the previous and new centers, where the joining path places the
            // shared edge.
            Vector3 vQuadLineCenter = m_LastQuadPos + vToCenter * 0.5f;
            vToCenter.Normalize();
            Vector3 vToCenterVerticalSpan = Vector3.Cross(vNormal, vToCenter);
            vToCenterVerticalSpan.Normalize();
            // Half-width across the segment joining the two centers, so the shared edge is
            // perpendicular to that segment rather than to either quad's facing.
            Vector3 vQuadLineVerticalSpanRatio = vToCenterVerticalSpan * m_Size * 0.5f;

            // Turn angle between the previous quad's facing and the direction to the new center;
            // Acos returns radians from 0 to pi.
            float fDotAngle = Vector3.Dot(m_LastFacing, vToCenter);
            float fAngle = Mathf.Acos(fDotAngle);
            // A break happens only if at least two slots remain, because this path writes two
            // quads. Otherwise, even a sharp turn takes the joining path.
            if (m_AllowStripBreak == true && fAngle > fWidthSpawnThreshold && m_QuadIndex < m_NumQuads-1)
            {
               // create UGLY slit between quads               
               aVertArray[v+6] = vCenter - vHorizontalSpan - vVerticalSpanRatio;
               aVertArray[v+7] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
               aVertArray[v+8] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
               aVertArray[v+9] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
               aVertArray[v+10] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
               aVertArray[v+11] = vCenter + vHorizontalSpan + vVerticalSpanRatio;

               // Bridging quad: its left edge starts half a length behind the previous center, and
               // its right edge is the new quad's left edge (v+6 and v+9). It covers the gap
               // opened by the turn.
               aVertArray[v+0] = m_LastQuadPos - vHorizontalSpan - vVerticalSpanRatio;
               aVertArray[v+1] = aVertArray[v+6];
               aVertArray[v+2] = m_LastQuadPos - vHorizontalSpan + vVerticalSpanRatio;
               aVertArray[v+3] = m_LastQuadPos - vHorizontalSpan + vVerticalSpanRatio;
               aVertArray[v+4] = aVertArray[v+6];
               aVertArray[v+5] = aVertArray[v+9];

               // The bridging quad starts a new UV run, so UpdatePosition stretches the texture
               // only from this quad onward.
               m_InitialUVIndex = m_QuadIndex;

               m_QuadIndex++;
               bCreateNewTexCoord = true;
            }
            else
            {
               // create clean stroke quad
               int vp = (m_QuadIndex-1) * 6;
               // Moves the previous quad's right edge (its vertices 1, 4 and 5) onto the midpoint
               // line, and starts this quad's left edge on the same line, so the two quads share
               // one edge.
               aVertArray[vp+1] = (vQuadLineCenter - vQuadLineVerticalSpanRatio);
               aVertArray[vp+4] = (vQuadLineCenter - vQuadLineVerticalSpanRatio);
               aVertArray[vp+5] = (vQuadLineCenter + vQuadLineVerticalSpanRatio);
               
               aVertArray[v+0] = (vQuadLineCenter - vQuadLineVerticalSpanRatio);
               aVertArray[v+1] = (vCenter + vHorizontalSpan - vVerticalSpanRatio);
               aVertArray[v+2] = (vQuadLineCenter + vQuadLineVerticalSpanRatio);
               aVertArray[v+3] = (vQuadLineCenter + vQuadLineVerticalSpanRatio);
               aVertArray[v+4] = (vCenter + vHorizontalSpan - vVerticalSpanRatio);
               aVertArray[v+5] = (vCenter + vHorizontalSpan + vVerticalSpanRatio);
            }
         }
         else
         {
            // The first quad of the stroke has no predecessor, so it is a plain rectangle around
            // the center.
            aVertArray[v+0] = vCenter - vHorizontalSpan - vVerticalSpanRatio;
            aVertArray[v+1] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
            aVertArray[v+2] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
            aVertArray[v+3] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
            aVertArray[v+4] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
            aVertArray[v+5] = vCenter + vHorizontalSpan + vVerticalSpanRatio;
         }

         aNormArray[v+0] = vNormal;
         aNormArray[v+1] = vNormal;
         aNormArray[v+2] = vNormal;
         aNormArray[v+3] = vNormal;
         aNormArray[v+4] = vNormal;
         aNormArray[v+5] = vNormal;

         Color32 cQuadColor = m_Color;
         cQuadColor.a = (byte)(m_Opacity*255.0f);

         aColorArray[v+0] = cQuadColor;
         aColorArray[v+1] = cQuadColor;
         aColorArray[v+2] = cQuadColor;
         aColorArray[v+3] = cQuadColor;
         aColorArray[v+4] = cQuadColor;
         aColorArray[v+5] = cQuadColor;

         // The extra quad written after a break gets the same normal and color as the bridging
         // quad.
         if(bCreateNewTexCoord == true)
         {
            aNormArray[v+6] = vNormal;
            aNormArray[v+7] = vNormal;
            aNormArray[v+8] = vNormal;
            aNormArray[v+9] = vNormal;
            aNormArray[v+10] = vNormal;
            aNormArray[v+11] = vNormal;

            aColorArray[v+6] = cQuadColor;
            aColorArray[v+7] = cQuadColor;
            aColorArray[v+8] = cQuadColor;
            aColorArray[v+9] = cQuadColor;
            aColorArray[v+10] = cQuadColor;
            aColorArray[v+11] = cQuadColor;
         }

         // After a break, this is the second increment, which moves the index past both the
         // bridging quad and the new quad.
         m_QuadIndex++;
      }
   }

   public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
   {      
      m_Size = m_BaseSize * Mathf.Clamp(fPressure, m_PressureSizeRange.x, m_PressureSizeRange.y);


      // This value is passed as fWidth, so each quad's length along the stroke equals the current
      // spacing.
      float fSpawnInterval = m_BaseSpawnInterval + m_Size * m_SpawnIntervalScalar;
		if (Vector3.Distance(m_LastSpawnPos, vPos) > fSpawnInterval)
      {
         
         float fPressureOpacity = Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
         m_Opacity = m_BaseOpacity * fPressureOpacity;

         Vector3 vDirection = (vPos - vPrevPos);
         vDirection.Normalize();

         Vector3 vUpdatedPos = vPos - transform.position;
         // Example: a stroke depth of -0.004 with three earlier quads gives an offset of -0.004 +
         // 0.0003 along the normal.
         vUpdatedPos += (vSurfaceNormal * (m_Depth+m_DepthIncrementValue));
         PositionNextQuad(vUpdatedPos, vDirection, vSurfaceNormal, fSpawnInterval, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_Normals, ref rMasterBrush.m_Colors);
         // Stored after PositionNextQuad, so the next call's turn test compares against this
         // step's direction.
         m_LastFacing = vDirection;
         
         
         MeshFilter rMesh = GetComponent<MeshFilter>();
         rMesh.mesh.vertices = rMasterBrush.m_Vertices;

         rMesh.mesh.normals = rMasterBrush.m_Normals;
      
         // Example: four quads in the run give a step of 0.25. The oldest quad gets u from 1 to
         // 0.75 and the newest from 0.25 to 0, and each placement rewrites the whole run.
         float fRangeStep = 1.0f / (m_QuadIndex-m_InitialUVIndex);
         
         for(int i=0; i < (m_QuadIndex-m_InitialUVIndex); ++i )
         {                        
            int iQuadIndex = (i + m_InitialUVIndex) * 6;

            float fUVStart = 1.0f - (fRangeStep * (i)); 
            float fUVEnd = 1.0f - (fRangeStep * (i+1)); 

            // v is 0 along the bottom edge and 1 along the top, matching the corner order
            // PositionNextQuad writes.
            rMasterBrush.m_UVs[iQuadIndex].Set(fUVStart, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+1].Set(fUVEnd, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+2].Set(fUVStart, 1.0f);
            rMasterBrush.m_UVs[iQuadIndex+3].Set(fUVStart, 1.0f);
            rMasterBrush.m_UVs[iQuadIndex+4].Set(fUVEnd, 0.0f);
            rMasterBrush.m_UVs[iQuadIndex+5].Set(fUVEnd, 1.0f);

            UpdateTangentForQuad(i + m_InitialUVIndex, ref rMasterBrush);
         }

        

         rMesh.mesh.colors32 = rMasterBrush.m_Colors;
         rMesh.mesh.uv = rMasterBrush.m_UVs;

         // tangents needed for normal mapping
         rMesh.mesh.tangents = rMasterBrush.m_Tangents;
         
         rMesh.mesh.RecalculateBounds();

         m_LastSpawnPos = vPos;
         // Stored with the depth lift included, because the next join computes its midpoint from
         // this position.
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
         m_PressureSizeRange = rBaseCreateBrush.m_PressureSizeRange;
         m_PressureOpacityRange = rBaseCreateBrush.m_PressureOpacityRange;
         // Both sizes start at the given size; UpdatePosition recomputes m_Size from pressure
         // before using it.
         m_Size = fSize;
         m_BaseSize = fSize;

         m_BaseOpacity = rBaseCreateBrush.m_Opacity;
      }
   }
}
