/*
 * Grows its object uniformly from scale zero at m_GrowSpeed per second and destroys it once the
 * size reaches m_MaxScale.
 */
using UnityEngine;

public class InputIndicatorBehavior : MonoBehaviour
{
	public float m_MaxScale;
	public float m_GrowSpeed;

	private float m_GrowSize;

	void Update()
	{
		m_GrowSize += m_GrowSpeed * Time.deltaTime;
		if(m_GrowSize >= m_MaxScale)
		{
			Destroy(gameObject);
			return;
		}

		// Update logic
		Vector3 vScale = transform.localScale;
		vScale.Set(m_GrowSize, m_GrowSize, m_GrowSize);
		transform.localScale = vScale;
	}
}
