/*
 * Awake stores a static instance through which the two primary lights can be reached.
 */
using UnityEngine;

public class CanvasScript : MonoBehaviour
{
	public static CanvasScript m_Instance;

	public Light m_PrimaryLight1;
	public Light m_PrimaryLight2;

	private void Awake()
	{
		m_Instance = this;
	}
}
