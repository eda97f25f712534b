/*
 * Serializable text label settings: prefab, offset and color, plus inspector-hidden object,
 * renderer and text mesh references.
 */
using UnityEngine;

[System.Serializable]
public class InfoText
{
	public GameObject m_Prefab;

	[HideInInspector]
	public GameObject m_Object;

	[HideInInspector]
	public Renderer m_Renderer;

	[HideInInspector]
	public TextMesh m_TextMesh;
	
	public Vector3 m_Offset;

	public Color m_Color;
}
