/*
 * Before each cull, publishes this camera's camera-to-world matrix to all shaders.
 */
using UnityEngine;

public class CameraToWorldScript : MonoBehaviour
{
	void OnPreCull()
	{
		Shader.SetGlobalMatrix("_Camera2World", camera.cameraToWorldMatrix);
	}
}
