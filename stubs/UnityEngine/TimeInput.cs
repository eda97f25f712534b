// A plain stand-in for the engine's Time and Input; not the engine. Input's state is set by the
// start through the stand-in-only SetMouseButton and SetAxis.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime { get; internal set; }
		public static float time { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;

		internal static void Reset()
		{
			deltaTime = 0.0f;
			time = 0.0f;
			fixedDeltaTime = 0.02f;
		}
	}

	public static class Input
	{
		static bool[] m_Held = new bool[3];
		static bool[] m_Down = new bool[3];
		static Dictionary<string, float> m_Axes = new Dictionary<string, float>();

		public static bool GetMouseButton(int iButton) { return m_Held[iButton]; }
		public static bool GetMouseButtonDown(int iButton) { return m_Down[iButton]; }

		public static float GetAxis(string sName)
		{
			float fValue;
			return m_Axes.TryGetValue(sName, out fValue) ? fValue : 0.0f;
		}

		// Stand-in only: a press shows as a down edge in the next frame.
		public static void SetMouseButton(int iButton, bool bDown)
		{
			if (bDown != m_Held[iButton])
			{
				m_Down[iButton] |= bDown;
			}
			m_Held[iButton] = bDown;
		}

		// Stand-in only: the value holds for the next frame only.
		public static void SetAxis(string sName, float fValue) { m_Axes[sName] = fValue; }

		internal static void EndFrame()
		{
			System.Array.Clear(m_Down);
			m_Axes.Clear();
		}

		internal static void Reset()
		{
			EndFrame();
			System.Array.Clear(m_Held);
		}
	}
}
