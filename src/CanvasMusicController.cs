/*
 * Each fixed step moves every direct child back along z by m_Speed, and a child past -5 jumps
 * forward 25, so the children loop through the same stretch.
 */
using UnityEngine;

public class CanvasMusicController : MonoBehaviour 
{
	public float m_Speed = 0.5f; 
	
	// Use this for initialization
	void Start () 
	{
	
	}

	void FixedUpdate()
	{
		foreach(Transform child in transform)
		{
			child.position = child.position + new Vector3(0, 0, -m_Speed);
			if (child.position.z < -5f)
			{
				child.position = child.position + new Vector3(0, 0, 25);
			}
		}
	}
}
