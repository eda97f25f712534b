/*
 * Builds a spray of separate, unconnected quads inside one dynamic mesh whose buffers are the
 * shared MasterBrush arrays. InitBrush points a fresh mesh at those arrays. UpdatePosition drops a
 * new quad whenever the pointer has moved past a pressure-dependent spacing, writes its vertices,
 * normals, colors and optional atlas UVs, and pushes the arrays back to the mesh. FinalizeBrush
 * runs last: it copies only the used part of the master arrays into this brush's own arrays and
 * rebuilds the mesh from them. Each quad takes six entries, so quad n owns entries n*6 to n*6+5 of
 * every array.
 */
using UnityEngine;

public class QuadBatchBrush : BaseBrushScript
{
   Vector3 m_LastSpawnPos;

   public Material m_Material;

   [Range(0.0f, 0.9999f)]
   float m_SizeVariance;
   public Vector2 m_SizeRatio = new Vector2(1.0f, 1.0f);
   public float m_DepthVariance;

   float m_BaseSize;
   float m_Size;

   float m_Opacity;
   float m_BaseOpacity;

   public float m_RotationVariance;

   Vector2 m_PressureSizeRange;
   Vector2 m_PressureOpacityRange;

   float m_SprayRateMultiplier;

   bool m_TextureAtlas;
   /// <summary>
   /// Offsets of the four quadrants of a 2 by 2 texture atlas. Added to a chosen offset, they also
   /// serve as the corners of that quadrant's UV rectangle.
   /// </summary>
   Vector2 m_TextureAtlas00 = new Vector2(0,0);
   Vector2 m_TextureAtlas05 = new Vector2(0,0.5f);
   Vector2 m_TextureAtlas50 = new Vector2(0.5f,0);
   Vector2 m_TextureAtlas55 = new Vector2(0.5f,0.5f);


   /// <summary>
   /// Capacity in quads given to InitBrush; PositionNextQuad stops adding quads once m_QuadIndex
   /// reaches it.
   /// </summary>
   int m_NumQuads;
   int m_NumVerts;
   Vector3[] m_Vertices;
   int[] m_Tris;
   Vector3[] m_Normals;
   Vector2[] m_UVs;

   
   Color32[] m_Colors;
   Vector4[] m_Tangents;

   /// <summary>
   /// Number of quads written so far; times six, it is also the first vertex index of the next
   /// quad.
   /// </summary>
   int m_QuadIndex;
   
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
   }

   public override void FinalizeBrush(ref MasterBrush rMasterBrush)
   {
      // Only the first m_QuadIndex*6 entries are used. For example, 40 quads keep 240 vertices,
      // and the rest of the master arrays is left out of the final mesh.
      m_NumVerts = m_QuadIndex * 6;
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

   void PositionNextQuad(Vector3 vCenter, Vector3 vFacing, Vector3 vNormal, ref Vector3[] aVertArray, ref Vector3[] aNormArray, ref Color32[] aColorArray)
   {
      if(m_QuadIndex < m_NumQuads)
      {
         // Perpendicular to both the surface normal and the stroke direction, which gives the
         // quad's second edge direction within the surface plane.
         Vector3 vVerticalSpan = Vector3.Cross(vNormal, vFacing);         
         
         if (m_RotationVariance > 0.0001f)
         {
            // Random spin about the normal, in degrees from -m_RotationVariance to
            // +m_RotationVariance. It is applied to both edge directions so that they stay
            // perpendicular.
            Quaternion q = Quaternion.AngleAxis(Random.Range(-m_RotationVariance, m_RotationVariance), vNormal);
            vVerticalSpan = q * vVerticalSpan;
            vFacing = q * vFacing;
         }

         // Example: size 0.1 with variance 0.2 gives a width between 0.08 and 0.12. The two spans
         // are half-extents, scaled separately by m_SizeRatio.x and m_SizeRatio.y.
         float fWidth = m_Size * (1.0f + Random.Range(-m_SizeVariance, m_SizeVariance));
         Vector3 vHorizontalSpan = vFacing * fWidth * m_SizeRatio.x * 0.50f;
         Vector3 vVerticalSpanRatio = vVerticalSpan * fWidth * m_SizeRatio.y * 0.50f;
         // Random offset along the normal, so overlapping quads sit at slightly different depths.
         vCenter += vNormal * Random.Range(-m_DepthVariance, m_DepthVariance);

         int v = m_QuadIndex * 6;
         // Corners are written as bottom-left, bottom-right, top-left, top-left, bottom-right,
         // top-right. These form two triangles that share the diagonal, using duplicated vertices
         // rather than shared indices.
         aVertArray[v+0] = vCenter - vHorizontalSpan - vVerticalSpanRatio;
         aVertArray[v+1] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
         aVertArray[v+2] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
         aVertArray[v+3] = vCenter - vHorizontalSpan + vVerticalSpanRatio;
         aVertArray[v+4] = vCenter + vHorizontalSpan - vVerticalSpanRatio;
         aVertArray[v+5] = vCenter + vHorizontalSpan + vVerticalSpanRatio;

         aNormArray[v+0] = vNormal;
         aNormArray[v+1] = vNormal;
         aNormArray[v+2] = vNormal;
         aNormArray[v+3] = vNormal;
         aNormArray[v+4] = vNormal;
         aNormArray[v+5] = vNormal;

         Color32 cQuadColor = m_Color;
         // Alpha comes from the pressure-scaled opacity set in UpdatePosition, while the color
         // channels come from the brush color.
         cQuadColor.a = (byte)(m_Opacity*255.0f);

         aColorArray[v+0] = cQuadColor;
         aColorArray[v+1] = cQuadColor;
         aColorArray[v+2] = cQuadColor;
         aColorArray[v+3] = cQuadColor;
         aColorArray[v+4] = cQuadColor;
         aColorArray[v+5] = cQuadColor;

         m_QuadIndex++;
      }
   }

   public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
   {
      m_Size = m_BaseSize * Mathf.Clamp(fPressure, m_PressureSizeRange.x, m_PressureSizeRange.y);
      // Spacing between quads. Example: size 0.1 with a multiplier of 2 places a quad whenever the
      // pointer is more than 0.05 from the last spawn point. m_LastSpawnPos starts as the zero
      // vector, so the first quad appears once the pointer is that far from the origin.
      float fSpawnInterval = m_Size * (1.0f / m_SprayRateMultiplier);
		if (Vector3.Distance(m_LastSpawnPos, vPos) > fSpawnInterval)
      {
         float fPressureOpacity = Mathf.Clamp(fPressure, m_PressureOpacityRange.x, m_PressureOpacityRange.y);
         m_Opacity = m_BaseOpacity * fPressureOpacity;

         // The facing follows the latest pointer step, not the path since the last spawn.
         Vector3 vDirection = (vPos - vPrevPos);
         vDirection.Normalize();
         PositionNextQuad(vPos-transform.position, vDirection, vSurfaceNormal, ref rMasterBrush.m_Vertices, ref rMasterBrush.m_Normals, ref rMasterBrush.m_Colors);
         
         MeshFilter rMesh = GetComponent<MeshFilter>();
         rMesh.mesh.vertices = rMasterBrush.m_Vertices;
         rMesh.mesh.colors32 = rMasterBrush.m_Colors;
         rMesh.mesh.normals = rMasterBrush.m_Normals;

         if (m_TextureAtlas == true)
         {
            // Index of the quad PositionNextQuad just wrote. When the buffer is full, no quad is
            // added and this index points at the last quad again, so that quad's UVs are
            // rewritten.
            int iQuadVertIndex = (m_QuadIndex-1) * 6;
            // The integer overload of Random.Range excludes 4, so quadrants 0 to 3 are picked with
            // equal odds.
            int iAtlasRand = Random.Range(0,4);
            Vector2 vAtlasOffset = m_TextureAtlas00;
            if (iAtlasRand == 1)
            {
               vAtlasOffset = m_TextureAtlas50;
            }
            else if(iAtlasRand == 2)
            {
               vAtlasOffset = m_TextureAtlas05;
            }
            else if(iAtlasRand == 3)
            {
               vAtlasOffset = m_TextureAtlas55;
            }

            // Example: quadrant 3 offsets by (0.5, 0.5), so the quad's UVs run from (0.5, 0.5) to
            // (1, 1) in the same corner order as its vertices.
            rMasterBrush.m_UVs[iQuadVertIndex] = (m_TextureAtlas00 + vAtlasOffset);
            rMasterBrush.m_UVs[iQuadVertIndex+1] = (m_TextureAtlas50 + vAtlasOffset);
            rMasterBrush.m_UVs[iQuadVertIndex+2] = (m_TextureAtlas05 + vAtlasOffset);
            rMasterBrush.m_UVs[iQuadVertIndex+3] = (m_TextureAtlas05 + vAtlasOffset);
            rMasterBrush.m_UVs[iQuadVertIndex+4] = (m_TextureAtlas50 + vAtlasOffset);
            rMasterBrush.m_UVs[iQuadVertIndex+5] = (m_TextureAtlas55 + vAtlasOffset);

            rMesh.mesh.uv = rMasterBrush.m_UVs;
         }

         // tangents needed for normal mapping
         UpdateTangentForQuad(m_QuadIndex-1, ref rMasterBrush);
         rMesh.mesh.tangents = rMasterBrush.m_Tangents;

         rMesh.mesh.RecalculateBounds();
         // The spawn point is updated only when a quad is placed, so spacing is measured between
         // quads rather than between calls.
         m_LastSpawnPos = vPos;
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
         m_BaseOpacity = rBaseCreateBrush.m_Opacity;
         m_SprayRateMultiplier = rBaseCreateBrush.m_SprayRateMultiplier;
         // Atlas UVs are written only when this flag is set; otherwise the quads keep whatever UVs
         // the master arrays already hold.
         m_TextureAtlas = rBaseCreateBrush.m_TextureAtlas;
         m_BaseSize = fSize;
         m_RotationVariance = rBaseCreateBrush.m_RotationVariance;
         m_SizeVariance = rBaseCreateBrush.m_SizeVariance;        
      }
   }
}
