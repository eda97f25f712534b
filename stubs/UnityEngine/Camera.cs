// A plain stand-in for the engine's Camera (settings and matrices only, no rendering); not the engine.
namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0.0f);
		public float fieldOfView { get; set; } = 60.0f;
		public float aspect { get; set; } = 16.0f / 9.0f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000.0f;

		public Matrix4x4 projectionMatrix
		{
			get { return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane); }
		}

		// Camera space looks down -z, hence the flip after the transform's world-to-local.
		public Matrix4x4 worldToCameraMatrix
		{
			get { return Matrix4x4.Scale(new Vector3(1.0f, 1.0f, -1.0f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; }
		}

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }
	}
}
