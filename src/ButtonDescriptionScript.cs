/*
 * Shows a description and an optional second line, and sizes the background to fit the longer
 * string.
 */
using UnityEngine;

public class ButtonDescriptionScript : MonoBehaviour
{
	public Transform m_ButtonDescriptionBG;
	public TextMesh m_ButtonDescription;
	public TextMesh m_ButtonDescriptionExtra;
	public float m_CharacterWidth;

	public void SetDescription(string sDesc, string sExtra = null)
	{
		m_ButtonDescription.text = sDesc;
		int iMaxLength = sDesc.Length;
		if (sExtra != null)
		{
			m_ButtonDescriptionExtra.text = sExtra;
			iMaxLength = Mathf.Max(iMaxLength, sExtra.Length);
		}
		else
		{
			m_ButtonDescriptionExtra.text = string.Empty;
		}

		Vector3 vParentScale = m_ButtonDescription.transform.localScale;
		Vector3 vScale = m_ButtonDescriptionBG.localScale;
		// Example: 20 characters at width 0.05 and text scale 1 give a width of 1.0. A null extra
		// line is cleared and adds nothing.
		vScale.x = iMaxLength * m_CharacterWidth * vParentScale.x;
		m_ButtonDescriptionBG.localScale = vScale;

		Vector3 vPos = m_ButtonDescriptionBG.localPosition;
		// For a unit quad centred on its position, this keeps the left edge at x 0.5.
		vPos.x = 1.0f + (vScale.x - 1.0f) * 0.5f;
		m_ButtonDescriptionBG.localPosition = vPos;
	}
}
