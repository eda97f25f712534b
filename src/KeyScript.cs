/*
 * Flashes a key's text and background to their active colours and fades both back to inactive;
 * KeyPressed resets the fade and Update drains it.
 */
using UnityEngine;

public class KeyScript : MonoBehaviour
{
	private float m_FadeSpeed;
	public Color m_InactiveColor;
	public Color m_ActiveColor;

	public Color m_InactiveBGColor;
	public Color m_ActiveBGColor;

	/// <summary>
	/// Starts at 1, so a new key shows its active colours and fades from there.
	/// </summary>
	private float m_FadeAmount = 1.0f;
	private Renderer m_BGRenderer;

	[HideInInspector]
	public string m_KeyText;

	public void SetFadeSpeed(float fSpeed)
	{
		m_FadeSpeed = fSpeed;
	}

	public void SetColors(Color rInactive, Color rActive, Color rBGInactive, Color rBGActive)
	{
		m_InactiveColor = rInactive;
		m_ActiveColor = rActive;
		m_InactiveBGColor = rBGInactive;
		m_ActiveBGColor = rBGActive;
	}

	// Use this for initialization
	void Start()
	{
		// The background is child 0; Show needs Start to have run so that this renderer is set.
		m_BGRenderer = transform.GetChild(0).renderer;
	}

	// Update is called once per frame
	void Update()
	{
		if(m_FadeAmount > 0.0f)
		{
			// With the fade speed left at 0 the fade never drains; at speed 2 it goes from 1 to 0
			// in half a second.
			float fDelta = m_FadeSpeed * Time.deltaTime;
			m_FadeAmount = Mathf.Max(m_FadeAmount - fDelta, 0.0f);

			// Update key color
			Color rColor = Color.Lerp(m_InactiveColor, m_ActiveColor, m_FadeAmount);
			renderer.material.SetColor("_TintColor", rColor);

			// Update BG color
			Color rBGColor = Color.Lerp(m_InactiveBGColor, m_ActiveBGColor, m_FadeAmount);
			m_BGRenderer.material.SetColor("_TintColor", rBGColor);
		}
	}

	public void KeyPressed()
	{
		m_FadeAmount = 1.0f;
	}

	public void Show(bool bShow)
	{
		renderer.enabled = bShow;
		m_BGRenderer.enabled = bShow;
	}
}
