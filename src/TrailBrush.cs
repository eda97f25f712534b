/*
 * Moves the brush object to the cursor each update, and its TrailRenderer draws the path behind
 * it.
 */
using UnityEngine;

public class TrailBrush : BaseBrushScript
{
	public TrailBrush ()
	{
	}
	
	public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
	{
		this.transform.position = vPos;
	}
	
	public override void SetBrushProperties (Color rColor, float fSize, string sBrushGuid)
	{
		renderer.material.color = rColor;
		
		// Sets _MainColor if the shader has it, otherwise _TintColor.
		if (renderer.material.HasProperty("_MainColor"))
		{
			renderer.material.SetColor("_MainColor", rColor);
		}
		else if (renderer.material.HasProperty("_TintColor"))
		{
			renderer.material.SetColor("_TintColor", rColor);
		}
		// The texture is replaced only when the catalog returns a brush for this guid.
		BrushCatalog.Brush brSource = BrushCatalog.m_Instance.GetBrush(sBrushGuid);
		if (brSource!=null)
		{
			renderer.material.mainTexture = brSource.m_MainTexture;
		}
		TrailRenderer rTrailRenderer = GetComponent<TrailRenderer>();
		if (rTrailRenderer)
		{
			// Equal start and end widths give a trail of constant width equal to the size.
			rTrailRenderer.startWidth = fSize;
			rTrailRenderer.endWidth = fSize;
		}
	}

}
