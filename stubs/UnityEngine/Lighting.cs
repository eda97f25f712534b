// A plain stand-in for the engine's lights and render settings (values only, no lighting); not the engine.
namespace UnityEngine
{
	public enum LightType { Spot = 0, Directional = 1, Point = 2, Area = 3 }

	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }

	public class Light : Behaviour
	{
		public LightType type { get; set; } = LightType.Point;
		public float range { get; set; } = 10.0f;
		public float spotAngle { get; set; } = 30.0f;
		public float intensity { get; set; } = 1.0f;
		public Color color { get; set; } = Color.white;
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static FogMode fogMode;
		public static Color ambientLight;
		public static Color fogColor;
		public static float fogDensity;
		public static float fogStartDistance;
		public static float fogEndDistance;

		/// <summary>
		/// The engine reads these from the loaded scene; here fixed values from Reset, which
		/// StandIn.Reset calls again.
		/// </summary>
		static RenderSettings() { Reset(); }

		internal static void Reset()
		{
			fog = false;
			fogMode = FogMode.ExponentialSquared;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1.0f);
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1.0f);
			fogDensity = 0.01f;
			fogStartDistance = 0.0f;
			fogEndDistance = 300.0f;
		}
	}
}
