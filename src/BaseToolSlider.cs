using UnityEngine;

/// <summary>
/// A slider on a gaze panel. The panel moves the nob and passes the value in; an inactive slider
/// stays in place but hides, and the panel ignores it.
/// </summary>
public class BaseToolSlider : MonoBehaviour
{
	public GameObject m_Nob;
	public Vector3 m_MeshScale;
	public Collider m_Collider;
	public bool m_Active;

	float m_CurrentValue;

	void Awake()
	{
		SetActive(m_Active);
	}

	public void SetActive(bool bActive)
	{
		m_Active = bActive;
		renderer.enabled = bActive;
		m_Nob.renderer.enabled = bActive;
	}

	public virtual void UpdateValue(float fValue)
	{
		m_CurrentValue = fValue;
	}

	public float GetCurrentValue()
	{
		return m_CurrentValue;
	}

	public void SetSliderColor(Color rColor)
	{
		renderer.material.SetColor("_Color", rColor);
		m_Nob.renderer.material.SetColor("_Color", rColor);
	}
}
