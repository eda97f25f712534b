/*
 * Makes the brush a spot light that stays where the brush started and turns to aim at the cursor.
 * Finalizing parents the light to the brush.
 */
using UnityEngine;

public class SingleSpotLightBrush : BaseBrushScript
{
	public Light	m_LightPrefab;
	
	Vector3			m_InitialPos;
	/// <summary>
	/// The light is static, so all instances share it. Creating a new light destroys the previous
	/// one.
	/// </summary>
	static Light	m_Light = null;
	
	public SingleSpotLightBrush()
	{
	}
	
	public override void SetBrushProperties(Color rColor, float fSize, string sBrushGuid)
	{
		base.SetBrushProperties(rColor, fSize, sBrushGuid);
		m_InitialPos = this.transform.position;
		CreateLight(this.transform.position);
	}
	
	public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
	{
		// For a start at (0,0,0) and the cursor at (0,0,5), the light faces +Z.
		Vector3 vLookDir = (vPos - m_InitialPos);
		
		m_Light.transform.LookAt(m_Light.transform.position + vLookDir);
	}
	
	void CreateLight(Vector3 vPos)
	{
		if (m_Light != null)
		{
			Destroy(m_Light.gameObject);
		}
		
		m_Light = GameObject.Instantiate(m_LightPrefab, vPos, Quaternion.identity) as Light;
		m_Light.transform.position = this.transform.position;
		m_Light.color = m_Color;
		// The range is fixed at 20, whatever size was passed in.
		m_Light.range = 20.0f;
		
	}
	
	public override void FinalizeBrush(ref MasterBrush rMasterBrush)
	{
		m_Light.transform.parent = this.transform;
	}
}
