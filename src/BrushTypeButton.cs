using UnityEngine;

/// <summary>
/// A brush button on the brushes panel. Its preview quad shows the brush in the pointer's colour
/// while the description is out.
/// </summary>
public class BrushTypeButton : BaseToolButton
{
	public Renderer m_PreviewQuad;

	void Start()
	{
		if (m_CurrentDescriptionState == DescriptionActiveState.Deactivated)
		{
			m_PreviewQuad.enabled = false;
		}
	}

	public void SetPreviewQuadMaterialAndTexture(ref Material rMaterial, ref Texture2D rTexture)
	{
		// A copy, so the preview colour does not tint the brush's own material.
		if (rMaterial != null)
		{
			m_PreviewQuad.material = new Material(rMaterial);
		}
		m_PreviewQuad.material.mainTexture = rTexture;
	}

	public void SetDescriptionText(string sDesc, string sExtra)
	{
		m_ButtonDescription = sDesc;
		m_ButtonDescriptionExtra = sExtra;
		if (m_DescriptionScript)
		{
			m_DescriptionScript.SetDescription(sDesc, sExtra);
		}
	}

	public void SetPreviewColor(Color rColor)
	{
		m_PreviewQuad.material.color = rColor;
	}

	protected override void OnDescriptionActivated()
	{
		m_PreviewQuad.enabled = true;
	}

	protected override void OnDescriptionDeactivated()
	{
		m_PreviewQuad.enabled = false;
	}
}
