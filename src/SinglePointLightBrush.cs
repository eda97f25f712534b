/*
 * Makes the brush a point light tinted with the brush colour and with a range equal to the size.
 * Updates move the light to the cursor, and finalizing parents it to the brush.
 */
using UnityEngine;

public class SinglePointLightBrush : BaseBrushScript
{
	public Light	m_LightPrefab;
	
	protected float	m_LightRadius;
	
	Vector3			m_InitialPos;
	/// <summary>
	/// The light is static, so all instances share it. Creating a new light destroys the previous
	/// one.
	/// </summary>
	static Light	m_Light = null;
	
	public SinglePointLightBrush()
	{
	}
	
	public override void SetBrushProperties(Color rColor, float fSize, string sBrushGuid)
	{
		base.SetBrushProperties(rColor, fSize, sBrushGuid);
		m_LightRadius = fSize;
		CreateLight(this.transform.position);
	}
	
	public override void UpdatePosition(Vector3 vPrevPos, Vector3 vPos, Vector3 vSurfaceNormal, float fPressure, ref MasterBrush rMasterBrush)
	{
		m_Light.transform.position = vPos;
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
		m_Light.range = m_LightRadius;
		
	}
	
	public override void FinalizeBrush(ref MasterBrush rMasterBrush)
	{
		m_Light.transform.parent = this.transform;
	}
}
