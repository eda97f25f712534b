using UnityEngine;

public class CameraProjection : MonoBehaviour
{

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		// These are globals, so with several such cameras the last one updated each frame wins.
		Shader.SetGlobalMatrix("_CameraProjection", camera.projectionMatrix);
		Shader.SetGlobalMatrix("_CameraToWorldMatrix", camera.cameraToWorldMatrix);
		Shader.SetGlobalMatrix("_WorldToCameraMatrix", camera.worldToCameraMatrix);
	}
}
